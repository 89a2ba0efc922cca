using UnityEngine;

/// <summary>
/// Death animation of a character or object: off in the prefab, switched on by the dying
/// script, which disables itself. The body hops, falls out of the level and is destroyed.
/// </summary>
public class AnimDeath : MonoBehaviour
{
	public AnimDeathMode m_mode = AnimDeathMode.FallForward;

	const float m_duration = 2f;
	const float m_jumpSpeed = 6f;
	const float m_gravity = 30f;
	const float m_turnSpeed = 270f;

	float m_timer;
	Vector3 m_vel;

	void OnEnable()
	{
		m_timer = 0f;
		m_vel = new Vector3(0f, m_mode == AnimDeathMode.FallDown ? 0f : m_jumpSpeed, m_mode == AnimDeathMode.FallDown ? 0f : -2f);

		// the body no longer takes part in the game
		foreach (Collider c in GetComponentsInChildren<Collider>())
		{
			c.enabled = false;
		}
		foreach (Rigidbody r in GetComponents<Rigidbody>())
		{
			r.isKinematic = true;
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		m_timer += dt;

		m_vel.y -= m_gravity * dt;
		transform.position += m_vel * dt;

		if (m_mode == AnimDeathMode.FallForward)
		{
			transform.Rotate(m_turnSpeed * dt, 0f, 0f, Space.World);
		}
		else if (m_mode == AnimDeathMode.FallForwardInverse)
		{
			transform.Rotate(-m_turnSpeed * dt, 0f, 0f, Space.World);
		}

		if (m_timer >= m_duration)
		{
			enabled = false;
			Destroy(gameObject);
		}
	}
}
