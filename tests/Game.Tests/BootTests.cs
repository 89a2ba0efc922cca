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
	public void WhatOneStartSavesTheNextStartLoads()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		int tokens = g_SaveData.m_curPlayer.GetTokens();
		g_SaveData.m_curPlayer.AddTokens(7);
		Engine.Quit();

		// Rereading the stored prefs makes Load see what Quit saved rather than the values still
		// in memory.
		PlayerPrefs.Reload();
		Assert.True(g_SaveData.Load());
		Assert.Equal(tokens + 7, g_SaveData.m_curPlayer.GetTokens());
	}
}
