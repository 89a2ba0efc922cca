using UnityEngine;

/// <summary>
/// A lightning plane stretched from a source to a target, following their colliders while they
/// move; its texture steps through the frames of the bolt. It lives for a short flash.
/// </summary>
public class AnimPlaneRay : MonoBehaviour
{
	[HideInInspector]
	public Collider m_srcCollider;
	[HideInInspector]
	public Vector3 m_srcPos;
	[HideInInspector]
	public Collider m_tgtCollider;
	[HideInInspector]
	public Vector3 m_tgtPos;
	[HideInInspector]
	public float m_frame = 0f;
	[HideInInspector]
	public float m_speed = 0.25f;

	const float m_lifeTime = 0.3f;
	const float m_width = 0.5f;

	float m_timer;

	public void ConfigurePlane()
	{
		Vector3 src = m_srcCollider ? m_srcCollider.bounds.center : m_srcPos;
		Vector3 tgt = m_tgtCollider ? m_tgtCollider.bounds.center : m_tgtPos;
		Vector3 dir = tgt - src;

		transform.position = (src + tgt) * 0.5f + new Vector3(0f, 0f, -0.5f);
		transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
		transform.localScale = new Vector3(new Vector2(dir.x, dir.y).magnitude, m_width, 1f);

		if (renderer)
		{
			renderer.material.mainTextureOffset = new Vector2(m_frame, 0f);
		}
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= m_lifeTime)
		{
			Destroy(gameObject);
			return;
		}
		m_frame = Mathf.Repeat(m_frame + m_speed, 1f);
		ConfigurePlane();
	}
}
