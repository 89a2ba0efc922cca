using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every level read from Resources: the story levels (Levels/W1L1 ... Levels/W8L8, in world then
/// level order, so a level's index is its save slot), the bonus level and the endless parts. Also
/// holds the level being played and the game mode.
/// </summary>
public static class g_AllLevels
{
	public static bool m_allLevelsLoaded = false;
	public static LevelData[] m_levels = new LevelData[0];
	public static int m_numLevels = 0;

	public static LevelData m_bonusLevel = null;
	public static LevelData m_endlessBegin = null;
	public static LevelData m_endlessEnder = null;
	// one list per Gadget: the blocks that allow that suit
	public static List<LevelData>[] m_endlessBlocks = NewLists(g_Globals.m_maxSuits);
	// one list per EndlessGlueType
	public static List<LevelData>[] m_endlessGlues = NewLists(System.Enum.GetValues(typeof(EndlessGlueType)).Length);

	private static LevelData m_selLevel = null;
	private static int m_selLevelIndex = -1;
	private static GameMode m_gameMode = GameMode.Story;


	/// <summary>
	/// Reads all level files once. reload reads them again even when they are loaded already.
	/// </summary>
	public static void LoadLevels(bool reload)
	{
		if (m_allLevelsLoaded && !reload)
		{
			return;
		}
		m_allLevelsLoaded = false;

		m_levels = new LevelData[g_Globals.m_maxLevels];
		for (int w = 1; w <= g_Globals.m_maxWorlds; w++)
		{
			for (int l = 1; l <= g_Globals.m_maxLevelsPerWorld; l++)
			{
				m_levels[(w - 1) * g_Globals.m_maxLevelsPerWorld + l - 1] = LoadLevel("Levels/W" + w + "L" + l, w, l);
			}
		}
		m_numLevels = m_levels.Length;

		m_bonusLevel = LoadLevel("Levels/Bonus", 0, 0);
		m_endlessBegin = LoadLevel("Endless/Begin", 0, 0);
		m_endlessEnder = LoadLevel("Endless/Ender", 0, 0);

		m_endlessBlocks = NewLists(g_Globals.m_maxSuits);
		for (int b = 0; ; b++)
		{
			LevelData block = LoadLevel("Endless/Block" + b, 0, b);
			if (block == null)
			{
				break;
			}
			foreach (Gadget suit in block.m_allowedSuits)
			{
				m_endlessBlocks[(int)suit].Add(block);
			}
		}

		m_endlessGlues = NewLists(m_endlessGlues.Length);
		for (int t = 0; t < m_endlessGlues.Length; t++)
		{
			for (int g = 0; ; g++)
			{
				LevelData glue = LoadLevel("Endless/Glue" + (EndlessGlueType)t + "_" + g, 0, g);
				if (glue == null)
				{
					break;
				}
				m_endlessGlues[t].Add(glue);
			}
		}

		Debug.Log("Levels loaded: " + m_numLevels);
		m_allLevelsLoaded = true;
	}

	static LevelData LoadLevel(string path, int worldNum, int levelNum)
	{
		TextAsset text = Resources.Load(path) as TextAsset;
		if (text == null)
		{
			return null;
		}
		XMLNode xml = new XMLParser().Parse(text.text);
		return new LevelData(xml, worldNum, levelNum);
	}

	static List<LevelData>[] NewLists(int count)
	{
		List<LevelData>[] lists = new List<LevelData>[count];
		for (int i = 0; i < count; i++)
		{
			lists[i] = new List<LevelData>();
		}
		return lists;
	}


	public static LevelData GetSelLevel()
	{
		return m_selLevel;
	}

	public static int GetSelLevelIndex()
	{
		return m_selLevelIndex;
	}

	public static void SetSelLevelIndex(int index)
	{
		m_selLevelIndex = index;
		m_selLevel = m_levels[index];
	}

	/// <summary>
	/// Plays a level that is not one of the story levels (the bonus level, a built endless level).
	/// </summary>
	public static void SetSelLevelData(LevelData level)
	{
		m_selLevel = level;
	}

	public static GameMode GetGameMode()
	{
		return m_gameMode;
	}

	public static void SetGameMode(GameMode mode)
	{
		m_gameMode = mode;
	}
}
