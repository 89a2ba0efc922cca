/*
 * Drives the endless mode from the main menu: choosing suits on the endless screen, starting a
 * run, digging down through rounds, then dying on the spikes or ending from the pause. The
 * distance that is shown, saved as the record and ranked in the next run is checked, along with
 * the start suit, XP from points, the level-up bonus stage and the mirrored layer copy. Menu and
 * StartRun are the shared steps; Menu with keepData restarts on the data the last run saved.
 */
using UnityEngine;
using Xunit;

public class EndlessTests
{
	/// <summary>
	/// Waits until the menu instance exists and has left GameState.Null, so its buttons can be
	/// pressed.
	/// </summary>
	static UIManagerMain Menu(bool keepData = false)
	{
		Player.Start(keepData);
		Assert.True(Player.RunUntil(() => UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		return UIManagerMain.Instance;
	}

	/// <summary>
	/// The endless interface is reached through the GridWorld on the main camera once the endless
	/// scene is loaded.
	/// </summary>
	static UIManagerEndless StartRun(UIManagerMain menu)
	{
		menu.ButtonEndless();
		menu.ButtonStartEndless();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneEndless));
		return Camera.main.GetComponent<GridWorld>().m_userInterface.GetComponent<UIManagerEndless>();
	}

	// a new player's only chosen suit on the endless screen
	static UIManagerMain Choose(string card)
	{
		UIManagerMain menu = Menu();
		menu.ButtonEndless();
		// The endless screen gets a few frames before its card is looked up by name.
		Player.RunUntil(() => false, 5);
		menu.ButtonSuitCard(GameObject.Find(card));
		return menu;
	}

	// the spikes at the right of each round's start take the hearts one after the other
	static void DieAtTheStart(GridWorld world)
	{
		Input.Press(KeyCode.RightArrow);
		// Holding right walks into the spikes again after each lost heart until the world reports
		// game over.
		Assert.True(Player.RunUntil(() => world.m_gameOver));
		Input.Release(KeyCode.RightArrow);
		Assert.True(GameObject.Find("ScreenContinue_EndlessMode").activeSelf);
		world.m_userInterface.SendMessage("ButtonContinueEndlessEnd");
	}

	[Fact]
	public void AnEndlessRunGoesDownRoundByRoundAndItsDistanceIsTheRecordOfTheNextRun()
	{
		UIManagerMain menu = Menu();
		menu.ButtonEndless();
		menu.ButtonStartEndless();
		// Start is pressed before any suit is chosen, so the scene must not change.
		Player.RunUntil(() => false, 5);
		menu.ButtonSuitCard(GameObject.Find("SuitCardWings"));
		// no suit chosen (a locked one is not taken): the run does not start
		Assert.Equal(g_Globals.m_sceneMainMenu, Application.loadedLevel);
		menu.ButtonSuitCard(GameObject.Find("SuitCardArrow"));
		menu.ButtonSuitCard(GameObject.Find("SuitCardBomb"));
		Gadget[] suits = { Gadget.Arrow, Gadget.Bomb };
		// Array equality: exactly these two suits, in this order.
		Assert.Equal(suits, g_SaveData.m_curPlayer.GetSelectedSuits());

		UIManagerEndless ui = StartRun(menu);
		GridWorld world = Camera.main.GetComponent<GridWorld>();
		// Holding down digs; m_distanceOffset rises as each round begins, so a second rise means a
		// second round was reached.
		Input.Press(KeyCode.DownArrow);
		Assert.True(Player.RunUntil(() => GridWorld.m_distanceOffset > 0));
		int firstRound = GridWorld.m_distanceOffset;
		Assert.True(Player.RunUntil(() => GridWorld.m_distanceOffset > firstRound));
		Input.Release(KeyCode.DownArrow);
		// the power-ups on the way gave the player a chosen suit
		Assert.Contains(g_Globals.m_gadget, suits);
		// The label lags the counter, so this waits until it reads the counter followed by " m".
		Assert.True(Player.RunUntil(() => ui.m_distanceLabel.text == GridWorld.m_distanceCounter + " m" && GridWorld.m_distanceCounter > firstRound));

		DieAtTheStart(world);
		int distance = GridWorld.m_distanceCounter;
		// The first run's distance is shown at the end and flagged as a new high score.
		Assert.True(Player.RunUntil(() => ui.m_endOfLevelScoreLabel.text == distance + " m" && ui.m_endOfLevelNewHighScoreLabel.activeSelf));

		// Quit, then a restart keeping the data: a second run dying at once shows 1 m, while the
		// ranking tab and the saved record still hold the first run's distance.
		Engine.Quit();
		ui = StartRun(Menu(keepData: true));
		DieAtTheStart(Camera.main.GetComponent<GridWorld>());
		Assert.True(Player.RunUntil(() => ui.m_endOfLevelScoreLabel.text == "1 m"));
		Assert.Equal(distance + " m", GameObject.Find("RankingTabSelf(Clone)").GetComponent<EndlessTab>().m_distance.text);
		Assert.Equal(distance, g_SaveData.m_curPlayer.GetEndlessRecord());
	}

	[Fact]
	public void AMirroredCopyOfALayerTurnsItsSidesAndLeavesTheLayerAsItWas()
	{
		// A one-row layer, switch_right, 0, 7, mirrors to 7, 0, switch_left; copying twice and
		// then checking m_tiles shows the copy leaves the source untouched.
		LevelLayer ia = new LevelLayer { m_name = "ia", m_width = 3, m_height = 1, m_tiles = new int[,] { { (int)EntityType.switch_right, 0, 7 } } };
		for (int i = 0; i < 2; i++)
			Assert.Equal(new int[,] { { 7, 0, (int)EntityType.switch_left } }, ia.GetCopy(true).m_tiles);
		Assert.Equal(new int[,] { { (int)EntityType.switch_right, 0, 7 } }, ia.m_tiles);
	}

	[Fact]
	public void ARunWithOnlyTheBombChosenStartsAsTheBomb()
	{
		UIManagerMain menu = Choose("SuitCardBomb");
		// the suit of the last level played
		g_Globals.m_gadget = Gadget.Arrow;
		StartRun(menu);
		GridWorld world = Camera.main.GetComponent<GridWorld>();
		Assert.True(Player.RunUntil(() => world.m_playerInstance != null));
		// The spawned instance's name tells which suit's prefab was used.
		Assert.Equal("PlayerBomb(Clone)", world.m_playerInstance.name);
	}

	[Fact]
	public void ARunEndedFromThePauseWhileThePlayerDigsOnShowsAndSavesOneDistance()
	{
		UIManagerEndless ui = StartRun(Choose("SuitCardArrow"));
		Input.Press(KeyCode.DownArrow);
		Assert.True(Player.RunUntil(() => GridWorld.m_distanceCounter > 10));
		ui.SendMessage("ButtonSettings");
		ui.SendMessage("ButtonPauseEndlessEnd");
		// The distance is read at once; 600 more frames with down still held must neither change
		// the shown value nor the saved record.
		int distance = GridWorld.m_distanceCounter;
		Player.RunUntil(() => false, 600);
		Input.Release(KeyCode.DownArrow);
		Assert.Equal(distance + " m", ui.m_endOfLevelScoreLabel.text);
		Assert.Equal(distance, g_SaveData.m_curPlayer.GetEndlessRecord());
	}

	[Fact]
	public void ARunThatEndsWithPointsButNoGemsNorHeartsGivesAllItsPointsAsXP()
	{
		UIManagerEndless ui = StartRun(Choose("SuitCardArrow"));
		GridWorld world = Camera.main.GetComponent<GridWorld>();
		Assert.True(Player.RunUntil(() => world.m_playerInstance != null));
		// Set straight on the counter; with no gems, all 50 points become XP once the score
		// reaches NewHighScore.
		GridWorld.m_pointsCounter = 50;
		DieAtTheStart(world);
		Assert.Equal(0, GridWorld.m_gemsCounter);
		Assert.True(Player.RunUntil(() => ui.m_scoreState == ScoreState.NewHighScore));
		Assert.Equal(50, g_SaveData.m_curPlayer.GetXP());
	}

	[Fact]
	public void ALevelUpPlaysTheBonusStageWhoseGemsCountAsXPAndReturnsToTheScreenItLeft()
	{
		UIManagerMain menu = Menu();
		menu.ButtonPlay();
		// Level 1 is reached from the 40000 XP added just before ButtonLevelUp.
		g_SaveData.m_curPlayer.AddXP(40000);
		menu.ButtonLevelUp();
		Assert.Equal(1, g_SaveData.m_curPlayer.GetPlayerLevel());
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneBonus));
		var ui = Camera.main.GetComponent<GridWorld>().m_userInterface.GetComponent<UIManagerInGame>();

		// the player falls past the gems of its column to the end of the stage
		Assert.True(Player.RunUntil(() => ui.m_state == InGameState.EndOfLevelBonus));
		// The ending detector is off once the stage has ended.
		Assert.False(GameObject.Find("EndingDetector").GetComponent<EndingDetector>().enabled);
		Assert.Equal(3, GridWorld.m_gemsCounter);
		Assert.Equal("3 c", ui.m_gemsLabel.text);
		// The three gems, shown as "3 c", add to the 40000 XP: 40003.
		Assert.Equal(40003, g_SaveData.m_curPlayer.GetXP());
		ui.SendMessage("ButtonNext");
		// The main menu returns in its Map state, where ButtonPlay had led before the level-up.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance.m_state == GameState.Map));
	}
}
