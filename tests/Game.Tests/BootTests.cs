/*
 * Each test boots the program with Player.Start and runs frames until the main menu scene is
 * loaded, then checks what the boot leaves: the loaded levels and menu, web requests after the
 * boot scene loads again, and saved tokens read back after a quit.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootLoadsTheLevelsAndOpensTheMainMenu()
	{
		Player.Start();

		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(g_AllLevels.m_allLevelsLoaded);
		Assert.NotNull(UIManagerMain.Instance);
	}

	[Fact]
	public void TheSyncStillRunsItsRequestsAfterTheBootSceneLoadsAgainAndReportsAServerThatDoesNotAnswer()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		// Scene 0 is loaded again at once; the connectivity request made after it must still get
		// its answer.
		Engine.LoadSceneNow(0);
		bool? connected = null;
		SyncGame.TestConnectivityAsync("http://m.facebook.com/login.php", status => connected = status);
		// RunUntil sleeps between frames, so the real-time answer has time to arrive within its
		// 1200 frames.
		Assert.True(Player.RunUntil(() => connected != null));
		Assert.True(connected);

		string web = System.Environment.GetEnvironmentVariable(WWW.BaseSetting);
		// A local port that gives no answer; the old value goes back in finally so the following
		// tests see the setting unchanged.
		System.Environment.SetEnvironmentVariable(WWW.BaseSetting, "http://127.0.0.1:1");
		try { Assert.False(SyncGame.TestConnectivity()); }
		finally { System.Environment.SetEnvironmentVariable(WWW.BaseSetting, web); }
	}

	[Fact]
	public void WhatOneStartSavesTheNextStartLoads()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		int tokens = g_SaveData.m_curPlayer.GetTokens();
		g_SaveData.m_curPlayer.AddTokens(7);
		Engine.Quit();

		// Reload reads the stored prefs again as a new start would, so Load sees only what Quit
		// wrote.
		PlayerPrefs.Reload();
		Assert.True(g_SaveData.Load());
		Assert.Equal(tokens + 7, g_SaveData.m_curPlayer.GetTokens());
	}
}
