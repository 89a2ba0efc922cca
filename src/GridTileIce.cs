/*
 * Implements a movable ice block that crushes what lies beneath it when it lands and shatters when
 * hit or dug. DoHit and DoDig both end in DoExplode, which spawns the optional ice effect, plays
 * the break sound and destroys the tile. Landed looks for controls just under the tile and kills
 * those within reach, then sets the tile falling again if anything died. The KillOnLanding,
 * SelfDestroyOnLanding and CanDie overrides choose which of these branches run, so subclasses can
 * change landing behaviour by overriding them.
 */
using UnityEngine;

public class GridTileIce : GridTileMovable
{    
    public bool         m_isSuperIce = false;
    
	// Constructor
    public GridTileIce (GridWorld world, GridPos gridPos, bool isSuperIce = false) : base (world, gridPos)
    {
        m_isSuperIce = isSuperIce;
    }
    
    
    // Get Cube
    // 
    public override Transform GetCubePrefab ()
    {
        return m_world.m_cubeIce;
    }

    
    // Get Tile
    // 
    public override Transform GetTilePrefab ()
    {
        return m_world.m_tileIce;
    }
    
    
    // Do Explode
    //
    public override void DoExplode ()
    {
        if (m_world.m_fxTileIce != null)
        {
            Transform explode = (Transform)GameObject.Instantiate (m_world.m_fxTileIce, m_gridPos.GridToVector3 (), Quaternion.identity);
            GameObject.Destroy ((explode as Transform).gameObject, 3f);
        }
        SoundMan.Play (m_world.m_sound.m_breakIce, m_gridPos.GridToVector3 ());
        Destroy ();
    }
    
    
    // Tile Landed
    // 
    public override void Landed ()
    {
        // KillOnLanding is always true for plain ice, but subclasses may turn off the crushing
        // scan by overriding it.
        if (KillOnLanding ())
        {
            // damage near enemies
            int killCount = 0;
            // The probe point sits one unit below the tile's centre in world space, where a
            // crushed creature would be.
            Vector3 checkPos = m_gridPos.GridToVector3 () + new Vector3 (0f, -1, 0f);
            float minDist = 0.45f;
            // The sphere of radius 8 only gathers candidates cheaply. The distance test below
            // narrows them to real hits.
            Collider[] checks = Physics.OverlapSphere (checkPos, 8);
            for (int i = 0; i < checks.Length; i++)
            {
                ControlBase ctrl = checks[i].gameObject.GetComponent <ControlBase> ();
                if (ctrl != null)
                {
                    // The reach is 0.45 plus the creature's own hit radius. For example, a hit
                    // radius of 0.3 means any control within 0.75 of the probe point is hit.
                    if (Vector3.Distance (checkPos, ctrl.transform.position) <= minDist + ctrl.m_damageHitRadius)
                    {
                        // A player whose m_isSuperTimer is 0 or more shatters the ice instead of
                        // being crushed, and the scan stops at once. Controls earlier in the
                        // collider array may already have been killed by then.
                        if (CanDie () && !SelfDestroyOnLanding () && ctrl is ControlPlayer && (ctrl as ControlPlayer).m_isSuperTimer >= 0)
                        {
                            DoExplode ();
                            break;
                        }
                        // A stone control whose tile is itself ice is spared, so stacked ice
                        // blocks do not crush each other.
                        if (!(ctrl is ControlStone && (ctrl as ControlStone).m_tile is GridTileIce))
                        {
                            killCount += ctrl.Die (DieMode.SmashTile);
                        }
                    }
                }
            }
            // Die returns a count. If anything died, the tile keeps falling through the freed
            // space and the landing thud plays.
            if (killCount > 0)
            {
                m_move = TileMove.Fall;
                SoundMan.Play (m_world.m_sound.m_landStone, m_gridPos.GridToVector3 ());
            }
        }
        if (SelfDestroyOnLanding ())
        {
            DoExplode ();
        }
        // The rumble is raised to at least 0.5 and never lowered, so a stronger rumble already
        // running is kept.
        m_world.m_camRumbleAmountHF = Mathf.Max (m_world.m_camRumbleAmountHF, 0.5f);
    }
    
    
	// Do Hit
	// 
    public override bool DoHit ()
    {
        // Returns false because the tile is gone after the explosion.
        DoExplode ();
        return false;
    }
    
    
    // Kill On Landing
    // 
    public override bool KillOnLanding ()
    {
        return true;
    }
    
    
    // Self Destroy On Landing
    // 
    public override bool SelfDestroyOnLanding ()
    {
        return false;
    }

    
    // Can Dig
    // 
    public override bool CanDig ()
    {
        return true;
    }
    
    
    // Dig
    public override bool DoDig ()
    {
        // The m_alive guard stops a second dig from exploding an already destroyed tile. It
        // returns false in that case.
        if (m_alive)
        {
            DoExplode ();
            return true;
        }
        return false;
    }


    // Block Water
    // 
    public override bool BlockWater ()
    {
        return false;
    }
}
