/*
 * Plays from the game's start to the main menu and through its reward screens. Each reward is
 * checked at once, and again after Engine.Quit and a restart that keeps the saved data. The
 * rewards are challenge stars and the next challenge level, the server lottery, the daily sign-in,
 * achievements with their XP, the map's XP bar with its level-up button, and lives refilled by
 * time or by diamonds. Menu starts each run. PlayToTheEnd finishes the chosen level by walking
 * right. OpenChallenges answers the store's purchase in place of the billing service.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuRewardTests
{
	/// <summary>
	/// Starts the player, keeping the saved data only when keepData is true. It waits until the
	/// main menu is loaded and its manager's state is no longer Null, then runs five more frames
	/// before handing the menu back.
	/// </summary>
	static UIManagerMain Menu(bool keepData = false)
	{
		Player.Start(keepData);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		Player.RunUntil(() => false, 5);
		return UIManagerMain.Instance;
	}

	/// <summary>
	/// Finds an object by name among those active in the hierarchy, or returns null, so hidden
	/// copies of a button or dialog are skipped.
	/// </summary>
	static GameObject Active(string name)
	{
		return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	/// <summary>The chosen level (W2L1: the start, a star, the exit) from the suit choice to its end, walking right.</summary>
	static UIManagerInGame PlayToTheEnd(UIManagerMain menu)
	{
		Player.RunUntil(() => false, 5);
		menu.ButtonStartLevel();
		// Waits for scene m_sceneGameBase + 1, the one the level chosen by these tests loads into.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneGameBase + 1));
		var ui = Camera.main.GetComponent<GridWorld>().m_userInterface.GetComponent<UIManagerInGame>();
		Player.RunUntil(() => false, 60);
		// The right arrow is held until the end-of-level count starts, for at most 600 frames. It
		// is released before the assert, so a failed run does not leave the key down.
		Input.Press(KeyCode.RightArrow);
		bool ended = Player.RunUntil(() => ui.m_state == InGameState.EndOfLevelCount, 600);
		Input.Release(KeyCode.RightArrow);
		Assert.True(ended);
		return ui;
	}

	/// <summary>The challenges are sold: the button asks the store, and only the billing's answer, played here by the test, opens them.</summary>
	static void OpenChallenges(UIManagerMain menu)
	{
		menu.ButtonChallenges();
		Assert.NotEqual(GameState.ChallengeList, menu.m_state);
		Player.RunUntil(() => false, 5);
		ExternalSDKTools.getInstance().SendMessage("BuySuccess", "");
		menu.ButtonChallenges();
	}

	[Fact]
	public void AChallengeLevelWonKeepsItsStarsAndOpensTheNextLevel()
	{
		UIManagerMain menu = Menu();
		OpenChallenges(menu);
		Player.RunUntil(() => false, 5);
		// With the challenges bought, the normal challenge type is active, the Christmas panel is
		// hidden and the list holds exactly two tabs.
		Assert.Equal(ChallengeType.normal, ChallengeManager.challengeType);
		Assert.False(ChallengeList.instance.panelChristmas.activeSelf);
		ChallengeTab[] tabs = ChallengeList.instance.challengeTabs.Select(t => t.GetComponent<ChallengeTab>()).ToArray();
		Assert.Equal(2, tabs.Length);
		// Before the unlock-all cheat, the second tab leaves the menu on the list; after it, the
		// same press opens the challenge map.
		tabs[1].ButtonChallengeTab();
		Assert.Equal(GameState.ChallengeList, menu.m_state);

		menu.OnCheatCodeUnlockAll();
		tabs[1].ButtonChallengeTab();
		Player.RunUntil(() => false, 5);
		Assert.Equal(GameState.ChallengeMap, menu.m_state);
		// Level 02 leaves the menu on the map, while level 01 moves it on to the suit choice.
		menu.ButtonChallengeLevel(Active("ButtonChallengeLevel02"));
		Assert.Equal(GameState.ChallengeMap, menu.m_state);
		menu.ButtonChallengeLevel(Active("ButtonChallengeLevel01"));
		Assert.Equal(GameState.ChooseSuit, menu.m_state);
		PlayToTheEnd(menu);

		// Quits and restarts with the data kept, so everything below is read back from the save.
		Engine.Quit();
		menu = Menu(keepData: true);
		menu.ButtonChallenges();
		Player.RunUntil(() => false, 5);
		// The second tab's star count reads 1/24 after the one won level.
		Assert.Equal("1/24", ChallengeList.instance.challengeTabs[1].GetComponent<ChallengeTab>().totalStarsTakeCountLabel.text);
		ChallengeList.instance.challengeTabs[1].GetComponent<ChallengeTab>().ButtonChallengeTab();
		Player.RunUntil(() => false, 5);
		ChallengeButtonLevel[] levels = ScreenChallengeMap.instance.challengeButtonLevels;
		// The won level shows its first star lit and its second dark. The next level is unlocked
		// and its collider enabled, and the one after stays locked.
		Assert.True(levels[0].stars.activeSelf && levels[0].starsOn[0].activeSelf && !levels[0].starsOn[1].activeSelf);
		Assert.True(levels[1].unLocked.activeSelf && levels[1].collider.enabled);
		Assert.True(levels[2].locked.activeSelf);
	}

	[Fact]
	public void TheLotteryReachesTheServerAndShowsThatNothingWasWon()
	{
		UIManagerMain menu = Menu();
		menu.OnCheatCodeUnlockAll();
		OpenChallenges(menu);
		Player.RunUntil(() => false, 5);
		ChallengeList.instance.challengeTabs[0].GetComponent<ChallengeTab>().ButtonChallengeTab();
		Player.RunUntil(() => false, 5);

		ScreenChallengeMap.instance.ButtonLottery();

		// The lottery is opened from the first tab's map and must bring the menu to the Lottery
		// state with its panel active.
		Assert.True(Player.RunUntil(() => menu.m_state == GameState.Lottery && Active("Lottery") != null));
		var panel = Active("Lottery").GetComponent<LotteryOutComePanel>();
		// The panel shows its fail part and not its success part, with the expected confirm label
		// text. The lottery is still marked as taken.
		Assert.True(panel.fail.activeSelf);
		Assert.False(panel.success.activeSelf);
		Assert.Equal("确定", panel.labelConfirm.text);
		Assert.True(ChallengeManager._instance.IsChristmasLotteryHasGot);
	}

	[Fact]
	public void TheDailySignInGivesOneRewardADayAndTheNextDayOffersTheNext()
	{
		UIManagerMain menu = Menu();
		var signIn = Active("DialogSignIn").GetComponent<SignInManager>();
		int diamonds = g_SaveData.m_curPlayer.GetTokens();
		// On a fresh save the CarvingOrange marker sits under the first sign-in item. Taking it
		// adds five diamonds, read through GetTokens, and no active marker remains.
		GameObject take = Active("CarvingOrange");
		Assert.Equal("SignInItem00", take.transform.parent.name);
		signIn.getAward(take);
		Assert.Equal(diamonds + 5, g_SaveData.m_curPlayer.GetTokens());
		Assert.Null(Active("CarvingOrange"));

		Engine.Quit();
		// A restart on the same day shows no sign-in dialog, and the check for showing it is
		// false.
		Menu(keepData: true);
		Assert.Null(Active("DialogSignIn"));
		Assert.False(SignInManager.startCheckSignInShow());

		// Moving the stored sign-in day back by one makes the next start offer the second item.
		// That item adds five more diamonds and one Arrow suit.
		PlayerPrefs.SetInt("SignIn_day", PlayerPrefs.GetInt("SignIn_day") - 1);
		PlayerPrefs.Save();
		Engine.Quit();
		Menu(keepData: true);
		take = Active("CarvingOrange");
		Assert.Equal("SignInItem01", take.transform.parent.name);
		int arrows = UIStoreManager.instance.GetSuitCount(Gadget.Arrow);
		Active("DialogSignIn").GetComponent<SignInManager>().getAward(take);
		Assert.Equal(diamonds + 10, g_SaveData.m_curPlayer.GetTokens());
		Assert.Equal(arrows + 1, UIStoreManager.instance.GetSuitCount(Gadget.Arrow));
	}

	[Fact]
	public void AnAchievementUnlockedInPlayShowsInTheBarAndIsListedAndRead()
	{
		UIManagerMain menu = Menu();
		menu.OnCheatCodeUnlockAll();
		menu.ButtonPlay();
		Player.RunUntil(() => false, 5);
		// World 2, level 1, finished by walking right, unlocks LEVEL_NO_DAMAGE. The bar's name
		// text is waited for for up to 600 frames.
		menu.ButtonWorld(Active("ButtonWorld02"));
		menu.ButtonLevel(Active("ButtonLevel01"));
		UIManagerInGame ui = PlayToTheEnd(menu);
		Transform bar = ui.transform.Find("AchievementBar");
		Assert.True(Player.RunUntil(() => bar.gameObject.activeSelf && bar.Find("TextName").GetComponent<UILabel>().text.Contains("LEVEL_NO_DAMAGE"), 600));
		// The XP is saved before the restart, so the later gain from reading the achievement can
		// be checked exactly.
		int xp = g_SaveData.m_curPlayer.GetXP();
		Assert.True(xp > 0);

		Engine.Quit();
		menu = Menu(keepData: true);
		menu.ButtonAchievements();
		Player.RunUntil(() => false, 5);
		// Single fails unless exactly one tab is for this achievement. After the restart, that tab
		// is still Unread.
		AchievementTab tab = menu.m_achievementList.GetComponentsInChildren<AchievementTab>().Single(t => t.m_achievementIndex == (int)Achievement.LEVEL_NO_DAMAGE);
		Assert.Equal(AchievementTabState.Unread, tab.m_state);
		Assert.StartsWith("Achievement_LEVEL_NO_DAMAGE", tab.m_nameLabel.text);

		// Clicking its XP button through UIButtonMessage marks the achievement read, adds
		// m_xpAchievement and turns the tab Unlocked.
		tab.m_xpButton.GetComponent<UIButtonMessage>().SendMessage("OnClick");
		Player.RunUntil(() => false, 5);
		Assert.False(g_SaveData.m_curPlayer.GetAchievements().IsUnread(Achievement.LEVEL_NO_DAMAGE));
		Assert.Equal(xp + g_Globals.m_xpAchievement, g_SaveData.m_curPlayer.GetXP());
		tab = menu.m_achievementList.GetComponentsInChildren<AchievementTab>().Single(t => t.m_achievementIndex == (int)Achievement.LEVEL_NO_DAMAGE);
		Assert.Equal(AchievementTabState.Unlocked, tab.m_state);
		// a read achievement gives no more XP
		menu.ButtonAchievementRead(tab.m_xpButton.gameObject);
		Assert.Equal(xp + g_Globals.m_xpAchievement, g_SaveData.m_curPlayer.GetXP());
	}

	[Fact]
	public void TheMapsXPBarShowsTheSavedXPAndTheLevelUpButtonOnlyWhenALevelUpIsGranted()
	{
		UIManagerMain menu = Menu();
		UIExpBar bar = menu.m_expBarStatic;
		Assert.True(bar.m_startPlayerLabel.gameObject.activeInHierarchy);
		menu.ButtonPlay();
		// A fresh save shows level 1 and 0 XP on the map's bar. It shows the bar panel rather than
		// the level-up button, and no start label.
		Assert.Equal("1", bar.m_levelLabel.text);
		Assert.Equal("0 \\xp", bar.m_expLabel.text);
		Assert.True(bar.m_barPanel.gameObject.activeSelf && !bar.m_startLevelUpButton.gameObject.activeSelf && !bar.m_startPlayerLabel.gameObject.activeInHierarchy);
		// With no level-up granted, the button does nothing and the main menu stays loaded.
		menu.ButtonLevelUp();
		Player.RunUntil(() => false, 5);
		Assert.Equal(g_Globals.m_sceneMainMenu, Application.loadedLevel);

		// the cheat's achievements, read: 37 give more than the 36,000 XP of a level-up
		while (g_SaveData.m_curPlayer.GetAchievements().GetUnreadAchievementList().Count(a => a < Achievement.MAX) < 37) menu.OnCheatCodeAch();
		menu.ButtonAchievements();
		// Every unread tab, inactive ones included, is read through its XP button. This adds the
		// XP that the restarted bar must show.
		foreach (AchievementTab tab in menu.m_achievementList.GetComponentsInChildren<AchievementTab>(true).Where(t => t.m_state == AchievementTabState.Unread).ToArray())
			menu.ButtonAchievementRead(tab.m_xpButton.gameObject);
		int xp = g_SaveData.m_curPlayer.GetXP();

		Engine.Quit();
		menu = Menu(keepData: true);
		menu.ButtonPlay();
		bar = menu.m_expBarStatic;
		// The saved total appears formatted by PointsToString.
		Assert.Equal(g_Misc.PointsToString(xp) + " \\xp", bar.m_expLabel.text);
		// With that much XP, the bar shows the level-up button instead of its panel, and pressing
		// the button loads the bonus scene.
		Assert.True(bar.m_startLevelUpButton.gameObject.activeSelf && !bar.m_barPanel.gameObject.activeSelf);
		menu.ButtonLevelUp();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneBonus));
	}

	[Fact]
	public void ALifeSpentAtALevelsStartComesBackInTimeOrForDiamonds()
	{
		UIManagerMain menu = Menu();
		// MaxLives is read before the level costs a life.
		int max = g_Globals.MaxLives();
		menu.ButtonPlay();
		Player.RunUntil(() => false, 5);
		menu.ButtonWorld(Active("ButtonWorld01"));
		menu.ButtonLevel(Active("ButtonLevel01"));
		Player.RunUntil(() => false, 5);
		menu.ButtonStartLevel();
		// Starting world 1, level 1 loads the first game scene and takes one life.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneGameBase && g_SaveData.m_game.GetLives() == max - 1));

		Engine.Quit();
		menu = Menu(keepData: true);
		Assert.True(menu.m_lifeTimer.gameObject.activeSelf);
		// After the restart, the refill timer shows 14 or 15, a colon, then two digits from 00 to
		// 59.
		Assert.Matches("^1[45]:[0-5][0-9]$", menu.m_lifeTimer.GetComponent<UILabel>().text);
		// RestoreCurrentLife brings the count back to the maximum, and two frames later the timer
		// is hidden.
		g_SaveData.m_game.RestoreCurrentLife();
		Assert.True(Player.RunUntil(() => g_SaveData.m_game.GetLives() == max));
		Player.RunUntil(() => false, 2);
		Assert.False(menu.m_lifeTimer.gameObject.activeSelf);

		// Spends a life again, opens the refill dialog and adds exactly the refill cost in
		// diamonds. The refill then brings lives back to the maximum and leaves zero tokens.
		g_SaveData.m_game.UseLife();
		menu.ButtonMapRefillLives();
		PlayerDiamondManager.Instance.AddDiamond(PlayerDiamondManager.Instance.ResetHeartsCost);
		menu.SendMessage("ButtonDialogRefillLivesRefill");
		Assert.Equal(max, g_SaveData.m_game.GetLives());
		Assert.Equal(0, g_SaveData.m_curPlayer.GetTokens());
	}
}
