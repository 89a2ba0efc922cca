/*
 * Checks the player and an enemy by running frames with held keys or simulated touches and then
 * comparing positions. LoadWorld1 boots to the menu, selects level index 0 and loads the first
 * game scene directly; other tests start a level through PowerTests.Play.
 */
using System.Linq;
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
		// One frame after the immediate load lets the scene's GridWorld on the main camera be
		// found.
		Engine.Frame();
		return Camera.main.GetComponent<GridWorld>();
	}

	[Fact]
	public void ThePlayerStandsOnTheGroundWalksRightWhileTheKeyIsHeldAndComesToRestAtAColumnsCentre()
	{
		GridWorld world = LoadWorld1();
		// 120 frames to land after spawning; the standing position is then taken, and 30 more
		// frames must not move it.
		Player.RunUntil(() => false, 120);
		ControlPlayer player = world.m_playerInstance;
		Vector3 standing = player.transform.position;
		Player.RunUntil(() => false, 30);

		Assert.True(player.m_onGround);
		Assert.Equal(standing, player.transform.position);

		Input.Press(KeyCode.RightArrow);
		Player.RunUntil(() => false, 30);
		Input.Release(KeyCode.RightArrow);

		// at the walk's top speed (4 a second), then pulled to a column's centre, where it rests
		Assert.True(player.transform.position.x > standing.x + 1.8f);
		// The height is compared to two decimals; after release, x must end within 0.05 of a whole
		// number and stay there for 60 frames.
		Assert.Equal(standing.y, player.transform.position.y, 2);
		Player.RunUntil(() => false, 120);
		float x = player.transform.position.x;
		Assert.True(Mathf.Abs(x - Mathf.Round(x)) < 0.05f);
		Player.RunUntil(() => false, 60);
		Assert.Equal(x, player.transform.position.x, 2);
	}

	[Fact]
	public void AWallCrawlerSetOffAlongTheFloorCrawlsAlongIt()
	{
		GridWorld world = PowerTests.Play(1, 2, Gadget.None);
		GridPos cell = new GridPos(5, 1);
		int[,] ia = g_AllLevels.GetSelLevel().GetIALayer().m_tiles;
		// The IA layer is indexed [y, x]; the finally block clears the tile so the level data
		// stays as loaded for later tests.
		ia[cell.y, cell.x] = (int)EntityType.switch_right;
		try
		{
			// The enemy made at the cell must, within 90 frames, be over 0.3 to its right at the
			// same height.
			Transform crawler = (Transform)Object.Instantiate(world.m_enemy, cell.GridToVector3(), Quaternion.identity);
			crawler.GetComponent<ControlEnemy>().m_behavior = EnemyBehavior.WallMove;
			Player.RunUntil(() => false, 90);
			Assert.True(crawler.position.x > cell.GridToVector3().x + 0.3f);
			Assert.Equal(cell.GridToVector3().y, crawler.position.y, 2);
		}
		finally { ia[cell.y, cell.x] = 0; }
	}

	/// <summary>A finger held on a touch button, at its pixels that the README names.</summary>
	static void Touch(float x, int frames, int after = 30)
	{
		// The x picks the button: 300 walks right, 100 walks left, 980 digs and 1180 uses the
		// suit, as the test below uses them.
		Input.SetTouch(new Vector2(x, 100f));
		Player.RunUntil(() => false, frames);
		Input.EndTouch();
		Player.RunUntil(() => false, after);
	}

	[Fact]
	public void TheTouchButtonsWalkDigAndUseTheSuitAsTheKeysDo()
	{
		GridWorld world = LoadWorld1();
		Player.RunUntil(() => false, 120);
		Vector3 standing = world.m_playerInstance.transform.position;
		Touch(300f, 30);
		float right = world.m_playerInstance.transform.position.x;
		Assert.True(right > standing.x + 0.5f);
		Touch(100f, 30);
		Assert.True(world.m_playerInstance.transform.position.x < right);
		Touch(980f, 30, 60);
		// Digging for 30 frames and waiting 60 must leave the player over 1.5 below where it
		// stood.
		Assert.True(world.m_playerInstance.transform.position.y < standing.y - 1.5f);

		world = PowerTests.Play(1, 3, Gadget.Arrow);
		Touch(1180f, 2, 0);
		// One suit touch in level 3 with the arrow must leave no enabled enemy within 600 frames.
		Assert.True(Player.RunUntil(() => !world.m_entitiesRoot.GetComponentsInChildren<ControlEnemy>().Any(e => e.enabled), 600));
	}
}
