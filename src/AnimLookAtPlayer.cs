/*
 * Each LateUpdate eases this object's rotation toward the player of the GridWorld on the main
 * camera, and does nothing while there is no world or player.
 */
using UnityEngine;

public class AnimLookAtPlayer : MonoBehaviour
{
	GridWorld m_world;

	void Start()
	{
		m_world = Camera.main.GetComponent<GridWorld>();
	}

	void LateUpdate()
	{
		if (m_world == null || m_world.m_playerInstance == null)
		{
			return;
		}
		Vector3 dir = m_world.m_playerInstance.transform.position - transform.position;
		// A near-zero vector gives LookRotation no usable direction, so the turn is skipped.
		if (dir.sqrMagnitude < 0.0001f)
		{
			return;
		}
		transform.rotation = g_Misc.InterpolQuaternionWithTime(transform.rotation, Quaternion.LookRotation(dir), 4.0f);
	}
}
