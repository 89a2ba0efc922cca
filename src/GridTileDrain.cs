/*
 * Grid tile whose cube and tile prefabs come from the world's drain fields, with RotatedVisual
 * always false.
 */
using UnityEngine;

public class GridTileDrain : GridTile {
    public GridTileDrain(GridWorld world, GridPos gridPos) : base(world, gridPos) {
    }

    public override Transform GetCubePrefab() {
        return m_world.m_cubeDrain;
    }

    public override Transform GetTilePrefab() {
        return m_world.m_tileDrain;
    }

    public override bool RotatedVisual() {
        return false;
    }
}
