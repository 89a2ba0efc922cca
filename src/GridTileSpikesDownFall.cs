/*
 * A spike trap that stays put until a player-owned temp tile is the first occupied cell in its
 * column at higher y, then runs the inherited falling update. It cannot die, kills what it lands
 * on and destroys itself on landing. The first hit only plays a sound and broadcasts TileDamaged
 * to its cube; the second hit explodes it. Respawn clears both the detection flag and the hit
 * counter so the trap re-arms.
 */
using UnityEngine;

public class GridTileSpikesDownFall : GridTileMovable
{    
	private bool					m_detectedPlayer = false;	
	private int						m_hitCount = 0;
    
	// Constructor
    public GridTileSpikesDownFall (GridWorld world, GridPos gridPos) : base (world, gridPos)
    {}
    
    
    // Get Cube
    // 
    public override Transform GetCubePrefab ()
    {
        return m_world.m_cubeSpikesDown;
    }

    
    // Get Tile
    // 
    public override Transform GetTilePrefab ()
    {
        return m_world.m_tileSpikesDown;
    }


    public override bool		CanDie		()		{	return false;	}
    public override bool		KillOnLanding ()	{	return true;   	}
    
    public override bool		SelfDestroyOnLanding ()	{ return true;   }

    // Do Explode
    //
    public override void DoExplode ()
    {
        if (m_world.m_fxTileBoulder != null)
        {
            Transform explode = (Transform)GameObject.Instantiate (m_world.m_fxTileSpikeDown, m_gridPos.GridToVector3 (), Quaternion.identity);
            GameObject.Destroy ((explode as Transform).gameObject, 3f);
        }
        SoundMan.Play (m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3 ());
        Destroy ();
    }
    
    // Do Hit
	// 
    public override bool DoHit ()
    {
		// Two hits are needed. The first returns true, and the tile survives with m_hitCount at 1.
		if (m_hitCount == 0)
		{
			SoundMan.Play (m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3 ());
			if (m_cube != null)
			{
                m_cube.BroadcastMessage ("TileDamaged");	
			}
			m_hitCount++;
			return true;
		}
		DoExplode ();
        return false;
    }
    
    
    // Respawn
    // 
    public override void Respawn ()
    {
        base.Respawn ();
        m_detectedPlayer = false;
		m_hitCount = 0;
    }
    
    
    // Update
    // 
    public override void Update ()
    {
		if (!m_detectedPlayer)
		{
			// The scan stops at the first non-empty cell. Any other tile in between blocks
			// detection.
			for (int y = m_gridPos.y + 1; y < m_world.m_gridH; y++)
			{
				GridTile tile = m_world.GetTile (new GridPos (m_gridPos.x, y));
				if (tile != null)
				{
					if (tile is GridTileTemp && (tile as GridTileTemp).m_owner && (tile as GridTileTemp).m_owner is ControlPlayer)
					{
						// The fall timer is loaded with the wait time at the moment of detection,
						// before the base update first runs.
						m_fallTimer = m_fallWaitTime;	
						m_detectedPlayer = true;
					}
					break;
				}
			}
		}
		// Until a player is seen, the base update is skipped entirely, so the trap never starts
		// falling on its own.
		if (m_detectedPlayer)
		{
        			base.Update ();
		}
    }
}
