using UnityEngine;
using Xunit;

public class LevelTests
{
	static GridWorld LoadWorld1()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		g_AllLevels.SetSelLevelIndex(0);
		Engine.LoadSceneNow(g_Globals.m_sceneGameBase);
		Engine.Frame();
		return Camera.main.GetComponent<GridWorld>();
	}

	[Fact]
	public void ThePlayerStandsOnTheGroundAndWalksRightWhileTheKeyIsHeld()
	{
		GridWorld world = LoadWorld1();
		Player.RunUntil(() => false, 120);
		ControlPlayer player = world.m_playerInstance;
		Vector3 standing = player.transform.position;
		Player.RunUntil(() => false, 30);

		Assert.True(player.m_onGround);
		Assert.Equal(standing, player.transform.position);

		Input.Press(KeyCode.RightArrow);
		Player.RunUntil(() => false, 30);
		Input.Release(KeyCode.RightArrow);

		Assert.True(player.transform.position.x > standing.x + 0.5f);
		Assert.Equal(standing.y, player.transform.position.y, 2);
	}
}
