/*
 * A static upward-spike tile that only supplies the world's up-spike cube and tile prefabs and
 * leaves all behaviour to the base tile.
 */
using UnityEngine;

public class GridTileSpikesUp : GridTile
{    
	// Constructor
    public GridTileSpikesUp (GridWorld world, GridPos gridPos) : base (world, gridPos)
    {}
    
    
    // Get Cube
    // 
    public override Transform GetCubePrefab ()
    {
        return m_world.m_cubeSpikesUp;
    }

    
    // Get Tile
    // 
    public override Transform GetTilePrefab ()
    {
        return m_world.m_tileSpikesUp;
    }
}
