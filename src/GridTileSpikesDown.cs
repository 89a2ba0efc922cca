/*
 * A static downward-spike tile that only supplies the world's down-spike cube and tile prefabs and
 * leaves all behaviour to the base tile.
 */
using UnityEngine;

public class GridTileSpikesDown : GridTile
{    
	// Constructor
    public GridTileSpikesDown (GridWorld world, GridPos gridPos) : base (world, gridPos)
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
}
