/*
 * On the first call only, it keeps the screen awake, targets 60 frames per second and selects the
 * quality index given by QualityLevel.Fastest.
 */
using UnityEngine;

public static class g_Bootstrap
{
	private static bool m_initialized = false;

	public static void InitQualitySettings()
	{
		if (!m_initialized)
		{
			// Prevent devices from going into standby 
            m_initialized = true;
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
            Application.targetFrameRate = 60;
            QualitySettings.SetQualityLevel((int)QualityLevel.Fastest, true);
		}
	}
}
