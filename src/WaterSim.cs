using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The water of a level, on the main camera beside GridWorld. The level is cut into bands at rows
/// that no water can pass (every inner tile blocks water); each band with water tiles gets its own
/// WaterArea, and the calls below go to the area that holds the position.
/// </summary>
public class WaterSim : MonoBehaviour
{
	public WaterArea m_waterAreaPrefab;

	// rows around the camera within which an area is simulated
	const int m_screenRows = 12;

	GridWorld m_world;
	List<WaterArea> m_areas = new List<WaterArea>();

	public bool StartWater(GridWorld world)
	{
		m_world = world;

		foreach (WaterArea area in m_areas)
		{
			if (area)
			{
				Destroy(area.gameObject);
			}
		}
		m_areas.Clear();

		LevelData level = g_AllLevels.GetSelLevel();
		if (level == null || level.GetLiquidLayer() == null || m_waterAreaPrefab == null)
		{
			return false;
		}
		LevelLayer liquidLayer = level.GetLiquidLayer();

		int start = 0;
		for (int y = 0; y <= m_world.m_gridH; y++)
		{
			if (y < m_world.m_gridH && !IsClosedRow(y))
			{
				continue;
			}
			// band [start, y] ends on the closed row that holds its water
			int end = Mathf.Min(y, m_world.m_gridH - 1);
			if (end >= start && HasWater(liquidLayer, start, end))
			{
				WaterArea area = ((Transform)Instantiate(m_waterAreaPrefab.transform, Vector3.zero, Quaternion.identity)).GetComponent<WaterArea>();
				area.transform.parent = m_world.m_sceneryRoot.transform;
				if (area.StartWater(m_world, this, start, end - start + 1))
				{
					m_areas.Add(area);
				}
				else
				{
					Destroy(area.gameObject);
				}
			}
			start = y + 1;
		}
		// a level with a liquid layer keeps its sim, water or not: the endless power-ups ask it at every step
		return true;
	}

	bool IsClosedRow(int y)
	{
		for (int x = 1; x < m_world.m_gridW - 1; x++)
		{
			GridTile tile = m_world.m_grid[y, x];
			if (tile == null || !tile.BlockWater())
			{
				return false;
			}
		}
		return true;
	}

	bool HasWater(LevelLayer liquidLayer, int startY, int endY)
	{
		for (int y = startY; y <= endY && y < liquidLayer.m_height; y++)
		{
			for (int x = 0; x < liquidLayer.m_width; x++)
			{
				if (liquidLayer.m_tiles[y, x] != 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	WaterArea GetArea(Vector3 worldPos)
	{
		return GetArea(new GridPos(worldPos).y);
	}

	WaterArea GetArea(int gy)
	{
		foreach (WaterArea area in m_areas)
		{
			if (area && area.TestPositionHere(gy))
			{
				return area;
			}
		}
		return null;
	}

	void Update()
	{
		if (m_world == null)
		{
			return;
		}
		// only the areas near the camera are simulated
		int camY = new GridPos(transform.position).y;
		foreach (WaterArea area in m_areas)
		{
			if (area)
			{
				int top = new GridPos(area.m_waterSeparatorPos1).y;
				int bottom = new GridPos(area.m_waterSeparatorPos2).y - 1;
				area.m_isOnScreen = top <= camY + m_screenRows && bottom >= camY - m_screenRows;
			}
		}
	}

	public bool TestWaterAtPosition(Vector3 pos)
	{
		WaterArea area = GetArea(pos);
		return area != null && area.TestWaterAtPosition(pos);
	}

	public bool TestDeadlyAtPosition(Vector3 pos)
	{
		WaterArea area = GetArea(pos);
		return area != null && area.m_areaWaterIsDeadly;
	}

	// is the position inside a band that holds water
	public bool TestWaterBlockAtPosition(Vector3 pos)
	{
		return GetArea(pos) != null;
	}

	public float DrainWater(Vector3 pos)
	{
		WaterArea area = GetArea(pos);
		return area != null ? area.DrainWater(pos) : 0f;
	}

	// the lowest area of the level
	public float DrainWaterAtBottom()
	{
		WaterArea area = GetArea(m_world.m_gridH - 1);
		return area != null ? area.DrainWaterAtBottom() : 0f;
	}

	public float CreateWaterAtBottom()
	{
		WaterArea area = GetArea(m_world.m_gridH - 1);
		return area != null ? area.CreateWaterAtBottom() : 0f;
	}

	public Transform GetWaterSplashTransform(Vector3 pos)
	{
		WaterArea area = GetArea(pos);
		return area != null ? area.m_splashFX : null;
	}

	// a cell of the grid was opened or closed: GridWorld.SetTile
	public bool CreateAir(GridPos gridPos, SetTileFX setTileFX)
	{
		WaterArea area = GetArea(gridPos.y);
		return area != null && area.CreateAir(gridPos.x, gridPos.y, setTileFX);
	}

	public bool RemoveAir(GridPos gridPos, SetTileFX setTileFX)
	{
		WaterArea area = GetArea(gridPos.y);
		return area != null && area.RemoveAir(gridPos.x, gridPos.y, setTileFX);
	}
}
