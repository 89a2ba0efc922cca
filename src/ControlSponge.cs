/*
 * Drains water next to a sponge stone and plays its drain animation. FixedUpdate looks up the grid
 * tile and the sponge visual once they are available. Update probes one neighbouring cell per
 * frame, keeps a short drained timer alive while water is taken, and steps the visual through its
 * Start, Loop, End and Idle clips.
 */
using UnityEngine;

/// <summary>
/// Control class for the sponge.
/// </summary>
public class ControlSponge : ControlStone 
{
	
	private int m_frameCountDrain;
	private bool m_animStarted;
	private float m_drained;

	/// <summary>
	/// Gets or sets the tile.
	/// </summary>
	/// <value>The tile.</value>
	[HideInInspector] public GridTile m_tile = null;
	
	[HideInInspector] public Transform m_visualSponge = null;
	
	public ControlSponge()
	{
	}
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () 
	{		
		if (m_tile == null) {
			m_tile = m_world.FindTile(transform);
		}
		
		if (m_visualSponge == null && m_tile.m_cube != null) {
			m_visualSponge = FindTransform("LavaSponge", m_tile.m_cube);
		}
	
	}
	
	void Update()
	{
		if (m_drained > 0)
		{
			m_drained -= Time.fixedDeltaTime;
		}
		
		if (m_world.m_waterSim)
		{
			
			// Cycles through above, right and left over three frames, so each side is drained
			// every third frame; any drain above 0.5 refreshes the timer to 0.25.
			switch (m_frameCountDrain % 3)
			{
				case 0: if (m_world.m_waterSim.DrainWater(transform.position + new Vector3( 0, 1, 0)) > 0.5f) m_drained = 0.25f; break;
				case 1: if (m_world.m_waterSim.DrainWater(transform.position + new Vector3( 1, 0, 0)) > 0.5f) m_drained = 0.25f; break;
				case 2: if (m_world.m_waterSim.DrainWater(transform.position + new Vector3(-1, 0, 0)) > 0.5f) m_drained = 0.25f; break;
			}
			
			if (m_visualSponge != null) {
				
				if (m_drained > 0) {
					if (!m_animStarted) {
						m_visualSponge.animation.Play("Start");
						m_animStarted = true;
					}
					
					if (m_animStarted && !m_visualSponge.animation.isPlaying) {
						m_visualSponge.animation.Play("Loop");
					}
				} else {
					// End plays only once Loop has been reached, so a drain that stops during
					// Start falls through to Idle after that clip finishes.
					if (m_animStarted && m_visualSponge.animation.IsPlaying("Loop")) {
						m_animStarted = false;
						m_visualSponge.animation.Play("End");
					} else if (!m_visualSponge.animation.isPlaying) {
						m_visualSponge.animation.Play("Idle");
					}
				}
				
			}
			
			m_frameCountDrain++;
		}
	}
}
