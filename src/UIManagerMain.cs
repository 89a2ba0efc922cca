using UnityEngine;

/// <summary>
/// The main menu. Each GameState shows the panel named after it ("Start", "Map", "ChooseSuit"...).
/// Another scene picks the state the menu opens in through m_startState before it loads the menu.
/// </summary>
public class UIManagerMain : UIManager
{
	public static UIManagerMain Instance;

	/// <summary>
	/// Static so another scene can choose the first screen before this scene loads; it keeps its
	/// value across scene loads.
	/// </summary>
	public static GameState m_startState = GameState.Start;

	/// <summary>
	/// The menu fades in from this colour; a cutscene that ends in white asks for white.
	/// </summary>
	public static Color m_colorOverlay = Color.black;

	public static bool m_showAlbumBalloon = false;

	public static bool buySuitSuccess = false;

	/// <summary>
	/// Set when a failed level sends the player to the help page of the recommended suit.
	/// </summary>
	public static bool recommendFromeFail = false;

	public static SetRecommendData m_SetRecommendData;
	public static SuitInfo recommendSuitInfo;

	// One per gadget, in Gadget order.
	public Transform[] m_suitPrefabs;

	// The Achievements screen's list, and its tab: one per achievement.
	public Transform m_achievementList;
	public GameObject m_achievementTab;

	// The XP bar of the start, map and endless screens (Static).
	public UIExpBar m_expBarStatic;

	[HideInInspector]
	public GameState m_state = GameState.Null;

	/// <summary>
	/// Set before an SDK purchase made from a suit's help page.
	/// </summary>
	[HideInInspector]
	public bool IsPageBuy = false;

	private UIWidget m_overlay;

	private bool m_isDialogCDKeyOpen = false;

	void Awake()
	{
		Instance = this;
	}

	public override void Start()
	{
		base.Start();

		m_showAlbumBalloon = g_SaveData.m_curPlayer.HasPacksButNeverUsedAlbum();

		if (m_SetRecommendData != null)
		{
			foreach (Transform suit in m_suitPrefabs)
			{
				SuitInfo info = suit.GetComponent<SuitInfo>();
				if (info != null && (int)info.m_gadget == m_SetRecommendData.suitIndex - 1)
					recommendSuitInfo = info;
			}
		}

		Transform overlay = FindTransform("ColorOverlay", transform);
		if (overlay != null)
			m_overlay = overlay.GetComponent<UIWidget>();
		if (m_overlay != null)
		{
			NGUITools.SetActive(m_overlay.gameObject, true);
			m_overlay.color = m_colorOverlay;
			m_overlay.alpha = 1f;
		}
		m_colorOverlay = Color.black;

		SetFirstPayButton();
		SetBuySuitAll();

		// Null first so EnterGameState never returns early on the start screen.
		m_state = GameState.Null;
		EnterGameState(m_startState);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		// Lives keep regenerating while the menu is open.
		g_SaveData.m_game.UpdateLifeRegen(false);

		// The sign-in panel shows once a run, on a new day by the server's time, as soon as that time is known.
		if (!SignInManager.hasShowSignIn && SystemTimeManager.Instance.hasServerDateTime())
		{
			SignInManager.hasShowSignIn = true;
			if (SignInManager.startCheckSignInShow())
				SetVisibility("DialogSignIn", true);
		}

		if (m_overlay != null && m_overlay.alpha > 0f)
		{
			m_overlay.alpha = Mathf.Max(0f, m_overlay.alpha - Time.deltaTime * 2f);
			if (m_overlay.alpha <= 0f)
				NGUITools.SetActive(m_overlay.gameObject, false);
		}

		if (buySuitSuccess)
		{
			buySuitSuccess = false;

			foreach (UISuitCard card in GetComponentsInChildren<UISuitCard>(true))
			{
				card.SetupCard(card.m_mode, g_SaveData.m_game.GetSuitState((int)card.m_info.m_gadget) != SuitState.Locked);
			}
			SetBuySuitAll();
		}
	}

	public override void EnterGameState(GameState newState)
	{
		if (m_state == newState)
			return;

		// The panel of the state being left is hidden before m_state is replaced.
		if (m_state != GameState.Null)
			SetVisibility(m_state.ToString(), false);
		SetVisibleExpBarStuff(false);

		m_state = newState;
		m_expBarStatic.UpdateExpBarStuff();
		SetVisibleExpBarStuff(true);

		switch (m_state)
		{
			case GameState.Map:
				// A new run has no world chosen yet: the map opens on the first.
				g_AllWorlds.SetSelWorldNum(Mathf.Max(1, g_AllWorlds.GetSelWorldNum()));
				RefreshMapLevels();
				break;
			case GameState.HelpSuit:
				if (recommendFromeFail)
				{
					recommendFromeFail = false;
					if (recommendSuitInfo != null)
						m_selSuit = (int)recommendSuitInfo.m_gadget;
				}
				FindTransform("LabelName", FindTransform("HelpSuit", transform)).GetComponent<UILabel>().text = m_suitPrefabs[m_selSuit].GetComponent<SuitInfo>().m_name;
				break;
			case GameState.Suits:
			case GameState.EndlessMode:
				SetupSuitCards(m_state.ToString(), UISuitCardMode.Endless);
				break;
			case GameState.UpgradeSuits:
				SetupSuitCards("UpgradeSuits", UISuitCardMode.Upgrade);
				break;
		}

		if (m_state != GameState.Null)
			SetVisibility(m_state.ToString(), true);
	}

	/// <summary>
	/// The XP bar shows the widgets of the start, map or endless screen, and hides them on leaving it.
	/// </summary>
	void SetVisibleExpBarStuff(bool visible)
	{
		if (m_state == GameState.Start)
			m_expBarStatic.SetVisibleStartStuff(visible);
		else if (m_state == GameState.Map)
			m_expBarStatic.SetVisibleMapStuff(visible);
		else if (m_state == GameState.EndlessMode)
			m_expBarStatic.SetVisibleEndlessStuff(visible);
	}

	public void ButtonPlay()
	{
		EnterGameState(GameState.Map);
	}

	public void ButtonMapBack()
	{
		EnterGameState(GameState.Start);
	}

	/// <summary>
	/// World buttons are named "ButtonWorld" and the world number, as "ButtonWorld02".
	/// </summary>
	public void ButtonWorld(GameObject sender)
	{
		g_AllWorlds.SetSelWorldNum(int.Parse(sender.name.Substring("ButtonWorld".Length)));
		RefreshMapLevels();
	}

	/// <summary>
	/// Each level button of the selected world shows the level locked, or open with its stars and
	/// high score.
	/// </summary>
	void RefreshMapLevels()
	{
		for (int l = 1; l <= g_Globals.m_maxLevelsPerWorld; l++)
		{
			Transform button = FindTransform("ButtonLevel" + l.ToString("D2"), transform);
			LevelSaveData level = MapLevel(l);
			NGUITools.SetActive(FindTransform("Locked", button).gameObject, !level.IsUnlocked());
			Transform open = FindTransform("Unlocked", button);
			NGUITools.SetActive(open.gameObject, level.IsUnlocked());
			FindTransform("LabelStars", open).GetComponent<UILabel>().text = level.GetStarsCount().ToString();
			FindTransform("LabelScore", open).GetComponent<UILabel>().text = g_Misc.PointsToString(level.GetHighScore());
		}
	}

	/// <summary>
	/// The save of the selected world's level number levelNum: a level's save slot is its index in the story.
	/// </summary>
	static LevelSaveData MapLevel(int levelNum)
	{
		return g_SaveData.m_curPlayer.GetLevel((g_AllWorlds.GetSelWorldNum() - 1) * g_Globals.m_maxLevelsPerWorld + levelNum - 1);
	}

	/// <summary>
	/// Level buttons are named "ButtonLevel" and the level number of the selected world, as
	/// "ButtonLevel03". An unlocked level goes on to the suit choice; a locked one leaves the selection.
	/// </summary>
	public void ButtonLevel(GameObject sender)
	{
		int levelNum = int.Parse(sender.name.Substring("ButtonLevel".Length));
		if (!MapLevel(levelNum).IsUnlocked() || !g_AllWorlds.SetSelLevelNum(levelNum))
			return;

		g_AllLevels.SetGameMode(GameMode.Story);
		EnterGameState(GameState.ChooseSuit);
	}

	/// <summary>
	/// The suit chosen in SuitChoosePanel plays the selected level in its world's scene, in the mode
	/// that its level button chose; with no life left the refill dialog opens instead.
	/// </summary>
	public void ButtonStartLevel()
	{
		if (g_SaveData.m_game.GetLives() < 1)
		{
			ButtonMapRefillLives();
			return;
		}
		// A suit's uses are sold (the suit gifts): with none left the gift offer opens, as the
		// in-game restart does.
		if (UIStoreManager.instance.GetSuitCount((Gadget)SuitChoosePanel.suitIndex) <= 0
			&& !g_AllLevels.GetSelLevel().IsExclusiveLevel() && SuitChoosePanel.suitIndex != 0)
		{
			EnterGameState(GameState.SuitGift);
			return;
		}

		g_Globals.m_lastGadgetSelected = SuitChoosePanel.suitIndex;
		g_Globals.m_gadget = (Gadget)SuitChoosePanel.suitIndex;
		GridWorld.ResetGameCounters();
		Application.LoadLevel(g_Globals.m_sceneGameBase + g_AllWorlds.GetSelWorldNum() - 1);
	}

	public void ButtonEndless()
	{
		EnterGameState(GameState.EndlessMode);
	}

	/// <summary>
	/// An endless run needs one chosen suit at least (its blocks are drawn from them); with no life
	/// left the refill dialog opens instead.
	/// </summary>
	public void ButtonStartEndless()
	{
		if (g_SaveData.m_curPlayer.CountSelectedSuits() == 0)
			return;
		if (g_SaveData.m_game.GetLives() < 1)
		{
			ButtonMapRefillLives();
			return;
		}

		g_AllLevels.SetGameMode(GameMode.Endless);
		g_Globals.m_gadget = g_SaveData.m_curPlayer.GetSelectedSuits()[0];
		GridWorld.ResetGameCounters();
		GridWorldEndless.m_endlessDifficultyLevel = 0;
		Application.LoadLevel(g_Globals.m_sceneEndless);
	}

	/// <summary>
	/// A granted level-up plays the bonus stage, which returns to this screen.
	/// </summary>
	public void ButtonLevelUp()
	{
		if (!g_SaveData.m_curPlayer.PlayerLevelUpAvail())
			return;
		m_levelUpLastGameState = m_state;
		m_expBarNotification.LevelUp();
		Application.LoadLevel(g_Globals.m_sceneBonus);
	}

	/// <summary>
	/// The challenge list; between the Christmas challenge's own dates it shows that challenge
	/// instead. Also the way back from a challenge's map.
	/// </summary>
	public void ButtonChallenges()
	{
		// The challenges are sold (product 6, ExternalSDKTools.BuySuccess): until they are bought
		// the button asks the store.
		if (!ChallengeManager._instance.ChallengeBuyed)
		{
			ExternalSDKTools.getInstance().Purchase("6", 0, 0);
			return;
		}

		ChallengeManager.challengeType = ChallengeManager._instance.IsChristmasOn() ? ChallengeType.Christmas : ChallengeType.normal;
		ChallengeManager._instance.HasEnterChallenge = true;
		EnterGameState(GameState.ChallengeList);
	}

	/// <summary>
	/// A level button of the challenge map (a ChallengeButtonLevel in the world of the map's
	/// challenge); a level not reached yet has its collider off. It goes on to the suit choice.
	/// </summary>
	public void ButtonChallengeLevel(GameObject sender)
	{
		if (!sender.collider.enabled || !g_AllWorlds.SetSelLevelNum(sender.GetComponent<ChallengeButtonLevel>().index + 1))
			return;

		g_AllLevels.SetGameMode(GameMode.Challenge);
		EnterGameState(GameState.ChooseSuit);
	}

	public void ButtonCloseDialogSignIn()
	{
		SetVisibility("DialogSignIn", false);
	}

	public void ButtonAchievements()
	{
		EnterGameState(GameState.Achievements);
		RefreshAchievements();
	}

	/// <summary>
	/// A tab per achievement: locked, unlocked, or unread with its XP button.
	/// </summary>
	void RefreshAchievements()
	{
		foreach (Transform tab in m_achievementList)
			NGUITools.Destroy(tab.gameObject);

		Achievements achievements = g_SaveData.m_curPlayer.GetAchievements();
		for (Achievement a = 0; a < Achievement.MAX; a++)
		{
			AchievementTabState state = achievements.IsUnread(a) ? AchievementTabState.Unread : achievements.IsUnlocked(a) ? AchievementTabState.Unlocked : AchievementTabState.Locked;
			NGUITools.AddChild(m_achievementList.gameObject, m_achievementTab).GetComponent<AchievementTab>().SetupTab((int)a + 1, Localization.Localize(achievements.ToString(a)), Localization.Localize(achievements.ToString(a) + "_Desc"), gameObject, state);
		}
		m_achievementList.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// The XP button of an unread achievement's tab: the achievement is read and gives its XP; a
	/// read or locked one gives nothing.
	/// </summary>
	public void ButtonAchievementRead(GameObject sender)
	{
		Achievement achievement = (Achievement)NGUITools.FindInParents<AchievementTab>(sender).m_achievementIndex;
		if (!g_SaveData.m_curPlayer.GetAchievements().IsUnread(achievement))
			return;
		g_SaveData.m_curPlayer.GetAchievements().MarkAsRead(achievement);
		m_expBarNotification.GiveXP(g_Globals.m_xpAchievement, m_isExpBarNotificationVisible);
		g_SaveData.Save();
		RefreshAchievements();
	}

	/// <summary>
	/// The album opens from the screen it was tapped on, and its back button returns there.
	/// </summary>
	public void ButtonAlbum()
	{
		UIManagerAlbum.albumBackState = m_state;
		Application.LoadLevel(g_Globals.m_sceneAlbum);
	}

	/// <summary>
	/// The store, on its suits page; its tabs turn to the other pages.
	/// </summary>
	public void ButtonStore()
	{
		UIStoreManager.instance.Show(StoreType.Suit);
	}

	/// <summary>
	/// The suits: a card per suit, open or locked, the chosen ones marked.
	/// </summary>
	public void ButtonSuits()
	{
		EnterGameState(GameState.Suits);
	}

	public void ButtonUpgradeSuits()
	{
		EnterGameState(GameState.UpgradeSuits);
	}

	/// <summary>
	/// The gift pack of the suit chosen in SuitChoosePanel.
	/// </summary>
	public void ButtonSuitGift()
	{
		EnterGameState(GameState.SuitGift);
	}

	/// <summary>
	/// Back from a suit's help page or the upgrades to the suits, from the gift to the suit choice,
	/// from the suits to the start.
	/// </summary>
	public void ButtonSuitsBack()
	{
		EnterGameState(m_state == GameState.SuitGift ? GameState.ChooseSuit : m_state == GameState.Suits ? GameState.Start : GameState.Suits);
	}

	/// <summary>
	/// The help page of the suit whose card holds the sender.
	/// </summary>
	public void ButtonHelpSuit(GameObject sender)
	{
		m_selSuit = (int)NGUITools.FindInParents<UISuitCard>(sender).m_info.m_gadget;
		EnterGameState(GameState.HelpSuit);
	}

	/// <summary>
	/// The help page's suit bought for diamonds (at the day's discount) and unlocked; without
	/// enough diamonds the store's diamond page opens.
	/// </summary>
	public void ButtonHelpSuitBuy()
	{
		if (!PlayerDiamondManager.Instance.BuySuit(m_selSuit))
		{
			UIStoreManager.instance.Show(StoreType.Diamond);
			return;
		}

		g_SaveData.m_curPlayer.SuitUnlock(m_selSuit);
		g_SaveData.Save();
		buySuitSuccess = true;
		EnterGameState(GameState.Suits);
	}

	/// <summary>
	/// A suit's card: on the suits and endless screens an open suit is chosen or let go, a locked one
	/// shows its help page; on the upgrades screen an open suit is upgraded for diamonds, or the store's
	/// diamond page opens.
	/// </summary>
	public void ButtonSuitCard(GameObject sender)
	{
		UISuitCard card = NGUITools.FindInParents<UISuitCard>(sender);
		int suit = (int)card.m_info.m_gadget;
		if (!card.m_isUnlocked)
		{
			if (card.m_mode != UISuitCardMode.Upgrade)
				ButtonHelpSuit(sender);
			return;
		}

		if (card.m_mode != UISuitCardMode.Upgrade)
			card.SuitCardPressed(suit, g_SaveData.m_curPlayer.IsSuitSelected(suit), false);
		else if (card.m_isSuper)
			return;
		else if (g_SaveData.m_curPlayer.SuitUpgrade(suit))
			card.SuperUnlock();
		else
			UIStoreManager.instance.Show(StoreType.Diamond);
		g_SaveData.Save();
	}

	/// <summary>
	/// The selected world, still locked, opened for diamonds from its first level; without enough
	/// diamonds the store's diamond page opens.
	/// </summary>
	public void ButtonBuyWorldLevel()
	{
		int world = g_AllWorlds.GetSelWorldNum() - 1;
		LevelSaveData first = g_SaveData.m_curPlayer.GetLevel(world * g_Globals.m_maxLevelsPerWorld);
		if (first.IsUnlocked())
			return;

		if (!PlayerDiamondManager.Instance.BuyWorldLevel())
		{
			UIStoreManager.instance.Show(StoreType.Diamond);
			return;
		}

		g_SaveData.m_curPlayer.GetWorld(world).Unlock();
		first.Unlock();
		g_SaveData.Save();
		RefreshMapLevels();
	}

	public void ButtonCloseDialogCDKeyCallBack()
	{
		m_isDialogCDKeyOpen = false;
		SetVisibility("DialogCDKeyCallBack", false);
	}

	/// <summary>
	/// Each card of the panel set up in the mode of its screen, open where its suit is.
	/// </summary>
	void SetupSuitCards(string panel, UISuitCardMode mode)
	{
		foreach (UISuitCard card in FindTransform(panel, transform).GetComponentsInChildren<UISuitCard>(true))
			card.SetupCard(mode, g_SaveData.m_game.GetSuitState((int)card.m_info.m_gadget) != SuitState.Locked);
	}

	/// <summary>
	/// What the SDK sold from the menu, by product key: 6 is the challenges, 7 to 12 the suits
	/// from index 3 to 8.
	/// </summary>
	public void SDKBuyCallBack(string strProduct)
	{
		int productNumber;
		if (!int.TryParse(strProduct, out productNumber))
			return;

		if (productNumber == 6)
		{
			ChallengeManager._instance.ChallengeBuyed = true;
		}
		else if (productNumber >= 7 && productNumber <= 12)
		{
			g_SaveData.m_curPlayer.SuitUnlock(productNumber - 4);
			buySuitSuccess = true;
		}

		// A suit bought from its help page returns to the suits.
		if (IsPageBuy)
		{
			IsPageBuy = false;
			if (m_state == GameState.HelpSuit)
				EnterGameState(GameState.Suits);
		}
	}

	public void TimeLimitAwardBuySuccess(string str)
	{
		PlayerDiamondManager.Instance.TimeLimitAwardFunction();
		SetActiveElement("ButtonTimeLimit", false);
	}

	public void SetCanOpenTimeLimit()
	{
		SetActiveElement("ButtonTimeLimit", !PlayerDiamondManager.Instance.IsHaveTimeLimitAward);
	}

	public void SetBuySuitAll()
	{
		SetActiveElement("ButtonBuySuitAll", !g_SaveData.m_game.isAllSuitsUnlocked());
	}

	public void OpenFirstPayAwardPanel()
	{
		SetVisibility("DialogFirstPayAward", true);
	}

	public void SetFirstPayButton()
	{
		SetActiveElement("ButtonFirstPay", PlayerDiamondManager.Instance != null && PlayerDiamondManager.Instance.IsFirstPay);
	}

	public void OpenCDKeyCallBackPanel(string text)
	{
		Transform dialog = FindTransform("DialogCDKeyCallBack", transform);
		if (dialog == null)
			return;

		FindTransform("LabelText", dialog).GetComponent<UILabel>().text = text;
		if (!m_isDialogCDKeyOpen)
			SetVisibility("DialogCDKeyCallBack", true);
		m_isDialogCDKeyOpen = true;
	}

	public void AudioPause()
	{
		if (audio != null)
			audio.Pause();
	}

	public void AudioPlay()
	{
		if (audio != null)
			audio.Play();
	}

	// Buttons that come and go with an offer are switched directly, not counted by SetVisibility.
	private void SetActiveElement(string name, bool active)
	{
		Transform element = FindTransform(name, transform);
		if (element != null)
			NGUITools.SetActive(element.gameObject, active);
	}
}
