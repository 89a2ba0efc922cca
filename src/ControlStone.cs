/*
 * Drives a movable stone tile's feedback and deaths. FixedUpdate binds the stone to its grid tile
 * on first use, reacts to changes in the tile's move state with push or landing effects, and,
 * where water is deadly, probes around the stone to explode it. Die explodes the tile only for a
 * telefrag or, when allowed, a tile smash.
 */
using UnityEngine;

/// <summary>
/// Control class for the stone.
/// </summary>
public class ControlStone : ControlBase 
{
    /// <summary>
    /// Gets or sets the tile.
    /// </summary>
    /// <value>The tile.</value>
    [HideInInspector] public GridTileMovable m_tile = null;
	
	private TileMove m_prevTileMove = 0; // used to check for a change in this stone movement
	
	public AudioClip m_pushSound;
	public bool m_canBeSmashedByTile;
	public bool m_explodeOnDeadlyWater;
	
	private int m_frameCount;
	
    public ControlStone()
    {
    }
	
    public override void Start()
    {
        base.Start();
    }
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () 
	{	
		float SecondsPerUpdate = Time.fixedDeltaTime;
		
		if (m_tile == null) {
			m_tile = (GridTileMovable)m_world.FindTile(transform);
		}
		
		if (m_tile != null) {
			
			// Only transitions trigger effects, so a stone that keeps sliding plays the push sound
			// once; landing is recognised solely as Fall followed by None.
			if (m_prevTileMove != m_tile.m_move) {
				if (m_tile.m_move == TileMove.Left || m_tile.m_move == TileMove.Right)
					SoundMan.Play(m_pushSound, transform.position);
				else if (m_tile.m_move == TileMove.None && m_prevTileMove == TileMove.Fall)
				{
					SoundMan.Play(m_sound.m_landStone, transform.position);
				
					if (m_world.m_landFX != null) {
						Transform t = (Transform)Instantiate(m_world.m_landFX, transform.position + new Vector3( 0.0f, -0.5f, 0.0f), m_world.m_landFX.transform.rotation);
						Destroy(t.gameObject, 3.0f);
					}
					
					m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
				}
				
				m_prevTileMove = m_tile.m_move;
			}
			
			if (m_world.m_waterIsDeadly || (m_world.m_waterSim && m_world.m_waterSim.TestDeadlyAtPosition(transform.position)))
			{
				if (m_explodeOnDeadlyWater)
				{
					// Probes one point per physics step, in the order above, below, right, left
					// and centre, 0.55 units out; water at any of them explodes the tile. The
					// counter advances only in this branch.
					switch (m_frameCount % 5) {
						case 0:	if (m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(  0, +0.55f, 0))) m_tile.DoExplode(); break;
						case 1:	if (m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(  0, -0.55f, 0))) m_tile.DoExplode(); break;
						case 2:	if (m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(+0.55f, 0.0f, 0))) m_tile.DoExplode(); break;
						case 3:	if (m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(-0.55f, 0.0f, 0))) m_tile.DoExplode(); break;
						case 4:	if (m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(  0,   0.0f, 0))) m_tile.DoExplode(); break;
					}
					
                    m_frameCount++;
				}
			}
		}
	}

	public override int Die(DieMode mode)
	{
		// The returned 1 reports a kill to callers that sum results, such as the teleport's frag
		// count. Every other mode, or a stone without a tile, leaves the stone intact and returns
		// 0.
		if (mode == DieMode.Telefrag && m_tile != null)
		{
            m_tile.DoExplode();
            return 1;
		}
		
		if (mode == DieMode.SmashTile && m_tile != null && m_canBeSmashedByTile)
		{
			m_tile.DoExplode();
            return 1;
		}
		
        return 0;
	}
	
}
