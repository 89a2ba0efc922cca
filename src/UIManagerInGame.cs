/*
 * Runs the in-game UI as a state machine over InGameState. Start enters Playing, loss of focus
 * pauses, GameOver opens the continue screen, and EndOfLevel runs the score tally, the high-score
 * screen and the rankings screen before ButtonNext moves to another scene. EnterInGameState always
 * runs LeaveInGameState for the old state first, so each screen's hide and reset code sits in one
 * place. Update calls UpdateInGameState every frame for per-state work such as HUD counters,
 * tutorial timers and the end-of-level ScoreState sub-machine. Scene changes are deferred: a
 * handler sets m_isLoading plus one load flag, and Update fades the loading overlay in fully
 * before it loads the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManagerInGame : UIManagerHUD
{
    /// <summary>
    /// Awake stores only the first instance, so a later instance still runs but leaves this static
    /// pointing at the first one.
    /// </summary>
    public static UIManagerInGame Instance = null;

    /// <summary>
    /// Current screen state. Change it through EnterInGameState so the leave and enter code runs,
    /// because UpdateInGameState, ButtonSettings and ButtonNext all branch on this value.
    /// </summary>
    public InGameState m_state;
    private InGameState m_prevState;

    public  UIComponentBoss m_bossTab;
    public GameObject       m_panelBoss;
    /// <summary>
    /// Set by ShowBossHUD and cleared by HideTopCornerBoss, which both return early when the flag
    /// already has the target value. UpdateInGameState feeds boss hit points into m_bossTab only
    /// while it is true.
    /// </summary>
    public bool             m_panelBossActive;
    /// <summary>
    /// Checkbox i mirrors bit i of GridWorld.m_starsTaken, so the array order must match the star
    /// bit order.
    /// </summary>
    public UICheckbox[] m_stars;

    /// <summary>
    /// The star row of the level-cleared screen, using the same bit order as m_stars.
    /// </summary>
    public UICheckbox[] m_endOfLevelStars;

    public GameObject m_endOfLevelHighScore;
    public GameObject m_endOfLevelHighTab;
    public GameObject m_endOfLevelHighScoreTab;
    public GameObject m_endOfLevelHighScoreTabBackground;
    public GameObject m_endOfLevelHighScoreTabIcon;
    public GameObject m_endOfLevelHighScoreTabText;
    public GameObject m_endOfLevelHighScoreTabScore;
    public UILabel    m_recommendLabel;

    public GameObject m_endOfLevelRankings;
    public GameObject m_endOfLevelRankingsGrid;
    public GameObject m_endOfLevelRankingsPlayerPrefab;
    public GameObject m_endOfLevelRankingsLastPrefab;

    public Transform m_endOfLevelStickerCheck;
    public Transform m_endOfLevelBonusLabelLevel;

    public Transform m_gameHUDPanelTopLeft;
    public Transform m_gameHUDPanelTop;

    /// <summary>
    /// Set when ShowHearts or ShowBonus add their points to the tally target. The CountScore step
    /// reads them once the shown score catches up, to pick the next score state, and clears them
    /// there.
    /// </summary>
    private bool m_addLifePointsToEndScore;
    private bool m_addBonusToEndScore;

    /// <summary>
    /// This is an index into PlayerDiamondManager.Instance.ResurrectionCost, not a price.
    /// Resurrection raises it after each paid revive until it reaches the last entry of that list.
    /// </summary>
    public int GameResurrectionCost;
    public UIManagerInGame() : base()
    {

    }
    public override void Awake()
    {
        // Both components are taken from Camera.main, so a main camera carrying GridWorld and
        // SoundMan must exist when Awake runs.
        m_world = Camera.main.GetComponent<GridWorld>();
        m_sound = Camera.main.GetComponent<SoundMan>();

        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Use this for initialization
    public override void Start()
    {
        // Creates the shared GameScreenLogic from its Resources prefab when none exists yet.
        // ButtonInGameLevelSelect and ButtonRecommendRestart call GameScreenLogic.Instance
        // directly.
        if (GameScreenLogic.Instance == null)
        {
            GameObject.Instantiate(Resources.Load("Fly/GameScreenLogic"));
        }
        // The base Start runs before the first state is entered, so whatever it sets up is ready
        // for the Playing setup.
        base.Start();

        EnterInGameState(InGameState.Playing);
    }
    /// <summary>
    /// Collects the selected level's context as string pairs. The level number is the zero-based
    /// index plus one, and the last death position is cast to int, which truncates toward zero:
    /// 12.7 becomes 12 and -3.5 becomes -3. Dictionary.Add throws on a repeated key, so each key
    /// must stay unique.
    /// </summary>
    private Dictionary<string, string> GetFlurryLevelInfo()
    {
        LevelSaveData levelSaveData = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());

        Dictionary<string, string> _params = new Dictionary<string, string>();
        _params.Add("Level", (g_AllLevels.GetSelLevelIndex() + 1).ToString());
        _params.Add("World", g_AllWorlds.GetSelWorldNum().ToString());
        _params.Add("Suit", g_Globals.m_gadget.ToString());
        _params.Add("GameRuns", g_SaveData.m_curPlayer.GetTotalRunsCount().ToString());
        _params.Add("GamePlays", g_SaveData.m_curPlayer.GetTotalPlaysCount().ToString());
        _params.Add("LevelPlays", levelSaveData.GetPlayedTimes().ToString());
        _params.Add("PlayedSuits", levelSaveData.GetPlayedSuitsCount(SuitType.Normal).ToString());
        _params.Add("StickerTaken", levelSaveData.CheckStickersPackTaken().ToString());
        _params.Add("StarsTaken", levelSaveData.GetStarsCount().ToString());
        _params.Add("LastDeathX", ((int)m_world.m_lastPlayerDeathPos.x).ToString());
        _params.Add("LastDeathY", ((int)m_world.m_lastPlayerDeathPos.y).ToString());
        _params.Add("LastDeathMode", m_world.m_lastPlayerDeathMode.ToString());
        _params.Add("PlayerSync", g_SaveData.m_curPlayer.GetFacebook().IsConnected().ToString());
        return _params;
    }

    /// <summary>
    /// Unity passes false when the application loses focus. Only a running game is moved to Pause;
    /// the continue screen and the end screens are left as they are.
    /// </summary>
    void OnApplicationFocus(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (m_state == InGameState.Playing)
            {
                EnterInGameState(InGameState.Pause);
            }
        }
    }

    void OnDestroy()
    {
        // nothing
    }

    /// <summary>
    /// Dying with no lives left opens the continue screen, where a revive can be bought.
    /// </summary>
    private void GameOver()
    {
        EnterInGameState(InGameState.Continue);
    }

    private void EndOfLevel()
    {
        // A bonus stage skips the score tally and opens its own result screen.
        if (g_AllLevels.GetGameMode() == GameMode.BonusStage)
        {
            EnterInGameState(InGameState.EndOfLevelBonus);
        }
        else
        {
            EnterInGameState(InGameState.EndOfLevelCount);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // State work runs first. The buttons fade only after m_buttonsAlphaDelay has run out, at
        // 2.5 times the frame time, and every HUD show resets that delay to 2 seconds.
        UpdateInGameState(Time.deltaTime);

        m_buttonsAlphaDelay -= Time.deltaTime;
        if (m_buttonsAlphaDelay <= 0f)
        {
            UpdateButtonsAlpha(Time.deltaTime*2.5f);
        }

        if (m_world.m_playerInstance)
        {
            // While the player is dead the buttons stay fully opaque. The life point at index
            // m_lifeCur starts blinking once: setting m_blinkLifePointTimer to 1 stops another
            // start until UpdateInGameState lets the timer drop below zero and switches that point
            // off. m_lifePoints must hold an entry at index m_lifeCur.
            if (m_world.m_playerInstance.m_isDead)
            {
                SetButtonsAlpha(1f);
                m_buttonsAlphaDelay = 2f;

                if (m_blinkLifePointTimer < 0f)
                {
                    m_blinkLifePointTimer = 1f;
                    Transform onTransform = m_lifePoints[m_world.m_lifeCur].FindChild("On");
                    TweenAlpha tweenAlpha = onTransform.GetComponent<TweenAlpha>();
                    tweenAlpha.enabled = true;
                    tweenAlpha.Reset();
                    tweenAlpha.Play(true);
                }
            }
        }

        {
            // Life regeneration is told whether a level is running. Only Pause and Playing count,
            // so the continue screen and the end screens count as outside the game.
            bool isInGame = ((m_state == InGameState.Pause) || (m_state == InGameState.Playing));
            g_SaveData.m_game.UpdateLifeRegen(isInGame);
        }

        // The overlay fades in at 2 alpha per second, about half a second from 0 to 1, and its
        // collider is on so the screen below takes no input. The scene loads only on the frame
        // alpha reaches 1. Only the first set flag acts, checked in the order main menu,
        // tutorials, cutscene, and each flag is cleared before its load so it fires once.
        if (m_isLoading)
        {
            Collider loadingOverlayCollider = m_loadingOverlay.GetComponentInChildren<Collider>();
            loadingOverlayCollider.enabled = true;
            UIPanel loadingOverlayUIPanel = m_loadingOverlay.GetComponentInChildren<UIPanel>();
            if (loadingOverlayUIPanel.alpha < 1f)
            {
                loadingOverlayUIPanel.alpha += Time.deltaTime*2f;
                if (loadingOverlayUIPanel.alpha >= 1f)
                {
                    loadingOverlayUIPanel.alpha = 1f;

                    if (m_loadMainMenuScene)
                    {
                        m_loadMainMenuScene = false;
                        Application.LoadLevel(1);
                    }
                    else
                    if (m_loadTutorialsScene)
                    {
                        m_loadTutorialsScene = false;
                        Application.LoadLevel(10);
                    }
                    else
                    if (m_loadCutscene)
                    {
                        m_loadCutscene = false;

                        // The cutscene scene index starts at 12 for world 1, so world 3 gives 12 +
                        // 3 - 1 = 14. If that index is not below Application.levelCount, scene 1
                        // loads instead.
                        int sceneIndex = 12 + g_AllWorlds.GetSelWorldNum() -1;
                        if (sceneIndex < Application.levelCount)
                        {
                            Application.LoadLevel(sceneIndex);
                        }
                        else
                        {
                            Application.LoadLevel(1);                            
                        }
                    }
                }
            }
        }
        else
        {
            // With no load pending, the collider turns off at once so input passes through while
            // the overlay fades out at the same rate. Alpha is clamped at 0.
            Collider loadingOverlayCollider = m_loadingOverlay.GetComponentInChildren<Collider>();
            loadingOverlayCollider.enabled = false;
            UIPanel loadingOverlayUIPanel = m_loadingOverlay.GetComponentInChildren<UIPanel>();
            if (loadingOverlayUIPanel.alpha > 0f)
            {
                loadingOverlayUIPanel.alpha -= Time.deltaTime*2f;
                if (loadingOverlayUIPanel.alpha < 0f)
                {
                    loadingOverlayUIPanel.alpha = 0f;
                }
            }
        }
    }

    public void HideInGameHUD()
    {
        // SetVisibility takes the panel names as one comma-separated list.
        SetVisibility("InGameButtons, InGameHUD, InGameHUD_Stars", false);
    }
    public void ShowInGameHUD()
    {
        SetVisibility("InGameButtons, InGameHUD, InGameHUD_Stars", true);
        // Showing the HUD also makes the buttons fully opaque and holds them that way for 2
        // seconds before the fade starts.
        SetButtonsAlpha(1f);
        m_buttonsAlphaDelay = 2f;
    }

    public void ShowBossHUD()
    {
        // The early return keeps repeated calls during a fight from resetting the tab's hit
        // points.
        if (m_panelBossActive == true)
        {
            return;
        }
        m_panelBossActive = true;
        // Without a boss character the tab keeps its old values but is still shown below. Hit
        // points start full at the boss's maximum energy, and the name comes from a localization
        // key built from the world number, such as "Boss_world_2".
        if (m_world.m_bossFight.m_bossCharacter != null)
        {
            m_bossTab.maxHitPoints = m_world.m_bossFight.m_bossCharacter.m_maxEnergy;
            m_bossTab.hitPoints    = m_bossTab.maxHitPoints;
            m_bossTab.bossName = Localization.Localize("Boss_world_" + g_AllWorlds.GetSelWorldNum());
            m_bossTab.m_bossPic.mainTexture = m_world.m_bossFight.m_bossCharacter.m_bossPicture;
        }

        SetButtonsAlpha(1f);
        m_buttonsAlphaDelay = 2f;

        SetVisibility("InGameButtons, InGameHUD, InGameHUD_Boss", true);
    }

    public void HideTopCornerBoss()
    {
        if (m_panelBossActive == false)
        {
            return;
        }
        m_panelBossActive = false;

        SetVisibility("InGameHUD_Boss", false);
    }

    public void UpdateBossHUD()
    {
        // Unlike ShowBossHUD, this takes the name straight from the character's m_bossName and
        // does not check m_panelBossActive. Hit points are reset to full.
        if (m_world.m_bossFight.m_bossCharacter != null)
        {
            m_bossTab.maxHitPoints = m_world.m_bossFight.m_bossCharacter.m_maxEnergy;
            m_bossTab.hitPoints = m_bossTab.maxHitPoints;
            m_bossTab.bossName = m_world.m_bossFight.m_bossCharacter.m_bossName;
            m_bossTab.m_bossPic.mainTexture = m_world.m_bossFight.m_bossCharacter.m_bossPicture;
        }
    }

    public void ShowTopCornerStars()
    {
        SetVisibility("InGameHUD_Stars", true);
    }

    public void ShowHideHUD(bool v)
    {
        // The main HUD always follows v. Only one top-corner panel is toggled with it: the boss
        // panel during a boss fight, the stars panel otherwise.
        SetVisibility("InGameHUD", v);
        if (m_world.m_inBossFight)
        {
            SetVisibility("InGameHUD_Boss", v);
        }
        else
        {
            SetVisibility("InGameHUD_Stars", v);
        }
    }

    // Handling InGameStates
    private void EnterInGameState(InGameState newState)
    {
        // Entering the current state again does nothing, so a state's setup never runs twice in a
        // row. For example, ButtonSettings asking for Playing while already Playing changes
        // nothing.
        if (m_state == newState)
        {
            return;
        }

        // LeaveInGameState runs while m_state still holds the old state, because its switch reads
        // m_state. Assigning the new state first would run the leave code of the state being
        // entered.
        m_prevState = m_state;
        LeaveInGameState(newState);
        m_state 	= newState;

        switch (m_state)
        {
            case InGameState.Playing:
            {
                SetVisibility("Settings", true);                

                {
                    string hudNames = "InGameButtons, InGameHUD, InGameHUD_Stars";

                    // A bonus stage hides the top-left panel and drops the stars panel from the
                    // list of HUD panels to show.
                    if (g_AllLevels.GetGameMode() == GameMode.BonusStage)
                    {
                        NGUITools.SetActive(m_gameHUDPanelTopLeft.gameObject, false);
                        hudNames = "InGameButtons, InGameHUD";
                    }
                    else
                    {
                        NGUITools.SetActive(m_gameHUDPanelTopLeft.gameObject, true);
                    }


                    // The HUD is shown here only if the controls are already visible. After a
                    // pause m_gameControlsVisible is false, so the HUD comes back through
                    // UpdateInGameState once no cutscene runs, which also shows the title again.
                    if (m_gameControlsVisible)
                    {
                        SetVisibility(hudNames, true);
                        SetButtonsAlpha(1f);
                        m_buttonsAlphaDelay = 2f;
                    }

                    // Each life point's tween is reset, and its "On" child is active only for
                    // indices below m_lifeCur. With 2 lives of 3, points 0 and 1 are lit and point
                    // 2 is dark.
                    for (int i = 0; i < m_lifePoints.Length; i++)
                    {
                        Transform onTransform = m_lifePoints[i].FindChild("On");
                        TweenAlpha tweenAlpha = onTransform.GetComponent<TweenAlpha>();
                        tweenAlpha.Reset();	
                        tweenAlpha.enabled = false;
                        NGUITools.SetActive(onTransform.gameObject, i < m_world.m_lifeCur);
                    }
                }

                // In challenge mode the saved star mask for this world and level drives the icons.
                // Bit i set marks star i as owned.
                if (g_AllLevels.GetGameMode() == GameMode.Challenge)
                {
                    for (int i = 0; i < m_stars.Length; i++)
                    {
                        uint starTaken = (uint)ChallengeManager._instance
                            .GetChallengeStarsTaken(g_AllWorlds.GetSelWorldNum(), g_AllWorlds.GetSelLevelNum())
                            ;
                        // "Star_off" becomes "Star_partial" for an owned star. The On sprite keeps
                        // the text up to and including the first underscore and appends "on", so
                        // "Star_partial" gives "Star_on". A mask of 5 (binary 101) marks stars 0
                        // and 2 as partial.
                        string      iconImageOn         = "Star_off";

                        if ((1 << i & starTaken) != 0)
                            iconImageOn = iconImageOn.Replace("off", "partial");

                        FindTransform("On",         m_stars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn.Substring(0, iconImageOn.IndexOf("_") + 1) + "on";
                        FindTransform("Background", m_stars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn;
                    }
                }

                // For the game mode whose enum value is 0, the icons come from the level save.
                // Special stars use the "StarGold_" sprites, which by the same substring rule give
                // "StarGold_on", and stars already held use the partial background.
                if ((int)g_AllLevels.GetGameMode() == 0)
                {
                    for (int i = 0; i < m_stars.Length; i++)
                    {
                        int         levelIdx            = g_AllLevels.GetSelLevelIndex();
                        string      iconImageOn         = g_SaveData.m_curPlayer.GetLevel(levelIdx).IsSpecialStar(levelIdx, i) ? "StarGold_off" : "Star_off";
                        bool        starTaken           = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex()).HasStar(i);

                        if (starTaken)
                            iconImageOn = iconImageOn.Replace("off", "partial");

                        FindTransform("On",         m_stars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn.Substring(0, iconImageOn.IndexOf("_") + 1) + "on";
                        FindTransform("Background", m_stars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn;
                    }
                }
            }
            break;

            case InGameState.Pause:
            {
                // The external SDK's pause call runs before the pause panel appears.
                ExternalSDKTools.getInstance().BaiduPause();
                SetVisibility("InGamePause, Settings", true);
                SetVisibleLivesBar(true);

                Transform panel = FindTransform("InGamePause", transform);
                UIManager.SetEnabledButtons(panel, true);

                // The checkboxes start from the saved mute flags, so the panel matches the current
                // audio settings.
                FindTransform("CheckboxSFX",      panel).GetComponent<UICheckbox>().startsChecked = g_SaveData.m_game.IsSoundMute();
                FindTransform("CheckboxMusic",    panel).GetComponent<UICheckbox>().startsChecked = g_SaveData.m_game.IsMusicMute();

                UIButton restartButton = FindTransform("ButtonRestart", panel).GetComponent<UIButton>();
                // In a bonus stage, restart is switched off three ways: isEnabled, the collider
                // and the button colour. That way it neither looks active nor receives taps.
                restartButton.isEnabled     = !(g_AllLevels.GetGameMode() == GameMode.BonusStage);
                restartButton.collider.enabled= !(g_AllLevels.GetGameMode() == GameMode.BonusStage);
                restartButton.UpdateColor(!(g_AllLevels.GetGameMode() == GameMode.BonusStage), true);


                SoundMan.Play(m_sndScreenNext, transform.position);
                // Clearing m_gameControlsVisible makes the return to Playing show the HUD again
                // through UpdateInGameState. A timeScale of 0 makes Time.deltaTime 0, freezing
                // time-based updates until leaving Pause sets the scale back to 1.
                m_gameControlsVisible = false;
                Time.timeScale          = 0f;
                SoundMan.IsGamePaused   = true;
				
                m_sound.Paused();
            }
            break;
				
            case InGameState.Continue:
            {
                // Each visit to the continue screen adds one to the level's continue-lose count.
                // The end-of-level tally for mode value 0 resets it to 0.
                LevelSaveData levelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());
                Debug.LogError("continueLose: "+(levelSave.GetContinueLose()+1));
                levelSave.SetContinueLose(levelSave.GetContinueLose()+1);
                SetScreenContinueUI();

                string hudNames = "ScreenContinue";
                SetVisibility(hudNames, true);

                SetVisibleLivesBar(true);

                Transform panel = FindTransform("ScreenContinue", transform);
                UIManager.SetEnabledButtons(panel, true);

                Transform continueButton = FindTransform("ButtonContinue", panel);
                // The continue button shows the cost at the current GameResurrectionCost index,
                // with a leading minus sign. This is the same price that BuyResurrection later
                // charges.
                FindTransform("LabelPrize2", continueButton).GetComponent<UILabel>().text = "-" + PlayerDiamondManager.Instance.ResurrectionCost[GameResurrectionCost];
                NGUITools.SetActive(continueButton.gameObject, true);

                m_sound.m_songType = SongType.None;
                SoundMan.Play(m_sndScreenNext, transform.position);
            }
            break;

            case InGameState.EndOfLevelCount:
            {
                // The high-score block is hidden here. EndOfLevelHighScore decides later whether
                // it appears.
                SetVisibility("ScreenLevelCleared", true);

                m_endOfLevelHighScore.SetActive(false);

                Transform panel = FindTransform("ScreenLevelCleared", transform);
                UIManager.SetEnabledButtons(panel, true);
				
				if (g_AllLevels.GetGameMode() == GameMode.Challenge)
				{
                    int worldNum = g_AllWorlds.GetSelWorldNum();
                    int levelNum = g_AllWorlds.GetSelLevelNum();
                    int checkpoint = ChallengeManager._instance.GetCheckPoint(worldNum - 1);
                    // Challenge suit usage is counted under a key of the gadget name plus "Super"
                    // or "Normal". The count is read, increased by one and written back.
                    if (g_SaveData.m_curPlayer.GetSuitType(g_Globals.m_gadgetChar[(int)g_Globals.m_gadget]) == SuitType.Super)
                    {
                        ChallengeManager._instance.SetChallengeSuitUsedCount(g_Globals.m_gadget + "Super", ChallengeManager._instance.GetChallengeSuitUsedCount(g_Globals.m_gadget + "Super") + 1);
                    }
                    else
                    {
                        ChallengeManager._instance.SetChallengeSuitUsedCount(g_Globals.m_gadget + "Normal", ChallengeManager._instance.GetChallengeSuitUsedCount(g_Globals.m_gadget + "Normal") + 1);
                    }
                    
					NGUITools.SetActive(m_endOfLevelStickerCheck.gameObject, true);
					// The sticker mark shows "Yes" when the sticker was collected in this run or
					// was already recorded for this level, and "No" otherwise. Exactly one of the
					// two is active.
					NGUITools.SetActive(m_endOfLevelStickerCheck.FindChild("Yes").gameObject, GridWorld.m_isStampCollectedInGame || ChallengeManager._instance.GetChallengeStickerTaken(g_AllWorlds.GetSelWorldNum(),g_AllWorlds.GetSelLevelNum()));
					NGUITools.SetActive(m_endOfLevelStickerCheck.FindChild("No").gameObject, !GridWorld.m_isStampCollectedInGame && !ChallengeManager._instance.GetChallengeStickerTaken(g_AllWorlds.GetSelWorldNum(),g_AllWorlds.GetSelLevelNum()));

                    // The sticker-pack reward is granted only when the sticker was collected now
                    // and was not yet recorded. The record is then set, so replaying the level
                    // grants nothing more.
                    if (GridWorld.m_isStampCollectedInGame && !ChallengeManager._instance.GetChallengeStickerTaken(g_AllWorlds.GetSelWorldNum(),g_AllWorlds.GetSelLevelNum()))
                    {
                        g_SaveData.m_curPlayer.AddStickerPackChallenge(1000);
						ChallengeManager._instance.SetChallengeStickerTaken(g_AllWorlds.GetSelWorldNum(),g_AllWorlds.GetSelLevelNum());
					}

                    // The world's checkpoint, stored under worldNum - 1, only moves forward.
                    // Clearing level 3 while the checkpoint is 5 leaves it at 5.
                    if (levelNum > checkpoint)
                    {
                        ChallengeManager._instance.SetCheckPoint(worldNum - 1, levelNum);
                    }
				    // starTaken is read before the loop saves this run's stars, so it holds only
				    // earlier stars. A star earned now shows as checked; a star owned only from
				    // before shows the partial background.
				    uint     starTaken  = (uint)ChallengeManager._instance.GetChallengeStarsTaken(g_AllWorlds.GetSelWorldNum(),g_AllWorlds.GetSelLevelNum());
				    for (int i = 0; i < m_endOfLevelStars.Length; i++)
				    {
				    	bool        starEarnedThisLevel   = (int)(1 << i & GridWorld.m_starsTaken) != 0;
				    	if (starEarnedThisLevel)
				    	{
                            ChallengeManager._instance.SetChallengeStarsTaken(worldNum,levelNum, i);
				    	}
				    	
				    	string      iconImageOn = "Star_off";
				    	m_endOfLevelStars[i].isChecked = starEarnedThisLevel;
				    	
				    	if (!starEarnedThisLevel && (1 << i & starTaken) != 0)
				    		iconImageOn = iconImageOn.Replace("off", "partial");
				    	
				    	FindTransform("On",         m_endOfLevelStars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn.Substring(0, iconImageOn.IndexOf("_") + 1) + "on";
				    	FindTransform("Background", m_endOfLevelStars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn;
				    }
					// The challenge title uses the level number within the world, while mode value
					// 0 uses the global index plus one.
					m_endOfLevelWorldName.text = string.Format(Localization.Localize("LevelCleared_Level_Num"), g_AllWorlds.GetSelLevelNum());
				}
				
                if ((int)g_AllLevels.GetGameMode() == 0)
                {
					m_endOfLevelWorldName.text = string.Format(Localization.Localize("LevelCleared_Level_Num"), g_AllLevels.GetSelLevelIndex() + 1);
                }

                NGUITools.SetActive(m_endOfLevelScoreLabel.gameObject, true);
                NGUITools.SetActive(m_endOfLevelBonusCounter.gameObject, false);
                NGUITools.SetActive(m_endOfLevelNewHighScoreLabel.gameObject, false);

                if ((int)g_AllLevels.GetGameMode() == 0)
                {
                    // For mode value 0 the sticker mark stays hidden until the save's level with
                    // index 2 is unlocked.
                    if (!g_SaveData.m_curPlayer.GetLevel(2).IsUnlocked())
                    {
                        NGUITools.SetActive(m_endOfLevelStickerCheck.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(m_endOfLevelStickerCheck.gameObject, true);
                        NGUITools.SetActive(m_endOfLevelStickerCheck.FindChild("Yes").gameObject,
                                            GridWorld.m_isStampCollectedInGame
                                            ||
                                            g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex())
                                                .CheckStickersPackTaken());
                        NGUITools.SetActive(m_endOfLevelStickerCheck.FindChild("No").gameObject,
                                            !(GridWorld.m_isStampCollectedInGame ||
                                              g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex())
                                                  .CheckStickersPackTaken()));
                    }
                }

                // The heart panel is hidden for now but prepared. Heart i is visible when
                // m_lifeCur is at least i + 1, and its tween is off; ShowHearts later shows the
                // panel.
                NGUITools.SetActive(m_energyScore.gameObject, false);
                if (m_world.m_bonusLifeActive)
                {
                    for (int i = 0; i < m_energyScore.m_energy.Length; i++)
                    {
                        bool heartActive = (m_world.m_lifeCur >= (i + 1));
                        m_energyScore.setComponentsVisibility(i, heartActive);
                        m_energyScore.setActivePointTween(i, false);
                    }

                }

                // The target is set to -1 before the real value, and CountScore only runs for a
                // target of 0 or more. Counting starts from the level points alone; ShowBonus and
                // ShowHearts add gems and life bonus to the target later.
                m_endOfLevelScoreValueCur = 0f;
                m_endOfLevelScoreValueTgt = -1;
                m_endOfLevelScoreLabel.text = string.Empty;
                m_endOfLevelScoreLabelScale = m_endOfLevelScoreLabel.transform.localScale;

                m_endOfLevelScoreValueTgt = GridWorld.m_pointsCounter;

                // The bonus counter starts at the gem count. It counts down toward 0 while the
                // gems are added to the score.
                m_endOfLevelBonusCounter.text = "c +" + g_Misc.PointsToString(GridWorld.m_gemsCounter);
                m_endOfLevelBonusValueCur = GridWorld.m_gemsCounter;
                m_endOfLevelBonusValueTgt = 0;

                m_sound.m_songType = SongType.None;

                m_sound.m_sndScoreCount = true;

                // The life bonus is 1000 per remaining life, and applies only when the bonus life
                // is active. For example, 12000 points, 300 gems and 2 lives give 2000 bonus and a
                // newScore of 14300.
                m_bonusLifeTotalPoints = (m_world.m_bonusLifeActive) ? (m_world.m_lifeCur * 1000) : 0;
                int newScore    = GridWorld.m_pointsCounter + GridWorld.m_gemsCounter + m_bonusLifeTotalPoints; 

                var curSuit = g_SaveData.m_curPlayer.GetSuitType((int)g_Globals.m_gadget);

				if (g_AllLevels.GetGameMode() == GameMode.Challenge)
				{
					string highScoreString = ChallengeManager._instance.GetHighScoreString(g_AllWorlds.GetSelWorldNum(),
						g_AllWorlds.GetSelLevelNum());
					// The challenge high score is stored as "score_suitchar" and split on the
					// underscore. int.Parse throws if the first part is not a number. Only a
					// strictly larger score replaces it, so an equal score keeps the old entry.
					string[]  highScoreStrings = highScoreString.Split(new char[]{'_'});
		
					if (int.Parse(highScoreStrings[0]) < newScore)
					{
						ChallengeManager._instance
							.SetHighScoreString(g_AllWorlds.GetSelWorldNum(), g_AllWorlds.GetSelLevelNum(),
								newScore + "_" + g_Globals.m_gadgetChar[(int) g_Globals.m_gadget]);
						m_newHighscore = true;
					}
		
					// The score state is assigned directly, not through EnterScoreState, so
					// LeaveScoreState does not run for the previous score state. The count sound
					// was already switched on above.
					m_scoreState = ScoreState.CountScore;
					SoundMan.Play(m_sndScreenNext, transform.position);
				}
					
                if ((int)g_AllLevels.GetGameMode() == 0)
                {
                    // Clearing a level resets its continue-lose count. It also unlocks the next
                    // level index when that index is below 64 and still locked.
                    LevelSaveData levelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());
                    levelSave.SetContinueLose(0);
                    if (g_AllLevels.GetSelLevelIndex() + 1 < 64)
                    {
                        LevelSaveData nextLevelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex() + 1);
                        if (!nextLevelSave.IsUnlocked())
                        {
                            nextLevelSave.Unlock(false);
                        }
                    }

                    // SetStar runs before the icon is chosen, so HasStar is also true for stars
                    // earned now. The starEarnedThisLevel test keeps those stars checked instead
                    // of partial.
                    for (int i = 0; i < m_endOfLevelStars.Length; i++)
                    {
                        bool starEarnedThisLevel = (int)(1 << i & GridWorld.m_starsTaken) != 0;
                        if (starEarnedThisLevel)
                        {
                            levelSave.SetStar(i);
                        }

                        string iconImageOn = levelSave.IsSpecialStar(g_AllLevels.GetSelLevelIndex(), i) ? "StarGold_off" : "Star_off";
                        m_endOfLevelStars[i].isChecked = starEarnedThisLevel;

                        if (!starEarnedThisLevel && levelSave.HasStar(i))
                            iconImageOn = iconImageOn.Replace("off", "partial");

                        FindTransform("On",
                                      m_endOfLevelStars[i].transform).GetComponent<UISprite>().spriteName =
                            iconImageOn.Substring(0, iconImageOn.IndexOf("_") + 1) + "on";
                        FindTransform("Background",
                                      m_endOfLevelStars[i].transform).GetComponent<UISprite>().spriteName = iconImageOn;
                    }
                    // When the sticker was collected in this run, the level marks its pack as
                    // taken and the player receives the pack for this level index.
                    if (GridWorld.m_isStampCollectedInGame)
                    {
                        levelSave.TakeStickersPack();
                        g_SaveData.m_curPlayer.AddStickerPack(g_AllLevels.GetSelLevelIndex());
                    }

                    // SetNewScore reports whether this total beat the saved one. The result
                    // selects the new-high-score effects on the next screen.
                    m_newHighscore = levelSave.SetNewScore(newScore, g_Globals.m_gadgetChar[(int)g_Globals.m_gadget],
                                                           curSuit);
				}

                // The tally then starts. From here UpdateInGameState drives CountScore and the
                // score states that follow.
                m_scoreState = ScoreState.CountScore;
                SoundMan.Play(m_sndScreenNext, transform.position);
            }
            break;

            case InGameState.EndOfLevelHighScore:
                {
					if (g_AllLevels.GetGameMode() == GameMode.Challenge)
					{
						// With no new record, the stored best is shown instead. It counts as a
						// real high score only when the score is above 0 and the suit part is not
						// "N"; the suit character picks the icon.
						if (!m_newHighscore)
						{
							string highScoreString = ChallengeManager._instance.GetHighScoreString(g_AllWorlds.GetSelWorldNum(), g_AllWorlds.GetSelLevelNum());
							string[]  highScoreStrings = highScoreString.Split(new char[]{'_'});
							bool hasHighScore = int.Parse(highScoreStrings[0]) > 0 && highScoreStrings[1] != "N";
							NGUITools.SetActive(m_endOfLevelHighScore, hasHighScore);
							if (hasHighScore)
							{
								NGUITools.SetActive(m_endOfLevelHighTab, false);
								m_endOfLevelHighScoreTabScore.GetComponent<UILabel>().text = highScoreStrings[0] + " \\p";
								m_endOfLevelHighScoreTabIcon.GetComponent<UITexture>().mainTexture =
									m_suitIcons[g_Globals.GetSuitIndex(((string)highScoreStrings[1]).ToCharArray()[0])];
							}
						}
					}

                    if ((int)g_AllLevels.GetGameMode() == 0)
                    {
                        if (!m_newHighscore)
                        {
                            LevelSaveData levelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());
                            // The background tween is switched off here. UpdateInGameState
                            // switches it on again when a new record is announced.
                            bool hasHighScore = levelSave.GetHighScore() > 0 && !(levelSave.GetHighScoreSuit() == 'N');

                            ((TweenAlpha) m_endOfLevelHighScoreTabBackground.GetComponent<TweenAlpha>()).enabled = false;
                            NGUITools.SetActive(m_endOfLevelHighScore, hasHighScore);
                            if (hasHighScore)
                            {
                                NGUITools.SetActive(m_endOfLevelHighTab, false);
                                m_endOfLevelHighScoreTabScore.GetComponent<UILabel>().text = g_Misc.PointsToString(levelSave.GetHighScore()) + " \\p";

                                // The recommendation line appears only with fewer than 3 stars and
                                // a current gadget different from the recommended one. The suit
                                // name is looked up at suitIndex - 1 and wrapped in a colour tag.
                                if ((int) g_AllLevels.GetGameMode() == 0 && GridWorld.m_starsTakenCount < 3 &&
                                    g_Globals.m_gadget != UIManagerMain.recommendSuitInfo.m_gadget)
                                {
                                    m_recommendLabel.transform.parent.gameObject.SetActive(true);
                                    m_recommendLabel.text = Localization.instance.Get("recommend") + "[a5e24d]" + Localization.instance.Get(g_Globals.suitsName[UIManagerMain.m_SetRecommendData.suitIndex - 1]) + "[-]";
                                }
                                else
                                {
                                    m_recommendLabel.transform.parent.gameObject.SetActive(false);
                                }

                                m_endOfLevelHighScoreTabIcon.GetComponent<UITexture>().mainTexture =
                                    m_suitIcons[g_Globals.GetSuitIndex(levelSave.GetHighScoreSuit())];
                            }
                        }
                    }
					// This challenge block runs whether or not a new record was set. After a new
					// record it shows the stored entry, which by then holds the new score.
					if (g_AllLevels.GetGameMode() == GameMode.Challenge)
					{
						string highScoreString = ChallengeManager._instance.GetHighScoreString(
							g_AllWorlds.GetSelWorldNum(), g_AllWorlds.GetSelLevelNum());
						string[] highScoreStrings = highScoreString.Split(new char[] {'_'});
						bool hasHighScore = int.Parse(highScoreStrings[0]) > 0 && highScoreStrings[1] != "N";
						NGUITools.SetActive(m_endOfLevelHighScore, hasHighScore);
						if (hasHighScore)
						{
							NGUITools.SetActive(m_endOfLevelHighTab, false);
							m_endOfLevelHighScoreTabScore.GetComponent<UILabel>().text = highScoreStrings[0] + " \\p";
							m_endOfLevelHighScoreTabIcon.GetComponent<UITexture>().mainTexture =
								m_suitIcons[g_Globals.GetSuitIndex(highScoreStrings[1].ToCharArray()[0])];
						}
					}

                    SetVisibility("ScreenLevelCleared", true);


                    Transform panel = FindTransform("ScreenLevelCleared", transform);
                    UIManager.SetEnabledButtons(panel, true);



                    // newScore is rebuilt from the same counters and the life bonus kept from
                    // EndOfLevelCount, so it matches the tallied total.
                    int newScore = GridWorld.m_pointsCounter + GridWorld.m_gemsCounter + m_bonusLifeTotalPoints; 

                    // Chest counting and all achievement checks below run only while the saved
                    // lives are below g_Globals.MaxLives().
                    if (g_SaveData.m_game.GetLives() < g_Globals.MaxLives())
                    {
                        g_SaveData.m_curPlayer.AddOpenedChests(GridWorld.m_openedChestsCounter);

                        if ((int)g_AllLevels.GetGameMode() == 0)
                        {
                            g_SaveData.m_curPlayer.GetAchievements().NewByPoints(newScore);
                            g_SaveData.m_curPlayer.GetAchievements().NewByGems(GridWorld.m_gemsCounter);
                        }
                        g_SaveData.m_curPlayer.GetAchievements().NewByOpenedChests(
                            g_SaveData.m_curPlayer.GetOpenedChests());

                        // LEVEL_NO_DAMAGE needs mode value 0, a level index above 0, no player
                        // death in the run, and the achievement not yet unlocked.
                        if ((int)g_AllLevels.GetGameMode() == 0 && g_AllLevels.GetSelLevelIndex() > 0 &&
                            !m_world.m_isPlayerDie &&
                            !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.LEVEL_NO_DAMAGE))
                        {
                            g_SaveData.m_curPlayer.GetAchievements().New(Achievement.LEVEL_NO_DAMAGE, false);
                        }

                        if ((int)g_AllLevels.GetGameMode() == 0 && GridWorld.m_gemsTaken == GridWorld.m_gemsTotal &&
                            !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.GEM_LEVEL_ALL))
                        {
                            g_SaveData.m_curPlayer.GetAchievements().New(Achievement.GEM_LEVEL_ALL, false);
                        }

                        // The suit achievement name is built from the gadget: a gadget named X
                        // gives "SUITS_X_10". Enum.Parse throws ArgumentException when Achievement
                        // has no such member. The achievement is granted once the suit has 10 or
                        // more normal-suit levels played.
                        if (g_Globals.m_gadget != Gadget.Dragon)
                        {
                            var newachievement = (Achievement) Enum.Parse(typeof (Achievement),
                                                                           "SUITS_" + g_Globals.m_gadget + "_10");
                            if (!g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(newachievement))
                            {
                                if (g_SaveData.m_curPlayer.GetSuitPlayedLevelsCount(
                                        g_Globals.m_gadgetChar[(int) g_Globals.m_gadget], SuitType.Normal) >= 10)
                                {
                                    g_SaveData.m_curPlayer.GetAchievements().New(newachievement, false);
                                }
                            }
                        }

                        if ((int)g_AllLevels.GetGameMode() == 0)
                        {
                            // The three thresholds are checked separately. A level played with 4
                            // suits grants all of them in one pass.
                            if (!g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.SUITS_LEVEL_2_MORE) ||
                                !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.SUITS_LEVEL_3_MORE) ||
                                !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked(Achievement.SUITS_LEVEL_4_MORE))
                            {
                                LevelSaveData levelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());

                                if (levelSave.GetPlayedSuitsCount(SuitType.Normal) >= 2)
                                {
                                    g_SaveData.m_curPlayer.GetAchievements().New(Achievement.SUITS_LEVEL_2_MORE, false);
                                }

                                if (levelSave.GetPlayedSuitsCount(SuitType.Normal) >= 3)
                                {
                                    g_SaveData.m_curPlayer.GetAchievements().New(Achievement.SUITS_LEVEL_3_MORE, false);
                                }

                                if (levelSave.GetPlayedSuitsCount(SuitType.Normal) >= 4)
                                {
                                    g_SaveData.m_curPlayer.GetAchievements().New(Achievement.SUITS_LEVEL_4_MORE, false);
                                }
                            }
                        }
                    }

                    // The label gets the full total at once, since the tally on the previous
                    // screen may have been skipped.
                    m_endOfLevelScoreLabel.text =
                        g_Misc.PointsToString(GridWorld.m_pointsCounter + GridWorld.m_gemsCounter + m_bonusLifeTotalPoints) + "分";
                    NGUITools.SetActive(m_endOfLevelBonusCounter.gameObject, false);

                    NGUITools.SetActive(m_energyScore.gameObject, false);



                    // For a new record the impact sound plays and the label appears. The tab
                    // itself waits for the 0.5 second timer that UpdateInGameState counts down.
                    if (m_newHighscore)
                    {
                        AudioSource.PlayClipAtPoint(m_sound.m_shockHit, Vector3.zero);
                        NGUITools.SetActive(m_endOfLevelNewHighScoreLabel.gameObject, true);
                        NGUITools.SetActive(m_endOfLevelShareNewHighScore.gameObject, false);
                        m_newHighscoreAnimTimer = 0.5f;
                    }

                    // The experience gained equals the full end score.
                    m_expBarNotification.GiveXP(newScore, m_isExpBarNotificationVisible, 0);
                }
                break;

            case InGameState.EndOfLevelRankings:
                {
                    // Without a connected social account, both the connect prompt and the rankings
                    // stay hidden. When connected, the friends list is filled only for mode value
                    // 0, and the page outputs are not used here.
                    if (!g_SaveData.m_curPlayer.GetFacebook().IsConnected())
                    {
                        NGUITools.SetActive(m_endOfLevelConnectToFB, false);
                        NGUITools.SetActive(m_endOfLevelRankings, false);
                    } else
                    {
                        NGUITools.SetActive(m_endOfLevelConnectToFB, false);
                        NGUITools.SetActive(m_endOfLevelRankings, true);
                        NGUITools.SetActive(m_endOfLevelShareNewHighScore, false);
                        if ((int)g_AllLevels.GetGameMode() == 0)
                        {
                            int totalPages;
                            int currentPage;
                            FillFacebookPlayersList(g_AllLevels.GetSelLevelIndex(), m_endOfLevelRankingsGrid, m_endOfLevelRankingsPlayerPrefab, m_endOfLevelRankingsLastPrefab, out totalPages, out currentPage);
                        }

                    }


                    SetVisibility("ScreenLevelCleared, ScreenLevelRankings", true);

                    Transform panel = FindTransform("ScreenLevelRankings", transform);
                    UIManager.SetEnabledButtons(panel, true);


                    SoundMan.Play(m_sndScreenNext, transform.position);
                }
                break;

            case InGameState.EndOfLevelBonus:
                {
                    SetVisibility("ScreenLevelBonus", true);

                    // The label shows the player level plus one.
                    m_endOfLevelBonusLabelLevel.GetComponent<UILabel>().text =
                        (g_SaveData.m_curPlayer.GetPlayerLevel() + 1).ToString();
                    // the stage's gems count as XP, as a level's gems do
                    m_expBarNotification.GiveXP(GridWorld.m_gemsCounter, m_isExpBarNotificationVisible, 0);
                }
                break;

            default:
                {
                    // nothing, because this screen is for NULL, or other, that will be added later
                }
                break;
        }
    }

    private void LeaveInGameState(InGameState nextState)
    {
        // The switch reads m_state, which EnterInGameState has not yet changed, so this is always
        // the state being left.
        switch (m_state)
        {
            case InGameState.Playing:
            {
                SetVisibility("Settings", false);
                // Leaving Playing also hides the three tutorial panels, so none stays over the
                // next screen. For a bonus stage the list matches the smaller set shown there.
                string hudNames = "InGameButtons, InGameHUD, InGameHUD_Stars, InGameTutorial01, InGameTutorial02, InGameTutorial03";

                if (g_AllLevels.GetGameMode() == GameMode.BonusStage)
                {
                    hudNames = "InGameButtons, InGameHUD";
                }

                if (m_gameControlsVisible)
                {
                    SetVisibility(hudNames, false);
                }
            }
            break;

            case InGameState.Pause:
            {
                SetVisibility("InGamePause, Settings", false);
                SetVisibleLivesBar(false);

                Transform panel = FindTransform("InGamePause", transform);
                UIManager.SetEnabledButtons(panel, false);

                // Resets the time scale to 1 and unpauses AudioListener, so gameplay and sound
                // resume whatever state comes next.
                Time.timeScale = 1f;
                AudioListener.pause = false;

                SoundMan.Play(m_sndScreenPrev, transform.position);
                SoundMan.IsGamePaused = false;
            }
            break;

            case InGameState.Continue:
            {
                string  hudNames = "ScreenContinue";
                SetVisibility(hudNames, false);

                SetVisibleLivesBar(false);

                Transform panel = FindTransform("ScreenContinue", transform);
                UIManager.SetEnabledButtons(panel, false);
            }
            break;

            case InGameState.EndOfLevelCount:
            {
                // The external SDK interstitial is requested whenever the tally screen closes.
                ExternalSDKTools.getInstance().showInterstitial();

                SetVisibility("ScreenLevelCleared", false);

                // The label is set to the full target, so skipping the count with Next still shows
                // the complete total.
                m_endOfLevelScoreLabel.text = g_Misc.PointsToString(m_endOfLevelScoreValueTgt) + "分";
                m_sound.m_sndScoreCount = false;
            }
            break;

            case InGameState.EndOfLevelHighScore:
            {
                SetVisibility("ScreenLevelCleared", false);
                // Hides the high-score block, the heart panel and the share button so they do not
                // linger on the next screen.
                NGUITools.SetActive(m_endOfLevelHighScore, false);
                NGUITools.SetActive(m_energyScore.gameObject, false);
                NGUITools.SetActive(m_endOfLevelShareNewHighScore, false);
            }
            break;

            case InGameState.EndOfLevelRankings:
                {
                    // The rankings panel shows together with ScreenLevelCleared, so leaving it
                    // hides both panels and disables the buttons on both.
                    SetVisibility("ScreenLevelCleared, ScreenLevelRankings", false);

                    Transform panel = FindTransform("ScreenLevelRankings", transform);
                    UIManager.SetEnabledButtons(panel, false);

                    Transform panel2 = FindTransform("ScreenLevelCleared", transform);
                    UIManager.SetEnabledButtons(panel2, false);
                }
                break;

            case InGameState.EndOfLevelBonus:
                {
                    SetVisibility("ScreenLevelBonus", false);
                }
                break;
       }   
    }

    /// <summary>
    /// The score, gem and key labels follow one pattern. When the counter is above the shown value,
    /// the label jumps to scale 150 and a 0.25 second timer holds it there. When it is below, the
    /// scale drops to 80. When they are equal, it eases back to 100. The shown value moves toward
    /// the counter through InterpolPoints, and the label prints its integer part.
    /// </summary>
    private void UpdateScoreAndGemsHUD()
    {
        float   dd;

        // update score HUD
        if (GridWorld.m_pointsCounter > ((int)m_scoreValue) || m_scoreScaleUpTimer > 0f)
        {
            m_scoreLabel.transform.localScale = new Vector3(150f, 150f, 1f);
            if (GridWorld.m_pointsCounter > ((int)m_scoreValue))
                m_scoreScaleUpTimer = 0.25f;
        }
        else
            if (GridWorld.m_pointsCounter < ((int) m_scoreValue))
            {
                m_scoreLabel.transform.localScale = new Vector3(80f, 80f, 1f);
            }
            else
            {
                m_scoreLabel.transform.localScale = g_Misc.InterpolVector3(m_scoreLabel.transform.localScale,
                                                                         new Vector3(100f, 100f, 1f), 8f,
                                                                         Time.deltaTime, out dd);
            }
        m_scoreScaleUpTimer-=Time.deltaTime;


        m_scoreValue = g_Misc.InterpolPoints(m_scoreValue, GridWorld.m_pointsCounter, 8f, Time.deltaTime, 1f);
        m_scoreLabel.text = g_Misc.PointsToString( (int) m_scoreValue)  + " \\p";
        // update gems HUD
        if (GridWorld.m_gemsCounter > ((int)m_gemsValue) || m_gemsScaleUpTimer>0f)
        {
            m_gemsLabel.transform.localScale = new Vector3(150f, 150f, 1f);

            if (GridWorld.m_gemsCounter > ((int) m_gemsValue))
                m_gemsScaleUpTimer = 0.25f;
        }

        else
            if (GridWorld.m_gemsCounter < ((int)m_gemsValue))
            {
                m_gemsLabel.transform.localScale = new Vector3(80f, 80f, 1f);
            }
            else
            {
            m_gemsLabel.transform.localScale = g_Misc.InterpolVector3(m_gemsLabel.transform.localScale,
                                                                        new Vector3(100f, 100f, 1f), 8f, Time.deltaTime,
                                                                        out dd);
            }
        m_gemsScaleUpTimer -= Time.deltaTime;

        m_gemsValue = g_Misc.InterpolPoints(m_gemsValue, GridWorld.m_gemsCounter, 8f, Time.deltaTime, 1f);
        m_gemsLabel.text = g_Misc.PointsToString( (int) m_gemsValue) + " c";
        // update keys HUD
        if (GridWorld.m_keysCounter > ((int)m_keysValue) || m_keysScaleUpTimer > 0f)
        {
            m_keysLabel.transform.localScale = new Vector3(150f, 150f, 1f);

            if (GridWorld.m_keysCounter > ((int) m_keysValue))
                m_keysScaleUpTimer = 0.25f;
        }

        else
            if (GridWorld.m_keysCounter < ((int) m_keysValue))
            {
                m_keysLabel.transform.localScale = new Vector3(80f, 80f, 1f);
            }
            else
            {
                m_keysLabel.transform.localScale = g_Misc.InterpolVector3(m_keysLabel.transform.localScale,
                                                                           new Vector3(100f, 100f, 1f), 8f,
                                                                           Time.deltaTime, out dd);
            }
        m_keysScaleUpTimer -= Time.deltaTime;

        m_keysValue = g_Misc.InterpolPoints(m_keysValue, GridWorld.m_keysCounter, 8f, Time.deltaTime, 1f);
        m_keysLabel.text = g_Misc.PointsToString((int)m_keysValue) + " c";



        // The combo effect shows only while t is strictly between 0 and 1. Its scale is 192 times
        // the curve value. Outside that range the message is cleared and the panel hidden.
        float t = ControlEnemy.GetComboFX();
        if (t > 0f && t < 1f)
        {
            float tt = m_curve.Evaluate(t * 2 * m_curve.length);
            m_comboTransform.localScale = new Vector3(192f * tt, 192f * tt, 1f);
            m_comboLabel.text = m_world.m_comboMsg;

            NGUITools.SetActive(m_comboPanel.gameObject, true);

        }
        else
        {
            m_world.m_comboMsg = string.Empty;
            NGUITools.SetActive(m_comboPanel.gameObject, false);
        }
    }

    // Managing states
    private void UpdateInGameState(float dt)
    {
        switch (m_state)
        {
            case InGameState.Playing:
            {
                // Escape is read only on the Windows and macOS standalone players, and only while
                // the controls are visible. It opens the pause screen, and the return skips the
                // rest of this frame's Playing work.
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    if (Input.GetKeyDown(KeyCode.Escape) && m_gameControlsVisible)
                    {
                        ButtonSettings();
                        return;
                    }
                }

                UpdateScoreAndGemsHUD();

                // m_startLevel clears the star mask once when the level starts. Without it, stars
                // from the previous run would show.
                if (m_startLevel)
                {
                    m_startLevel = false;
                    GridWorld.m_starsTaken = 0;
                }

                for (int i = 0; i < m_stars.Length; i++)
                {
                    m_stars[i].isChecked   = ((1 << i & GridWorld.m_starsTaken) != 0) ? true : false;
                }

                // Key icon i is active when i + 1 is at most the key count. With 2 keys, icons 0
                // and 1 show.
                for (int i = 0; i < m_keys.Length; i++)
                {
                    NGUITools.SetActive(m_keys[i].gameObject, (i+1 <= GridWorld.m_keysCounter) ? true : false);
                }

                // Counts down the 1 second blink started in Update. At expiry it switches off the
                // life point at index m_lifeCur and sets the timer to -1, which lets Update start
                // the next blink.
                if (m_blinkLifePointTimer >= 0f)
                {
                    m_blinkLifePointTimer -= Time.deltaTime;
                    if (m_blinkLifePointTimer < 0f)
                    {
                        Transform onTransform = m_lifePoints[m_world.m_lifeCur].FindChild("On");
                        TweenAlpha tweenAlpha = onTransform.GetComponent<TweenAlpha>();
                        tweenAlpha.Reset();
                        tweenAlpha.enabled = false;
                        NGUITools.SetActive(onTransform.gameObject, false);
                        m_blinkLifePointTimer = -1f;
                    }
                }

                if (m_world.m_playerInstance && 
                    m_world.m_playerInstance.m_isDead == false &&
                    m_world.m_playerInstance.m_isSuperTimer > 0f)
                {
                    // The super timer is capped at the total time. The label shows whole seconds,
                    // and its scale is 100 + 20 × (1 − fraction): at 3.4 seconds it shows "03" at
                    // scale 112. As each second runs out the label grows toward 120, then drops
                    // back to about 100 below the next whole second. The fill is the remaining
                    // share of the total.
                    float timer = Mathf.Min(m_world.m_playerInstance.m_isSuperTimer, m_world.m_playerInstance.m_superTotalTime);
                    int seconds         = Mathf.FloorToInt(timer);
                    float scale  = 100f + 20f * ( 1f - (timer - seconds));

                    m_specialSeconds.text = seconds.ToString("D2");
                    m_specialSeconds.transform.localScale = new Vector3(scale, scale, scale);
                    m_specialAmount.fillAmount = timer / m_world.m_playerInstance.m_superTotalTime;

                    NGUITools.SetActive(m_diveTimer, false);
                    NGUITools.SetActive(m_specialTimer, true);
                }
                else
                {
                    NGUITools.SetActive(m_specialTimer, false);
                    if (m_world.m_playerInstance && 
                        m_world.m_playerInstance.m_isDead == false &&
                        m_world.m_playerInstance.m_divingTime >= m_world.m_playerInstance.m_divingMinSeconds)
                    {
                        // The dive timer shows once diving time reaches the minimum. The label
                        // counts down from the maximum, and the fill drops from 1 at the minimum
                        // to 0 at the maximum. With minimum 2, maximum 6 and timer 4, the label
                        // reads "02" and the fill is 0.5.
                        float timer     = Mathf.Min(m_world.m_playerInstance.m_divingTime, m_world.m_playerInstance.m_divingMaxSeconds);
                        int     seconds = Mathf.FloorToInt(timer);
                        float scale  = 100f + 20f * ( 1f - (timer - seconds));

                        m_diveSeconds.text = (m_world.m_playerInstance.m_divingMaxSeconds - seconds).ToString("D2");
                        m_diveSeconds.transform.localScale = new Vector3(scale, scale, scale);
                        m_diveAmount.fillAmount = 1f - (timer - m_world.m_playerInstance.m_divingMinSeconds) / (m_world.m_playerInstance.m_divingMaxSeconds - m_world.m_playerInstance.m_divingMinSeconds);
                        NGUITools.SetActive(m_diveTimer, true);
                    }
                    else
                    {
                        NGUITools.SetActive(m_diveTimer, false);
                    }
                }

                // Controls appear once no cutscene runs, after level start or after a pause. The
                // title uses the level within the world in challenge mode and index plus one
                // otherwise; a bonus stage gets its own title.
                if (!m_gameControlsVisible && (m_world.m_cutsceneState == CutsceneState.None))
                {
                    m_gameControlsVisible = true;

                    if (g_AllLevels.GetGameMode() == GameMode.Challenge)
                    {
                       m_inGameTitle.text = string.Format(Localization.Localize("InGame_Title_Story"), g_AllWorlds.GetSelLevelNum()+"");
                    }    
                    else
                    {
                        m_inGameTitle.text = string.Format(Localization.Localize("InGame_Title_Story"), g_AllLevels.GetSelLevelIndex() + 1);
                    }
                    string  hudNames = "InGameButtons, InGameHUD, InGameHUD_Stars";
                    if (g_AllLevels.GetGameMode() == GameMode.BonusStage)
                    {
                        NGUITools.SetActive(m_gameHUDPanelTopLeft.gameObject, false);
                        m_inGameTitle.text = Localization.Localize("InGame_Title_Bonus");
                        hudNames = "InGameButtons, InGameHUD";
                    }
                    SetVisibleTitle(true);
                    SetVisibility(hudNames, true);
                    SetButtonsAlpha(1f);
                    m_buttonsAlphaDelay = 2f;

                    if ((int) g_AllLevels.GetGameMode() == 0)
                    {
                        // For mode value 0, the basic-buttons panel or the super panel shows
                        // directly. The action tutorial applies only when suitIndex is 1 and that
                        // gadget's tutorial has not been passed. It sets m_newTutorialShow and
                        // NewTutorialManager.tutorialPause.
                        if (m_showTutorial == ShowTutorial.BasicButtons)
                        {
                            SetVisibility("InGameTutorial01", true);
                        } 
                        else if (m_showTutorial == ShowTutorial.Action && SuitChoosePanel.suitIndex == 1 &&
                                 !NewTutorialManager.GetTutorialPass((Gadget)SuitChoosePanel.suitIndex))
                        {
                            m_newTutorialShow = NewTutorialManager.tutorialPause = true;
                        }
                        else if (m_showTutorial == ShowTutorial.Super)
                        {
                            SetVisibility("InGameTutorial03", true);
                        }
                    }

                    if (g_AllLevels.GetGameMode() == GameMode.Challenge && m_showTutorial == ShowTutorial.Super)
                       {
                           SetVisibility("InGameTutorial03", true);
                       }
                }

                // The request is handled a few lines later in the same frame. Panel 02 shows, and
                // the state is marked as the action tutorial.
                if (m_newTutorialShow)
                {
                    m_newTutorialShow = false;
                    isNewTutorialShowing = true;
                    SetVisibility("InGameTutorial02", true);
                    m_showTutorial = ShowTutorial.Action;
                }

                if ((int) g_AllLevels.GetGameMode() == 0)
                {
                    //新手引导的动作部分
                    if (isNewTutorialShowing)
                    {
                        // While the action tutorial shows, the hide timer drops by a fixed 0.02
                        // per frame, not by frame time. A timer of 1.0 therefore hides it after 50
                        // frames. On expiry it also clears tutorialPause and m_showTutorial.
                        if (m_hideTutorialTimer > 0f)
                        {
                            m_hideTutorialTimer -= 0.02f;
                            if (m_hideTutorialTimer <= 0f)
                            {
                                SetVisibility("InGameTutorial02", false);
                                isNewTutorialShowing = false;
                                m_hideTutorialTimer = -1f;
                                NewTutorialManager.tutorialPause = false;
                                m_showTutorial = ShowTutorial.None;
                            }
                        }
                    }
                    else
                    {
                        // The other tutorial panels count down in frame time. When the timer runs
                        // out, the panel named by m_showTutorial is hidden.
                        if (m_hideTutorialTimer > 0f)
                        {
                            m_hideTutorialTimer -= dt;
                            if (m_hideTutorialTimer <= 0f)
                            {
                                if (m_showTutorial == ShowTutorial.BasicButtons)
                                {
                                    SetVisibility("InGameTutorial01", false);
                                }
                                else if (m_showTutorial == ShowTutorial.Action)
                                {
                                    SetVisibility("InGameTutorial02", false);
                                }
                                else if (m_showTutorial == ShowTutorial.Super)
                                {
                                    SetVisibility("InGameTutorial03", false);
                                }
                                m_showTutorial = ShowTutorial.None;
                            }
                        }
                    }
                }

                // In challenge mode only the super tutorial panel is closed by the timer.
                if (m_hideTutorialTimer > 0f && g_AllLevels.GetGameMode() == GameMode.Challenge)
                {
                    m_hideTutorialTimer -= dt;
                    if (m_hideTutorialTimer <= 0f)
                    {
                        if (m_showTutorial == ShowTutorial.Super)
                        {
                            SetVisibility("InGameTutorial03", false);
                        }
                        m_showTutorial = ShowTutorial.None;
                    }
                }

                // During a boss fight the tab follows the boss's current energy. Once the player
                // dies or the fight is won, the corner panel switches back to stars.
                if (m_panelBossActive && m_world.m_bossFight.m_bossCharacter != null)
                {
                    m_bossTab.hitPoints = m_world.m_bossFight.m_bossCharacter.m_curEnergy;

                    if (m_world.m_playerInstance.m_isDead || m_world.m_bossFightWon)
                    {
                        HideTopCornerBoss();
                        ShowTopCornerStars();
                    }
                }
            }
            break;

            case InGameState.Pause:
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    // Escape on the desktop players closes the token dialog first, then the refill
                    // dialog. With neither open, it resumes play through ButtonSettings.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        if (m_isDialogBuyTokensOpen)
                        {
                            ButtonCloseDialogBuyTokens();
                        }
                        else
						if (m_isDialogRefillOpen)
						{
							ButtonCloseDialogRefillLives();
						}
						else
						{
							ButtonSettings();
						}
                        return;
                    }
                }
                // A restart requested through m_forceRestartLevel is carried out here, once, while
                // paused.
                if (m_forceRestartLevel)
                {
                    m_forceRestartLevel = false;
                    ButtonRestart();
                }
            }
            break;

            case InGameState.Continue:
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    // Escape on the continue screen closes an open dialog. With none open, it
                    // gives up and returns to level select.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        if (m_isDialogBuyTokensOpen)
                        {
                            ButtonCloseDialogBuyTokens();
                        }
                        else
                        if (m_isDialogRefillOpen)
                        {
                            ButtonCloseDialogRefillLives();
                        }
                        else
                        {
                            ButtonInGameLevelSelect();
                        }
                        return;
                    }
                }

                // The HUD counters keep animating behind the continue screen.
                UpdateScoreAndGemsHUD();
            }
            break;

            case InGameState.EndOfLevelCount:
            {
                switch (m_scoreState)
                {
                    case ScoreState.CountScore:
                    {
                        // Tally order: the score counts up to the points, then ShowBonus adds the
                        // gems; when the count catches up again, the bonus flag leads to
                        // ShowHearts or NewHighScore. After the hearts, the life flag leads to
                        // NewHighScore. With no gems, the first catch-up goes straight to
                        // ShowHearts or NewHighScore.
                        if (m_endOfLevelScoreValueTgt >= 0)
                        {
                            if (m_endOfLevelScoreValueTgt > ((int) m_endOfLevelScoreValueCur))
                            {
                                m_endOfLevelScoreLabel.transform.localScale = m_endOfLevelScoreLabelScale*1.5f;
                            }
                            else
                            {
                                m_endOfLevelScoreLabel.transform.localScale = new Vector3(250f, 250f, 1f);
                                if (m_addBonusToEndScore)
                                {
                                    m_addBonusToEndScore = false;
                                    NGUITools.SetActive(m_endOfLevelBonusCounter.gameObject, false);

                                    if (m_world.m_bonusLifeActive)
                                    {
                                        EnterScoreState(ScoreState.ShowHearts);
                                    }
                                    else
                                    {
                                        EnterScoreState(ScoreState.NewHighScore);
                                    }
                                }
                                else if (m_addLifePointsToEndScore)
                                {
                                    m_addLifePointsToEndScore = false;
                                    EnterScoreState(ScoreState.NewHighScore);
                                }
                                else
                                if (GridWorld.m_gemsCounter > 0)
                                {
                                    EnterScoreState(ScoreState.ShowBonus);
                                }
                                else
                                if (m_world.m_bonusLifeActive)
                                {
                                    EnterScoreState(ScoreState.ShowHearts);
                                }
                                else
                                {
                                EnterScoreState(ScoreState.NewHighScore);
                                }
                            }

                            // While gems are being added, the bonus counter counts down from the
                            // gem count toward 0, in step with the score.
                            if (m_addBonusToEndScore)
                            {
                                m_endOfLevelBonusValueCur = g_Misc.InterpolPoints(m_endOfLevelBonusValueCur, m_endOfLevelBonusValueTgt, 3f, Time.deltaTime, 10f);
                                m_endOfLevelBonusCounter.text = "c + " + g_Misc.PointsToString((int) m_endOfLevelBonusValueCur) ;
                            } else if (m_addLifePointsToEndScore && m_lifeAnimEndScoreTimer > 0f)
                            {
                                //在到数字的时候调用开始震动的动画并调用动画组件
                                if (m_currentHeartParticleIndex >= 0 && (int)m_lifeAnimEndScoreTimer <= m_currentHeartParticleIndex)
                                {
                                    m_energyScore.m_particles[m_currentHeartParticleIndex].Play();
                                    m_energyScore.setActivePointTween(m_currentHeartParticleIndex, true);
                                    AudioSource.PlayClipAtPoint(m_sound.m_lifeBonusEndScore, Vector3.zero);
                                    NGUITools.SetActive(m_energyScore.m_energy[m_currentHeartParticleIndex].gameObject, false);
                                    m_currentHeartParticleIndex--;
                                }
                                m_lifeAnimEndScoreTimer -= Time.deltaTime * m_lifeAnimEndScoreSpeed;
                            }


                            // The score moves toward the target at rate 3 with a minimum step of
                            // 10, so small remainders still finish quickly.
                            m_endOfLevelScoreValueCur = g_Misc.InterpolPoints(m_endOfLevelScoreValueCur, m_endOfLevelScoreValueTgt, 3f, Time.deltaTime, 10f);
							m_endOfLevelScoreLabel.text = g_Misc.PointsToString((int) m_endOfLevelScoreValueCur) + "分";
                        }
                    }
                    break;

                    case ScoreState.ShowBonus:
                    {
                        // ShowBonus and ShowHearts wait 0.5 seconds after adding to the target,
                        // then hand back to CountScore.
                        if (m_scoreTimer > 0f)
                        {
                            m_scoreTimer -= dt;
                            if (m_scoreTimer < 0f)
                                EnterScoreState(ScoreState.CountScore);
                        }
                    }
                    break;
                    case ScoreState.ShowHearts:
                        {
                            if (m_scoreTimer > 0f)
                            {
                                m_scoreTimer -= dt;
                                if (m_scoreTimer < 0f)
                                    EnterScoreState(ScoreState.CountScore);

                            }
                        }
                        break;

                    case ScoreState.NewHighScore:
                    {
                        // After its 0.5 second wait, NewHighScore moves on to the high-score
                        // screen.
                        if (m_scoreTimer > 0f)
                        {
                            m_scoreTimer -= dt;
                            if (m_scoreTimer < 0f)
                            {
                                EnterInGameState(InGameState.EndOfLevelHighScore);
                            }
                        }
                    }
                    break;
                }
            }
            break;

            case InGameState.EndOfLevelHighScore:
            {
                // When the record delay ends, applause plays, the tab's background tween starts
                // and the block becomes visible. m_updateHighscoreTab asks the block below to
                // refresh the tab from the save.
                if (m_newHighscoreAnimTimer > 0f)
                {
                    m_newHighscoreAnimTimer -= dt;
                    if (m_newHighscoreAnimTimer < 0f)
                    {
                        SoundMan.Play(m_sound.m_applauses, transform.position);
                        m_updateHighscoreTab = true;
                        ((TweenAlpha)m_endOfLevelHighScoreTabBackground.GetComponent<TweenAlpha>()).enabled = true;
                        NGUITools.SetActive(m_endOfLevelHighScore, true);
                    }
                }

                // Share and invite requests made before connecting wait here until the account is
                // connected and no connection attempt is running. The share timer is served first,
                // and the invite timer counts only while the share timer is negative.
                if (g_SaveData.m_curPlayer.GetFacebook().IsConnected() && g_FacebookSync.IsConnectedToFacebook() && !g_FacebookSync.IsTryingToConnect())
                {
                    if (m_shareScoreOnConnect >= 0f)
                    {
                        m_shareScoreOnConnect -= Time.deltaTime;
                        if (m_shareScoreOnConnect < 0f)
                        {
                            ButtonHighScoreShare();
                        }
                    }
                    else
                    if (m_inviteFriendOnConnect >= 0f)
                    {
                        m_inviteFriendOnConnect -= Time.deltaTime;
                        if (m_inviteFriendOnConnect < 0f)
                        {
                            ButtonTabInviteFriends();
                        }
                    }
                }
				
                // The tab is refreshed from the level save once it holds a high score with a suit
                // other than 'N'. The flag is cleared only then, so the check repeats each frame
                // until the save is ready.
                if (m_updateHighscoreTab && (int) g_AllLevels.GetGameMode() == 0)
                {
                    LevelSaveData levelSave = g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex());
                    if (levelSave.GetHighScoreSuit() != 'N' && levelSave.GetHighScore() > 0)
                    {
                        m_endOfLevelHighScoreTabIcon.GetComponent<UITexture>().mainTexture =
                            m_suitIcons[g_Globals.GetSuitIndex(levelSave.GetHighScoreSuit())];
                        m_endOfLevelHighScoreTabScore.GetComponent<UILabel>().text = g_Misc.PointsToString(levelSave.GetHighScore()) + " \\p";

                        // Here recommendSuitInfo is checked for null before use. The line is shown
                        // under the same fewer-than-3-stars rule as on entry.
                        if (UIManagerMain.recommendSuitInfo != null &&
                            GridWorld.m_starsTakenCount < 3 && g_Globals.m_gadget != UIManagerMain.recommendSuitInfo.m_gadget)
                        {
                            m_recommendLabel.transform.parent.gameObject.SetActive(true);
                            m_recommendLabel.text = Localization.instance.Get("recommend") + "[a5e24d]" +
                                                        Localization.instance.Get(
                                                            g_Globals.suitsName[
                                                                UIManagerMain.m_SetRecommendData.suitIndex -
                                                                1]) + "[-]";
                        }
                        else
                        {
                            m_recommendLabel.transform.parent.gameObject.SetActive(false);
                        }

                        m_updateHighscoreTab = false;
                    }
                }
            }
            break;

            case InGameState.EndOfLevelRankings:
                {
                    if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
                    {
                        if (Input.GetKeyDown(KeyCode.Escape))
                        {
                            ButtonNext();
                            return;
                        }
                    }

                    // When the account connects after the rankings screen opened, the list is
                    // filled once and m_needConnectFBRankings is cleared.
                    if (g_SaveData.m_curPlayer.GetFacebook().IsConnected() && m_needConnectFBRankings && g_FacebookSync.IsConnectionReady())
                    {
                        m_needConnectFBRankings = false;
                        NGUITools.SetActive(m_endOfLevelConnectToFB, false);
                        NGUITools.SetActive(m_endOfLevelRankings, true);
                        NGUITools.SetActive(m_endOfLevelShareNewHighScore, false);
                        if ((int)g_AllLevels.GetGameMode() == 0)
                        {
                            int totalPages;
                            int currentPage;
                            FillFacebookPlayersList(g_AllLevels.GetSelLevelIndex(), m_endOfLevelRankingsGrid, m_endOfLevelRankingsPlayerPrefab, m_endOfLevelRankingsLastPrefab, out totalPages, out currentPage);
                        }
                    }
                }
                break;

            case InGameState.EndOfLevelBonus:
                {

                }
                break;

            default:
                {
                    // nothing, because this screen is for NULL, or other, that will be added later
                }
                break;
        }
    }

    private void LeaveScoreState(ScoreState newState)
    {
        // Only leaving CountScore does anything: it stops the count sound.
        switch (m_scoreState)
        {
            case ScoreState.ShowScore:
                break;
            case ScoreState.CountScore:
            {
                m_sound.m_sndScoreCount = false;
            }
            break;

            case ScoreState.ShowBonus:
            {
                // nothing
            }
            break;

            case ScoreState.NewHighScore:
            {
                // nothing
            }
            break;
        }
    }

    private void EnterScoreState(ScoreState newState)
    {
        // The leave step runs for the current score state before the new one is assigned.
        LeaveScoreState(m_scoreState);

        m_scoreState = newState;
        switch (m_scoreState)
        {
            case ScoreState.ShowScore:
                break;
            case ScoreState.CountScore:
            {
                m_sound.m_sndScoreCount = true;
            }
            break;

            case ScoreState.ShowBonus:
            {
                // The gems are added to the tally target, and m_addBonusToEndScore tells
                // CountScore to count the bonus counter down.
                m_scoreTimer            = 0.5f;
                m_sound.m_sndScoreCount = false;

                m_addBonusToEndScore    = true;
                NGUITools.SetActive(m_endOfLevelBonusCounter.gameObject, true);
                m_endOfLevelScoreValueTgt += GridWorld.m_gemsCounter;
            }
            break;

            case ScoreState.ShowHearts:
            {
                m_scoreTimer = 0.5f;

                // The heart timer starts at the life count and the index at the last lit heart.
                // The life bonus is added to the target.
                m_lifeAnimEndScoreTimer = m_world.m_lifeCur;
                m_currentHeartParticleIndex = m_world.m_lifeCur - 1; // counting down...
                m_addLifePointsToEndScore = true;

                NGUITools.SetActive(m_energyScore.gameObject, true);
                m_endOfLevelScoreValueTgt += m_bonusLifeTotalPoints;
            }
            break;

            case ScoreState.NewHighScore:
            {
                m_scoreTimer = 0.5f;
            }
            break;
        }
    }

    // button handling;

    private void ButtonSettings()
    {
        // Ignored on the end screens. Otherwise it pauses a running game with visible controls,
        // showing an interstitial first; from any other state it returns to Playing.
        if (m_state == InGameState.EndOfLevelCount ||
            m_state == InGameState.EndOfLevelHighScore ||
            m_state == InGameState.EndOfLevelRankings)
        {
            return;
        }

        if (m_state == InGameState.Playing && m_gameControlsVisible)
        {
            ExternalSDKTools.getInstance().showInterstitial();
            EnterInGameState(InGameState.Pause);
        }
        else
            EnterInGameState(InGameState.Playing);
    }

    private void ButtonCloseSettingsDialog()
    {
    }

    private void CheckboxToggleSoundFX(bool disabled)
    {
        // AudioListener.volume is global, so muting sound effects silences all audio output, music
        // included. The choice is saved.
        if (disabled)
            AudioListener.volume = 0f;
        else
            AudioListener.volume = 1f;
        g_SaveData.m_game.SetSoundMute(disabled);
    }

    private void CheckboxToggleMusic(bool disabled)
    {
        // Music muting sets the level and boss loop sources to volume 0 and saves the choice.
        if (disabled)
        {
            m_sound.m_srcSongLevelLoop.volume = 0f;
            m_sound.m_srcSongBossLoop.volume = 0f;
        }
        else
        {
            m_sound.m_srcSongLevelLoop.volume = 1f;
            m_sound.m_srcSongBossLoop.volume = 1f;
        }
        g_SaveData.m_game.SetMusicMute(disabled);
    }

    private void ButtonInGameLeftPressed()
    {
        // Each touch button sets or clears one input flag on the player, and only while a player
        // instance exists.
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchLeft = true;
        }
    }
    private void ButtonInGameLeftReleased()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchLeft = false;
        }
    }
    private void ButtonInGameRightPressed()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchRight = true;
        }
    }
    private void ButtonInGameRightReleased()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchRight = false;
        } 
    }
    private void ButtonInGameDownPressed()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchDig = true;
        }
    }
    private void ButtonInGameDownReleased()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchDig = false;
        }
    }
    private void ButtonInGameGadgetPressed()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchAction = true;
        }
    }
    private void ButtonInGameGadgetReleased()
    {
        if (m_world.m_playerInstance)
        {
            m_world.m_playerInstance.m_touchAction = false;
        }
    }

    private void ButtonInGameWatchVideo()
    {
        
    }

    public void ButtonInGameLevelSelect()
    {
        // Entering Null first runs LeaveInGameState for the current screen. From Pause this
        // restores a time scale of 1, which the overlay fade needs because it uses Time.deltaTime.
        EnterInGameState(InGameState.Null);

        // The main menu opens on the challenge map for challenge mode and on the state stored
        // before a bonus stage for bonus stages. Every other mode opens on the map.
        if (g_AllLevels.GetGameMode() == GameMode.Challenge)
        {
            UIManagerMain.m_startState = GameState.ChallengeMap;
        }
		else if (g_AllLevels.GetGameMode() == GameMode.BonusStage)
		{
			UIManagerMain.m_startState = UIManager.m_levelUpLastGameState;
		}
		else
        {
            UIManagerMain.m_startState = GameState.Map;
            
        }
        m_isLoading = true;
        m_loadMainMenuScene = true;

        // A failed level is recorded to analytics and to the external SDK, using "Level" or
        // "ChallengeLevel" plus world and level numbers.
        GameScreenLogic.Instance.ShowFirstPayPanel();
        Umeng.GA.FailLevel("Level"+g_AllWorlds.GetSelWorldNum()+"_"+g_AllWorlds.GetSelLevelNum());
        if ((int)g_AllLevels.GetGameMode() == 0)
        {
            ExternalSDKTools.getInstance().ZhiyishuRecord("level",
                                                          "Level" + g_AllWorlds.GetSelWorldNum() + "_" +
                                                          g_AllWorlds.GetSelLevelNum(), "2", 0, 0);
        }
        else if (g_AllLevels.GetGameMode() == GameMode.Challenge)
        {

            ExternalSDKTools.getInstance().ZhiyishuRecord("level",
                                                          "ChallengeLevel" + g_AllWorlds.GetSelWorldNum() + "_" +
                                                          g_AllWorlds.GetSelLevelNum(), "2", 0, 0);
        }
    }

    private void ButtonRecommendRestart()
    {
        // If the recommended suit is still locked, the main menu opens on the suit help screen
        // with recommendFromeFail set. Otherwise the suit becomes the current gadget, and the
        // level restarts unless no lives remain.
        if (g_SaveData.m_game.GetSuitState((int)UIManagerMain.recommendSuitInfo.m_gadget) == SuitState.Locked)
        {
            EnterInGameState(InGameState.Null);
            UIManagerMain.m_startState = GameState.HelpSuit;
            UIManagerMain.recommendFromeFail = true;
            m_isLoading = true;
            m_loadMainMenuScene = true;

            GameScreenLogic.Instance.ShowFirstPayPanel();
            Umeng.GA.FailLevel("Level" + g_AllWorlds.GetSelWorldNum() + "_" + g_AllWorlds.GetSelLevelNum());
            ExternalSDKTools.getInstance().ZhiyishuRecord(
                "level",
                "Level" + g_AllWorlds.GetSelWorldNum() + "_" + g_AllWorlds.GetSelLevelNum(),
                "2",
                0,
                0);
        }
        else
        {
            g_Globals.m_lastGadgetSelected = (int)UIManagerMain.recommendSuitInfo.m_gadget;
            g_Globals.m_gadget = UIManagerMain.recommendSuitInfo.m_gadget;
            if (g_SaveData.m_game.GetLives() < 1)
            {
                ButtonMapRefillLives();
            }
            else
            {
                EnterInGameState(InGameState.Null);

                GridWorld.ResetGameCounters();
                // The world scene index is 2 + world - 1, so world 1 loads scene 2 and world 3
                // loads scene 4.
                Application.LoadLevel(2 + g_AllWorlds.GetSelWorldNum() - 1); // Levels start at 2 in editor
            }
        }
    }

    public GameObject suiGiftPanel;
    private void CloseSuitGiftPanel()
    {
        suiGiftPanel.SetActive(false);
    }

    /// <summary>
    /// With no lives left the refill dialog opens. With a chosen suit (suitIndex not 0) of which
    /// none are left, outside an exclusive level, the suit gift panel opens instead. Otherwise the
    /// counters reset and the level scene reloads.
    /// </summary>
    private void ButtonRestart()
    {
        if (g_SaveData.m_game.GetLives() < 1)
        {
            ButtonMapRefillLives();
        } else if (UIStoreManager.instance.GetSuitCount((Gadget)SuitChoosePanel.suitIndex) <= 0
            && !g_AllLevels.GetSelLevel().IsExclusiveLevel() && SuitChoosePanel.suitIndex != 0)
        {
            suiGiftPanel.SetActive(true);
        }
        else
        {
            EnterInGameState(InGameState.Null);

            GridWorld.ResetGameCounters();
            if (g_AllLevels.GetGameMode() == GameMode.Challenge)
            {
                //挑战模式就两种情况： 两个世界
                if (ChallengeManager.challengeType == ChallengeType.Christmas)
                {
                    //圣诞节活动
                    Application.LoadLevel(8);
                }
                else
                {
                    // Challenge levels load scene 2 plus the challenge map index, except the
                    // Christmas challenge type, which loads scene 8.
                    Application.LoadLevel(2 + ScreenChallengeMap.mapIndex);

                }
            }
            else
            {
                Application.LoadLevel(2 + g_AllWorlds.GetSelWorldNum() - 1); // Levels start at 2 in editor
            }
        }
    }

    private void ButtonConfirm()
    {
    }

    private void ButtonCancel()
    {
    }

    private void ButtonForfeit()
    {
        // Endless mode returns to its own menu state; every other mode returns to the map.
        EnterInGameState(InGameState.Null);

        if (g_AllLevels.GetGameMode() == GameMode.Endless)
        {
            UIManagerMain.m_startState = GameState.EndlessMode;
        }
        else
        {
            UIManagerMain.m_startState = GameState.Map;
        }
        m_isLoading                 = true;
        m_loadMainMenuScene         = true;
    }

    private void ButtonContinue()
    {
        // A revive the player cannot afford opens token purchase instead, leaving the continue
        // screen open.
        if (!BuyResurrection())
        {
            ButtonMapPurchaseTokens();
            return;
        }
        	
        Resurrection();
    }

    public bool BuyResurrection()
    {
        // The price is the cost at the current index. Tokens are deducted only when they cover the
        // price, and an exact match succeeds.
        int price = PlayerDiamondManager.Instance.ResurrectionCost[GameResurrectionCost];
        if (g_SaveData.m_curPlayer.GetTokens() >= price)
        {
            g_SaveData.m_curPlayer.DecTokens(price);
            Umeng.GA.Buy("Resurrection",1,price);

            ExternalSDKTools.getInstance().ZhiyishuRecord("buy", "Resurrection", "0", 1, price);
            return true;
        }

        return false;
    }
	
	public void SetScreenContinueUI()
	{
		Transform panel2 = FindTransform("ScreenContinue", transform);
        Transform popbackTransform = FindTransform("PopupBackground", panel2);
        Transform recommendTransform = FindTransform("ButtonRecommend", panel2);
        // The popup background height is set to 1164, and the recommend and free resurrection
        // entries are hidden.
        popbackTransform.localScale = new Vector3(popbackTransform.localScale.x, 1164f, popbackTransform.localScale.z);
        recommendTransform.gameObject.SetActive(false);
		
        Transform FreeResurrection = FindTransform("FreeResurrection", panel2);

        FreeResurrection.gameObject.SetActive(false);
		
    }

    public void OpenVideoAds(string award)
    {
        Debug.Log("打开视频广告");
    }

    private void ButtonNext()
    {
        // On the high-score screen m_state is set to EndOfLevelRankings without entering it. The
        // checks below then take the final branch, so Next goes straight from the high-score
        // screen to the exit path. The leave step for Null then runs the rankings case, which
        // hides ScreenLevelCleared.
        if (m_state == InGameState.EndOfLevelHighScore)
        {
            m_state = InGameState.EndOfLevelRankings;
        }
        Debug.Log("m_state : " + m_state);

        if (m_state == InGameState.EndOfLevelCount)
        {
            EnterInGameState(InGameState.EndOfLevelHighScore);
        }        
         else if (m_state == InGameState.EndOfLevelHighScore)
        {
            Debug.LogError("2");
            EnterInGameState(InGameState.EndOfLevelRankings);
        }
        else
        {
			Debug.LogError("3");
            Debug.LogError("完成一个关卡 ： Level"+g_AllWorlds.GetSelWorldNum()+"_"+g_AllWorlds.GetSelLevelNum()+"星级_"+GridWorld.m_starsTakenCount+"_"+g_Globals.m_gadget);

            if ((int)g_AllLevels.GetGameMode() == 0)
            {
                ExternalSDKTools.getInstance().ZhiyishuRecord("level",
                                                              "Level" + g_AllWorlds.GetSelWorldNum() + "_" +
                                                              g_AllWorlds.GetSelLevelNum(), "0", GridWorld.m_starsTakenCount,
                                                              0);
            }
            else if (g_AllLevels.GetGameMode() == GameMode.Challenge)
            {
                ExternalSDKTools.getInstance().ZhiyishuRecord("level",
                                                              "ChallengeLevel" + g_AllWorlds.GetSelWorldNum() + "_" +
                                                              g_AllWorlds.GetSelLevelNum(), "0", GridWorld.m_starsTakenCount,
                                                              0);
            }
            // Completion is recorded with the star count before the scene choice. Entering Null
            // runs the leave step for the current screen.
            EnterInGameState(InGameState.Null);

            switch (g_AllLevels.GetGameMode())
            {
                case GameMode.Story:
                    {
                        // Level index 0 opens the star tutorial, and index 4 the special-star
                        // tutorial. Index 1 opens the sticker tutorial only when the sticker was
                        // collected.
                        if (g_AllLevels.GetSelLevelIndex() == 0)
                        {
                            UIManagerTutorials.m_startState = TutorialState.Star;
                            m_isLoading = true;
                            m_loadTutorialsScene = true;
                        }
                        else
                        if (g_AllLevels.GetSelLevelIndex() == 1 && GridWorld.m_isStampCollectedInGame)
                        {
                            UIManagerTutorials.m_startState     = TutorialState.Sticker;
                            m_isLoading                         = true;
                            m_loadTutorialsScene                = true;
                        }
                        else
                        if (g_AllLevels.GetSelLevelIndex() == 4)
                        {
                            UIManagerTutorials.m_startState     = TutorialState.SpecialStar;
                            m_isLoading                         = true;
                            m_loadTutorialsScene                = true;
                        }
                        else
                        if ((g_AllLevels.GetSelLevelIndex()+1) / g_AllWorlds.GetSelWorldNum() == 8)
                        {
                            m_isLoading                         = true;
                            m_loadCutscene                      = true;
                        }
                        else
                        {
                            UIManagerMain.m_startState          = GameState.Map;
                            m_isLoading                         = true;
                            m_loadMainMenuScene                 = true;
                        }
                    }
                    break;

                case GameMode.Challenge:
                    {
                        UIManagerMain.m_startState              = GameState.ChallengeMap;
                        m_isLoading                             = true;
                        m_loadMainMenuScene                     = true;
                    }
                    break;

                case GameMode.Endless:
                    {
                        UIManagerMain.m_startState              = GameState.EndlessMode;
                        m_isLoading                             = true;
                        m_loadMainMenuScene                     = true;
                    }
                    break;

                case GameMode.BonusStage:
                    {
                        // The stored return state is used once and then reset to Null.
                        UIManagerMain.m_startState              = UIManager.m_levelUpLastGameState;
                        UIManager.m_levelUpLastGameState        = GameState.Null;
                        m_isLoading                             = true;
                        m_loadMainMenuScene                     = true;
                    }
                    break;

                default:
                    {
                        // nothing, this should never happen, but just in case ...
                    }
                    break;
            }
        }
    }

    private void ButtonHighScoreShare()
    {
        // Sharing applies only to mode value 0. The text joins three localized parts, filled with
        // the level number and the saved high score.
        if ((int) g_AllLevels.GetGameMode() == 0)
        {
            string shareText = Localization.Localize("ShareScoreDialog_Name") + " " +
                               string.Format(Localization.Localize("ShareScoreDialog_Caption"), g_AllLevels.GetSelLevelIndex() + 1) +
                               " " +
                               string.Format(Localization.Localize("ShareScoreDialog_Desc"), g_Misc.PointsToString(g_SaveData.m_curPlayer.GetLevel(g_AllLevels.GetSelLevelIndex()).GetHighScore()));
            
            ShareManager.OpenShareWithImage(shareText);
        }
    }
	
	private void ButtonTabInviteFriends()
	{
		// Without a connection, the invite is queued with a 0.5 second delay and a connection is
		// started. UpdateInGameState then calls this method again once connected.
		if (!g_SaveData.m_curPlayer.GetFacebook().IsConnected() || !g_FacebookSync.IsConnectedToFacebook())
		{
			m_inviteFriendOnConnect = 0.5f;
			ButtonFBConnect();
		}
		else
		{
			g_FacebookSync.InviteFriend(Localization.Localize("InviteFriendsDialog_Title"), Localization.Localize("InviteFriendsDialog_Message"));
		}
	}

	private void ButtonFBConnect()
	{
        // Connectivity is tested first. An error dialog appears instead of a connection attempt
        // when the test fails.
        if (!SyncGame.TestConnectivity("http://m.facebook.com/login.php"))
        {
            ShowDialogError(Localization.Localize("Error_Connection_Title"), Localization.Localize("Error_Connection_Text"));
        }
        else
        {
            g_FacebookSync.ConnectToFB();
        }
	}

    private void ButtonPauseEndlessResume()
    {
        EnterInGameState(InGameState.Playing);
    }

    private void ButtonPauseEndlessEnd()
    {
        // Ends an endless run from the pause screen straight into the tally. Leaving Pause
        // restores the time scale.
        EnterInGameState(InGameState.EndOfLevelCount);
    }

    private void ButtonContinueEndlessContinue()
    {
        // nothing
    }

    private void ButtonContinueEndlessEnd()
    {
        // nothing
    }

    public void Resurrection()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so the first revive in a world stores 1.
        int lastValue = PlayerPrefs.GetInt("LevelResurrectionCount_" + g_AllWorlds.GetSelWorldNum());
        PlayerPrefs.SetInt("LevelResurrectionCount_" + g_AllWorlds.GetSelWorldNum(), lastValue + 1);
        Debug.Log("设置第" + g_AllWorlds.GetSelWorldNum() + "世界的复活次数 " + PlayerPrefs.GetInt("LevelResurrectionCount_" + g_AllWorlds.GetSelWorldNum()) + "次");
        // The revive adds a life and clears the game-over flag before the player respawns at the
        // last stored position.
        m_world.m_lifeCur++;
				          
        m_world.m_gameOver = false;
        m_world.SpawnPlayer(m_world.m_lastPlayerPos, true);

        // The cost index rises after each revive until the last entry. With three costs it goes 0,
        // 1, 2 and then stays at 2.
        if (GameResurrectionCost < PlayerDiamondManager.Instance.ResurrectionCost.Count - 1)
        {
            GameResurrectionCost++;
        }
        
        // Returning to Playing runs the Continue leave step, which hides the continue screen.
        EnterInGameState(InGameState.Playing);
    }
}
