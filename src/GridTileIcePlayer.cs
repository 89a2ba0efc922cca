/*
 * A player-coloured variant of the ice block that swaps in the world's player-ice cube, tile,
 * effect prefab and break sound. All landing, hit and dig behaviour is inherited unchanged from
 * the ice tile.
 */
using UnityEngine;

public class GridTileIcePlayer : GridTileIce
{    
	// Constructor
    public GridTileIcePlayer (GridWorld world, GridPos gridPos, bool isSuperIce = false) : base (world, gridPos, isSuperIce)
    {}
    
    
    // Get Cube
    // 
    public override Transform GetCubePrefab ()
    {
        return m_world.m_cubeIcePlayer;
    }

    
    // Get Tile
    // 
    public override Transform GetTilePrefab ()
    {
        return m_world.m_tileIcePlayer;
    }


    // Do Explode
    //
    public override void DoExplode ()
    {
        if (m_world.m_fxTileIce != null)
        {
            Transform explode = (Transform)GameObject.Instantiate (m_world.m_fxTileIcePlayer, m_gridPos.GridToVector3 (), Quaternion.identity);
            // The spawned effect is destroyed after 3 seconds.
            GameObject.Destroy ((explode as Transform).gameObject, 3f);
        }
        SoundMan.Play (m_world.m_sound.m_breakIcePlayer, m_gridPos.GridToVector3 ());
        Destroy ();
    }
}
