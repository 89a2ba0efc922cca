using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>Starts the program as the host does, in a fresh data folder, and runs its frames.</summary>
public static class Player
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	public static void Start(bool keepData = false)
	{
		if (!keepData && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		Environment.SetEnvironmentVariable(Application.DataPathSetting, DataPath);
		LocalServer.Start();
		Engine.Reset();
		PlayerPrefs.Reload();
		// a new process: the boot's SaveGame loads the saved data again
		typeof(SaveGame).GetField("m_firstLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
		foreach (string selected in new[] { "m_selWorldNum", "m_selLevelNum" })
			typeof(g_AllWorlds).GetField(selected, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
		SignInManager.hasShowSignIn = false;
		UIManagerMain.m_startState = GameState.Start;
		SuitChoosePanel.suitIndex = 0;
		g_Globals.m_gadget = Gadget.Arrow;
		Scenes.Start();
	}

	/// <summary>Runs frames until the condition holds; a web answer comes in real time, so it waits a little between frames.</summary>
	public static bool RunUntil(Func<bool> condition, int maxFrames = 1200)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			Engine.Frame();
			if (condition()) return true;
			Thread.Sleep(2);
		}
		return false;
	}
}
