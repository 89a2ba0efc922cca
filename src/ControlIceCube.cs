/*
 * Animated ice cube that drops into place as a grid ice tile. Launch places a GridTileIce in the
 * drop cell at once, hides the tile's renderer and shrinks the visual to zero. Each FixedUpdate
 * then eases the visual's scale toward full size and its position toward the drop point. Within
 * 0.1 of that point, the tile is shown, the land sound plays and the cube destroys itself.
 */
using UnityEngine;

public class ControlIceCube : ControlBase
{
	public AudioClip m_sndLaunch;
	public AudioClip m_sndLand;
	
	public Transform m_visual;
	
	// Super anim
	bool m_superAnim = false;
	float m_visualScale = 0.0f;
	GridTileIce m_tileIce;
	Vector3 m_visualLocalScale = Vector3.one;
	Vector3 m_dropPos = Vector3.zero;

	void Start()
	{
		base.Start();
	}

	public void Launch(Vector3 dropPos)
	{
		m_superAnim = true;
		m_dropPos = dropPos;
		
		// Prepare scale stuff
		m_visual.localScale = Vector3.zero;
		
		m_tileIce = new GridTileIce(m_world, new GridPos(m_dropPos), true);
		m_world.SetTile(m_tileIce, m_tileIce.m_gridPos, SetTileFX.None);
		
		SoundMan.Play(m_sndLaunch, transform.position);
		
		m_world.OptimizerAdd(m_tileIce.m_cube.gameObject);
		
		// The tile's cube is parented under the scenery root and registered with the optimizer
		// before it is revealed.
		m_tileIce.m_cube.transform.parent = m_world.m_sceneryRoot.transform;
		
		m_tileIce.m_tile.renderer.enabled = false;
	}
	
	void FixedUpdate()
	{
		if (m_superAnim)
		{
			m_visualScale = g_Misc.InterpolRealWithFixedTime(m_visualScale, 1.0f, 15);
			
			float distance;
			m_visual.position = g_Misc.InterpolVector3WithFixedTime(m_visual.position, m_dropPos, 15, out distance);
			
			m_visual.localScale = m_visualLocalScale * m_visualScale;
						
			if (distance <= 0.1)
			{
				if (m_tileIce != null && m_tileIce.m_tile != null)
				{
					m_tileIce.m_tile.renderer.enabled = true;
				}
				
				SoundMan.Play(m_sndLand, transform.position);
				
				Die(DieMode.Alone);
			}
		}
	}

	public override int Die(DieMode mode)
	{
		Destroy(gameObject);
		return 1;
	}
}
