/*
 * Plays world 1's first level from the map as a new player, then checks that the result survives a
 * restart; a second test checks that a locked level is refused. OpenWorld1 starts the game, waits
 * for the main menu to have a state, opens the map and picks world 1. Hold presses a key for some
 * frames, releases it and idles, so the moves chain from where the player stopped.
 */
using UnityEngine;
using Xunit;

public class StoryTests
{
	static UIManagerMain OpenWorld1()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		UIManagerMain menu = UIManagerMain.Instance;
		menu.ButtonPlay();
		Player.RunUntil(() => false, 5);
		menu.ButtonWorld(GameObject.Find("ButtonWorld01"));
		return menu;
	}

	static void Hold(KeyCode key, int frames, int after = 30)
	{
		Input.Press(key);
		Player.RunUntil(() => false, frames);
		Input.Release(key);
		Player.RunUntil(() => false, after);
	}

	[Fact]
	public void ANewPlayerPlaysTheFirstLevelFromTheMapAndFindsItsResultOnTheNextStart()
	{
		UIManagerMain menu = OpenWorld1();
		menu.ButtonLevel(GameObject.Find("ButtonLevel01"));
		// Choosing an open level leads to the suit choice.
		Assert.Equal(GameState.ChooseSuit, menu.m_state);
		Player.RunUntil(() => false, 5);
		menu.ButtonStartLevel();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneGameBase));
		GridWorld world = Camera.main.GetComponent<GridWorld>();
		var ui = world.m_userInterface.GetComponent<UIManagerInGame>();
		Player.RunUntil(() => false, 60);
		// Starting without changing the choice runs the level with no gadget.
		Assert.Equal(Gadget.None, g_Globals.m_gadget);

		// the first floor: a gem, a star and the key, then round the level and down through the earth
		Hold(KeyCode.RightArrow, 120);
		Assert.Equal(1, GridWorld.m_gemsCounter);
		// 500 points for the gem and star together.
		Assert.Equal(500, GridWorld.m_pointsCounter);
		Assert.Equal(1, GridWorld.m_keysCounter);
		Hold(KeyCode.LeftArrow, 12);
		Hold(KeyCode.DownArrow, 30, 60);
		// the second floor: a gem, the chest that takes the key, then the spikes
		Hold(KeyCode.RightArrow, 120, 120);
		Assert.Equal(1, GridWorld.m_openedChestsCounter);
		// One life left after the spikes, and the player respawns at the checkpoint (-3, -3)
		// within 0.05.
		Assert.Equal(1, world.m_lifeCur);
		Assert.True(Player.RunUntil(() => world.m_playerInstance != null && !world.m_playerInstance.m_isDead));
		Assert.True(Vector3.Distance(new Vector3(-3f, -3f, 0f), world.m_playerInstance.transform.position) < 0.05f);
		// back from the checkpoint: down through the earth, the last star, the exit
		Hold(KeyCode.RightArrow, 26);
		Hold(KeyCode.DownArrow, 30, 60);
		Hold(KeyCode.LeftArrow, 30);
		Hold(KeyCode.RightArrow, 80, 0);
		Assert.True(Player.RunUntil(() => ui.m_state == InGameState.EndOfLevelHighScore));
		// The end score is shown with a thousands separator.
		Assert.Equal("2,002分", ui.m_endOfLevelScoreLabel.text);

		Engine.Quit();
		Player.Start(keepData: true);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		LevelSaveData first = g_SaveData.m_curPlayer.GetLevel(0);
		Assert.Equal(2002, first.GetHighScore());
		// Star 1 was missed; stars 0 and 2 and the high score were saved, and level 2 is open.
		Assert.True(first.HasStar(0) && first.HasStar(2) && !first.HasStar(1));
		Assert.True(g_SaveData.m_curPlayer.GetLevel(1).IsUnlocked());
		// the map opens on the first world, with the level's result and the next level open
		UIManagerMain.Instance.ButtonPlay();
		Transform map = UIManagerMain.Instance.transform.Find("Map");
		Assert.Equal("2,002", map.Find("ButtonLevel01/Unlocked/LabelScore").GetComponent<UILabel>().text);
		// Level 02 shows its Unlocked face while level 03 still shows Locked.
		Assert.True(map.Find("ButtonLevel02/Unlocked").gameObject.activeSelf && map.Find("ButtonLevel03/Locked").gameObject.activeSelf);
	}

	[Fact]
	public void ALockedLevelIsRefused()
	{
		UIManagerMain menu = OpenWorld1();

		menu.ButtonLevel(GameObject.Find("ButtonLevel02"));

		// A locked level leaves the menu on the map and the selected level at -1.
		Assert.Equal(GameState.Map, menu.m_state);
		Assert.Equal(-1, g_AllWorlds.GetSelLevelNum());
		Assert.True(GameObject.Find("ButtonLevel02").transform.Find("Locked").gameObject.activeSelf);
	}
}
