/*
 * Maps between grid cells and world positions: grid x is rounded world x plus 4, and grid y is
 * negated rounded world y, so world (0,-3) becomes (4,3).
 */
using UnityEngine;
using System.Xml.Serialization;

public struct GridPos
{
    public int x;
    public int y;

    public GridPos(int gx, int gy)
    {
        x = gx;
        y = gy;
    }
    public GridPos(Vector3 worldPos)
    {
		x = (int)Mathf.Round(worldPos.x) + 4;
		y = -(int)Mathf.Round(worldPos.y);
    }

    public Vector2 GridToVector2()
    {
        return new Vector2(x - 4, -y);
    }
    public Vector3 GridToVector3()
    {
        return new Vector3(x - 4, -y, 0);
    }
}
