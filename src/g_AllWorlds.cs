/*
 * A static holder for the selected world and level numbers, both -1 until set. When a setter
 * changes the selection, a linear search through g_AllLevels finds the level matching both numbers
 * and passes its index to SetSelLevelIndex. If nothing matches, it logs an error and returns
 * false. It also holds a flag about main-menu level selection.
 */
using UnityEngine;


public static class g_AllWorlds
{
    //--------------------------------------------------------------------------
    private static int m_selWorldNum = -1;
    public static int GetSelWorldNum ()
    {
        return m_selWorldNum;
    }
    /// <summary>
    /// The lookup only runs when the world actually changes. It uses the current level number, so
    /// setting the world before the level may search with a stale level and fail.
    /// </summary>
    public static bool SetSelWorldNum (int worldNum)
    {
        if (m_selWorldNum != worldNum)
        {
            m_selWorldNum = worldNum;
            return UpdateSelectedLevel ();
        }
        return true;
    }

    //--------------------------------------------------------------------------
    private static int m_selLevelNum = -1;
    public static int GetSelLevelNum ()
    {
        return m_selLevelNum;
    }
    /// <summary>
    /// Unlike the world setter, this runs the lookup on every call except -1. A value of -1 is
    /// ignored and leaves the selection unchanged.
    /// </summary>
    public static bool SetSelLevelNum (int levelNum)
    {
        if (levelNum != -1)
        {
            m_selLevelNum = levelNum;
            return UpdateSelectedLevel ();
        }
        return true;
    }
    
    
    //--------------------------------------------------------------------------
    private static bool UpdateSelectedLevel ()
    {
        // The first level matching both numbers wins.
        for (int i = 0; i < g_AllLevels.m_numLevels; i++)
        {
            if (g_AllLevels.m_levels[i].m_levelNum == m_selLevelNum && g_AllLevels.m_levels[i].m_worldNum == m_selWorldNum)
            {
                g_AllLevels.SetSelLevelIndex (i);
                UnityEngine.Debug.Log ("Selected Level " + m_selWorldNum + "-" + m_selLevelNum);
                return true;
            }
        }
        UnityEngine.Debug.Log ("Error selecting Level " + m_selWorldNum + "-" + m_selLevelNum);
        return false;
    }
    //-------------------
    public static bool m_mainMenuLevelSelected = false;
}
