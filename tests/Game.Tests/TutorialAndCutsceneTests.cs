/*
 * Tests tutorial pages and cutscenes by playing through the real menus. StartLevel boots a fresh
 * game, unlocks every level, then presses Play, world 1, the given level and start with the chosen
 * suit. It returns the in-game UI once it reports Playing. The tests then drive buttons, keys and
 * touches frame by frame and check which scene and state follow.
 */
using UnityEngine;
using Xunit;

public class TutorialAndCutsceneTests
{
	static UIManagerInGame StartLevel(string level, int suit)
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		// Without this a fresh save could not pick level 2.
		g_SaveData.m_curPlayer.UnlockAllLevels();
		UIManagerMain menu = UIManagerMain.Instance;
		menu.ButtonPlay();
		// The short waits let the map and then the level panel appear, because the next buttons
		// are found by name.
		Player.RunUntil(() => false, 5);
		menu.ButtonWorld(GameObject.Find("ButtonWorld01"));
		menu.ButtonLevel(GameObject.Find(level));
		Player.RunUntil(() => false, 5);
		// The suit must be set before start; the Arrow test restores it to 0 in finally.
		SuitChoosePanel.suitIndex = suit;
		menu.ButtonStartLevel();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneGameBase && UIManager.instance is UIManagerInGame));
		var ui = (UIManagerInGame)UIManager.instance;
		Assert.True(Player.RunUntil(() => ui.m_state == InGameState.Playing));
		return ui;
	}

	[Fact]
	public void TheFirstLevelLeadsToTheStarPageWhoseOkReturnsToTheMap()
	{
		UIManagerInGame ui = StartLevel("ButtonLevel01", 0);

		ui.SendMessage("ButtonNext");
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneTutorials));
		Player.RunUntil(() => false, 5);
		Assert.True(GameObject.Find("TutorialStar").activeInHierarchy);
		// GameObject.Find returns only active objects, so null means no sticker page is shown.
		Assert.Null(GameObject.Find("TutorialSticker"));

		UIManager.instance.SendMessage("ButtonTutorialsOk");
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		Assert.Equal(GameState.Map, UIManagerMain.Instance.m_state);
	}

	[Fact]
	public void TheArrowsActionPageHoldsTheLevelUntilTheActionAndIsPassedForGood()
	{
		// a new process: no page is being hidden
		UIManagerHUD.m_hideTutorialTimer = -1f;
		try
		{
			StartLevel("ButtonLevel02", (int)Gadget.Arrow);
			Assert.True(Player.RunUntil(() => GameObject.Find("InGameTutorial02") != null, 300));
			// The pause flag set means the level is held while the page shows.
			Assert.True(NewTutorialManager.tutorialPause);

			Input.Press(KeyCode.UpArrow);
			Assert.True(Player.RunUntil(() => NewTutorialManager.GetTutorialPass(Gadget.Arrow), 30));
			Input.Release(KeyCode.UpArrow);
			Assert.True(Player.RunUntil(() => !NewTutorialManager.tutorialPause && GameObject.Find("InGameTutorial02") == null, 120));
			// Reloading from disk shows the pass was saved, not only held in memory.
			PlayerPrefs.Reload();
			Assert.True(NewTutorialManager.GetTutorialPass(Gadget.Arrow));
		}
		finally { SuitChoosePanel.suitIndex = 0; }
	}

	[Fact]
	public void ACutscenePlaysForItsLengthThenTheMapAndATouchSkipsItOnceAllowed()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		// Skipping is off, so the touch on the first frame must not end the cutscene.
		UIManagerCutscene.m_enableSkipButton = false;
		Engine.LoadSceneNow(g_Globals.m_cutsceneBase);
		float length = Object.FindObjectOfType<UIManagerCutscene>().m_totalTime;
		Assert.True(length > 1f);
		Input.SetTouch(new Vector2(400f, 300f));
		Engine.Frame();
		Input.EndTouch();
		// Treating length as seconds at 60 frames each, this stops 10 frames short of the end.
		Player.RunUntil(() => false, (int)(length * 60f) - 10);
		Assert.Equal(g_Globals.m_cutsceneBase, Application.loadedLevel);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu, 20));
		Player.RunUntil(() => false, 5);
		Assert.Equal(GameState.Map, UIManagerMain.Instance.m_state);

		// a level sets the skip once its special star is earned
		UIManagerCutscene.m_enableSkipButton = true;
		// After five frames a single touch now leaves for the main menu within 3 frames.
		Engine.LoadSceneNow(g_Globals.m_cutsceneBase + 1);
		Player.RunUntil(() => false, 5);
		Input.SetTouch(new Vector2(400f, 300f));
		Engine.Frame();
		Input.EndTouch();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu, 3));
	}
}
