using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void TheWorldSceneBuildsTheSelectedLevelAndSpawnsThePlayer()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));

		Engine.LoadSceneNow(g_Globals.m_sceneGameBase);
		Engine.Frame();

		GridWorld world = Camera.main.GetComponent<GridWorld>();
		Assert.Equal(20, world.m_gridW);
		Assert.Equal(12, world.m_gridH);
		Assert.Equal(3, GridWorld.m_starsTotal);
		Assert.Equal(1, GridWorld.m_keysTotal);
		Assert.NotNull(world.m_playerInstance);
		Assert.NotNull(world.GetTile(new GridPos(0, 11)));
	}
}
