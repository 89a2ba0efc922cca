/*
 * Frozen-water block that breaks once no water is at its position or water sits one unit above it.
 * FixedUpdate finds its tile lazily, waits a random 0 to 3 seconds, then explodes the tile and
 * disables itself. Die breaks it at once, but only for SmashTile or Hook.
 */
using UnityEngine;

public class ControlFrozenWater : ControlBase
{
	[HideInInspector]
	public GridTile m_tile;
	
	private float m_timerToExplode = -1.0f;

	void FixedUpdate()
	{
		if (m_timerToExplode < 0.0f)
		{
			if (m_tile == null)
				m_tile = m_world.FindTile(transform);
			
			if (m_tile != null && m_world.m_waterSim)
			{
				if (!m_world.m_waterSim.TestWaterAtPosition(transform.position) ||
					m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, 1, 0)))
				{
					m_timerToExplode = Random.Range(0, 3.0f);
				}
			}
		}
		else
		{
			m_timerToExplode -= Time.fixedDeltaTime;
			if (m_timerToExplode < 0.0f)
			{
				m_tile.DoExplode();
				
				enabled = false;
			}
		}		
	}
	
	public override int Die(DieMode mode)
	{
		if (mode == DieMode.SmashTile || mode == DieMode.Hook)
		{
			if (m_tile != null)
			{
				m_tile.DoExplode();
				return 1;
			}
		}
		
		return 0;
	}
}
