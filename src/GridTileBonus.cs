/*
 * Defines a tile type that uses the world's bonus cube and tile prefabs, never shows a rotated
 * visual, and on explosion spawns the optional bonus effect, plays the boulder-break sound and
 * destroys itself. It also defines NewBonus, a plain holder for a prefab, a star count and a
 * position.
 */
using UnityEngine;

public class GridTileBonus : GridTileEarth
{    
	// Constructor
    public GridTileBonus (GridWorld world, GridPos gridPos) : base (world, gridPos)
    {}
    
    
    // Get Cube
    // 
    public override Transform GetCubePrefab ()
    {
        return m_world.m_cubeBonus;
    }

    
    // Get Tile
    // 
    public override Transform GetTilePrefab ()
    {
        return m_world.m_tileBonus;
    }
    
    
    // Rotatable
    // 
    public override bool RotatedVisual ()
    {
        return false;
    }
    
    
    // Do Explode
    //
    public override void DoExplode ()
    {
        // The effect is optional. With no bonus effect prefab assigned, the sound still plays and
        // the tile is still destroyed.
        if (m_world.m_fxTileBonus != null)
        {
            Transform explode = (Transform)GameObject.Instantiate (m_world.m_fxTileBonus, m_gridPos.GridToVector3 (), Quaternion.identity);
            // The spawned effect object removes itself after 3 seconds, so effects do not pile up
            // in the scene.
            GameObject.Destroy ((explode as Transform).gameObject, 3f);
        }
        SoundMan.Play (m_world.m_sound.m_breakBoulder, m_gridPos.GridToVector3 ());
        Destroy ();
    }
}
public class NewBonus
{
	public				Transform				m_bonusPrefab;
	public				int						m_bonusStarNum;
	public				Vector3					m_pos;

	public NewBonus (Transform bonusPrefab, int bonusStarNum, Vector3 pos) 
	{
		m_bonusPrefab = bonusPrefab;
		m_bonusStarNum = bonusStarNum;
		m_pos = pos;
	}
}
