/*
	UIManagerHUD

	This script is a child of UIManager used only in the world scene.

	It has all references to UI game objects in the scene, provides functions
	to change visibility of the objects, and to change the values on the UI
	labels depending on current state of the game.
*/
using UnityEngine;
using System;


public class UIManagerHUD : UIManager
{
	//=========================================================================
	//	Variables
	//=========================================================================

	// ----------- Public Vars ----------- //

	// In Game HUD
	public UILabel				m_scoreLabel;
	[HideInInspector]
	public float				m_scoreValue;

	public UILabel				m_gemsLabel;
	[HideInInspector]
	public float				m_gemsValue;

	public UILabel				m_keysLabel;
	[HideInInspector]
	public float				m_keysValue;

	public UILabel				m_inGameTitle;

	// - Hearts UI Game Objects
	public UICheckbox[]			m_hearts;
	public Transform[]			m_lifePoints;
	[HideInInspector]
	public int					m_bonusLifeTotalPoints;
	[HideInInspector]
	public int					m_currentHeartParticleIndex;

	// Keys
	public UISprite[]			m_keys;

	// Dive
	public GameObject			m_diveTimer;
	public UILabel				m_diveSeconds;
	public UISprite				m_diveAmount;

	// Speed
	public GameObject			m_specialTimer;
	public UILabel				m_specialSeconds;
	public UISprite				m_specialAmount;

	// Combo
	public UILabel				m_comboLabel;
	public Transform			m_comboTransform;
	public UIPanel				m_comboPanel;

	// Score
	public GameObject			m_panelScore;

	// Panel End Of Level
	public UILabel				m_endOfLevelWorldName;
	public UILabel				m_endOfLevelLevelNum;
	public UILabel				m_endOfLevelScoreLabel;
	public GameObject			m_endOfLevelShareNewHighScore;
	public GameObject			m_endOfLevelNewHighScoreLabel;
	public GameObject			m_endOfLevelConnectToFB;
	public UILabel				m_endOfLevelLifeBonusLabel;
	public EnergyScore			m_energyScore;
	public UILabel				m_endOfLevelBonusCounter;
	public UILabel				m_endOfLevelBonusLabel;

	// Super Tutorial
	public Transform			m_superTutorialDevice;
	public UILabel				m_superTutorialLabelTop;
	public UILabel				m_superTutorialLabelBottom;
	public UILabel				m_superTutorialLabelRelease;

	// Game Controls
	private float				m_buttonLeftAlpha = 1;
	private float				m_buttonRightAlpha = 1;
	private float				m_buttonDigAlpha = 1;
	private float				m_buttonActionAlpha = 1;
	[HideInInspector]
	public float				m_buttonsAlphaDelay = 4f;
	public AnimationCurve		m_curve = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 1.0f );	// used to change buttons alpha while not pressing
	public float				m_buttonsMinAlpha = 0.5f;
	public int					m_levelMinAlphaStart = 5;

	public GameObject			m_buttonLeft;
	public GameObject			m_buttonLeftCollider;
	public GameObject			m_buttonRight;
	public GameObject			m_buttonRightCollider;
	public GameObject			m_buttonDig;
	public GameObject			m_buttonDigCollider;
	public GameObject			m_buttonAction;
	public GameObject			m_buttonActionCollider;

	// Loading Overlay
	public GameObject			m_loadingOverlay;

	// Controls
	[HideInInspector]
	public bool					m_isLoading;
	[HideInInspector]
	public bool					m_loadMainMenuScene;
	[HideInInspector]
	public bool					m_loadTutorialsScene;
	[HideInInspector]
	public bool					m_loadCutscene;
	[HideInInspector]
	public float				m_scoreScaleUpTimer;
	[HideInInspector]
	public float				m_gemsScaleUpTimer;
	[HideInInspector]
	public float				m_keysScaleUpTimer;
	[HideInInspector]
	public float				m_inGameTitleFadeOutTimer = -1;
	[HideInInspector]
	public bool					m_newHighscore;
	[HideInInspector]
	public float				m_lifeAnimEndScoreTimer = -1;
	[HideInInspector]
	public float				m_lifeAnimEndScoreSpeed = 2;
	[HideInInspector]
	public float				m_blinkLifePointTimer = -1;
	[HideInInspector]
	public int					m_endOfLevelScoreValueTgt = -1;
	[HideInInspector]
	public Vector3				m_endOfLevelScoreLabelScale;
	[HideInInspector]
	public float				m_endOfLevelScoreValueCur;
	[HideInInspector]
	public int					m_endOfLevelBonusValueTgt;
	[HideInInspector]
	public float				m_endOfLevelBonusValueCur = -1;
	[HideInInspector]
	public bool					m_updateHighscoreTab;
	[HideInInspector]
	public bool					m_startLevel;
	[HideInInspector]
	public float				m_newHighscoreAnimTimer = -1;
	[HideInInspector]
	public ShowTutorial			m_showTutorial;
	[HideInInspector]
	public bool					m_gameControlsVisible;
	[HideInInspector]
	public static float			m_hideTutorialTimer = -1;
	[HideInInspector]
	public static bool			m_newTutorialShow = false;
	public static bool			isNewTutorialShowing = false;
	[HideInInspector]
	public ScoreState			m_scoreState;
	[HideInInspector]
	public float				m_scoreTimer = -1;

	// ------ Private/Hidden Vars ------ //
	private bool				m_inGameTitleVis;
	//-------------------------------------------------------------------------
	
	
	// ========================================================================
	// Functions
	// ========================================================================

	// ------------------------------------------------------------------------
	//	Start 
	// ------------------------------------------------------------------------
	public override void Start()
	{
		// Init base UIManager class
		base.Start();

		// Global Syncing Enabled
		SyncGame.g_syncEnabled = false;
		
		// Load all level data
		g_AllLevels.LoadLevels(false);

		// Clear Game UI Stats
		m_scoreValue = 0f;
		m_gemsValue = 0f;
		m_keysValue = 0f;
		// The static world counters are reset together with the HUD values so a new level starts
		// from zero.
		GridWorld.m_pointsCounter = 0;
		GridWorld.m_gemsCounter = 0;

		// Set Tutorial Enabled if first World #1 level entered
		m_needConnectFBRankings = !g_SaveData.m_curPlayer.GetFacebook().IsConnected( );
		// Game modes other than Story and Challenge always keep None, so no tutorial shows in
		// them.
		m_showTutorial = ShowTutorial.None;
		if( g_AllLevels.GetGameMode() == GameMode.Story ||
			g_AllLevels.GetGameMode() == GameMode.Challenge )
		{
			// The super tutorial wins over the basic ones. It is only chosen when the gadget is
			// not Wings, its suit is Super, and that Super suit has no played levels and no
			// challenge uses yet.
			if( g_Globals.m_gadget != Gadget.Wings &&
				g_SaveData.m_curPlayer.GetSuitType( g_Globals.m_gadgetChar[(int)g_Globals.m_gadget] ) == SuitType.Super &&
				g_SaveData.m_curPlayer.GetSuitPlayedLevelsCount( g_Globals.m_gadgetChar[(int)g_Globals.m_gadget], SuitType.Super ) == 0 && ChallengeManager._instance.GetChallengeSuitUsedCount(g_Globals.m_gadget+"Super") == 0 )
			{
				m_showTutorial = ShowTutorial.Super;
			}
			else if( g_AllLevels.GetSelLevelIndex() <= 1 )		// level 1 or 2
			{
				// Index 0 gets the basic buttons tutorial and index 1 gets the action button
				// tutorial.
				m_showTutorial = g_AllLevels.GetSelLevelIndex() == 0 ? ShowTutorial.BasicButtons : ShowTutorial.Action;
			}
		}

		// Set Min Alpha value for buttons Start
		if( g_AllLevels.GetGameMode() == GameMode.Story && g_AllLevels.GetSelLevelIndex() < m_levelMinAlphaStart )
		{
			// A floor of 1 means the buttons never fade in main game levels whose index is below
			// m_levelMinAlphaStart (5 by default).
			m_buttonsMinAlpha = 1.0f;
		}

		m_gameControlsVisible = false;

		m_startLevel = true;
		m_scoreState = ScoreState.Null;
		// The loading overlay is switched on at level start, with the game controls marked hidden
		// just above.
		m_loadingOverlay.SetActive( true );

		//we should not increment attempts when playing bonus levels
		if ( Application.loadedLevelName != "World_Bonus" )
		{
			// New Level Play Begins (update Total Lives usage)
			g_SaveData.m_game.UseLife();
		}

		// Update Level Data
		g_SaveData.m_curPlayer.IncTotalPlaysCount();
		// The last played index is stored at level start, before the level has any outcome.
		g_SaveData.m_curPlayer.SetLastPlayedLevelIndex( g_AllLevels.GetSelLevelIndex() );

		// Restore Hearts
		m_world.m_lifeCur = g_Globals.InitialHearts( );

		// Set hearth meter bounds
		Transform heartMeter = FindTransform( "CircleSmall_dock", FindTransform( "InGameHUD", transform ) );
		// The meter width grows by 91 for each heart beyond the first, starting from 104. For
		// example, 3 initial hearts give 104 + 2 * 91 = 286.
		float heartMeterXScale = 104f+(g_Globals.InitialHearts()*91f-91f);
		heartMeter.localScale = new Vector3( heartMeterXScale, heartMeter.localScale.y, heartMeter.localScale.z );

		// Set Hearts UI Visibility for Initial Hearts Number
		for( int i=0; i < m_lifePoints.Length; ++i )
		{
			// Only the first InitialHearts life points are shown; any extra entries stay inactive.
			NGUITools.SetActive( m_lifePoints[i].gameObject, i < g_Globals.InitialHearts() );
		}

		// Get heart energy left for animation
		m_energyScore.Ajust( g_Globals.InitialHearts() );

		// Start Cutscene should be played This level
		if( g_AllLevels.GetGameMode() == GameMode.Story &&
			(g_AllLevels.GetSelLevelIndex() + 1) / g_AllWorlds.GetSelWorldNum() == 8 )
		{
			// The skip button is enabled only when star 2 is both earned and the special star for
			// this level.
			LevelSaveData levelSaveData = g_SaveData.m_curPlayer.GetLevel( g_AllLevels.GetSelLevelIndex() );

			// Enable SKIP Button if the special star of this level is already earned
			UIManagerCutscene.m_enableSkipButton =
				levelSaveData.HasStar( 2 ) &&
				levelSaveData.IsSpecialStar( g_AllLevels.GetSelLevelIndex(), 2 );
		}
	}	// END void Start()


	// ------------------------------------------------------------------------
	//	LateUpdate
	// ------------------------------------------------------------------------
	public override void LateUpdate()
	{
		base.LateUpdate();

		// A negative timer means no fade is pending. The title hides on the frame the countdown
		// crosses below zero.
		if( m_inGameTitleFadeOutTimer >= 0f )
		{
			m_inGameTitleFadeOutTimer -= Time.deltaTime;
			if( m_inGameTitleFadeOutTimer < 0f )
			{
				// Turn off InGameTitle
				SetVisibleTitle( false );
			}
		}
	}	// END void LateUpdate()
	

	// ------------------------------------------------------------------------
	// UpdateButtonsAlpha
	// ------------------------------------------------------------------------
	public void UpdateButtonsAlpha( float deltaTime )
	{
		
		// Each button's alpha drops by the elapsed time on every call and is never clamped here.
		// It can go below zero, so the floor applied further down is what keeps it visible.
		m_buttonLeftAlpha -= deltaTime;
		m_buttonRightAlpha -= deltaTime;
		m_buttonDigAlpha -= deltaTime;
		m_buttonActionAlpha -= deltaTime;

		// Holding a button resets only that button to full alpha, so each button fades on its own.
		// With the default floor of 0.5, an idle button reaches the floor after 0.5 seconds of
		// accumulated deltaTime.
		if(m_world.m_playerInstance && m_world.m_playerInstance.m_currLeft) m_buttonLeftAlpha = 1.0f;
		if(m_world.m_playerInstance && m_world.m_playerInstance.m_currRight) m_buttonRightAlpha = 1.0f;
		if(m_world.m_playerInstance && m_world.m_playerInstance.m_currDig) m_buttonDigAlpha = 1.0f;
		if(m_world.m_playerInstance && m_world.m_playerInstance.m_currAction) m_buttonActionAlpha = 1.0f;

		// Passing true includes inactive children, so parts that are currently hidden also get the
		// faded alpha when they reappear.
		AnimatedAlpha[] buttonLeft = m_buttonLeft.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonLeft )
		{
			// Mathf.Max keeps the shown alpha at or above m_buttonsMinAlpha even though the stored
			// value keeps falling.
			alphaControl.alpha = Mathf.Max( m_buttonLeftAlpha, m_buttonsMinAlpha );
		}

		AnimatedAlpha[] buttonRight = m_buttonRight.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonRight )
		{
			alphaControl.alpha = Mathf.Max( m_buttonRightAlpha, m_buttonsMinAlpha );
		}

		AnimatedAlpha[] buttonDig = m_buttonDig.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonDig )
		{
			alphaControl.alpha = Mathf.Max( m_buttonDigAlpha, m_buttonsMinAlpha );
		}

		AnimatedAlpha[] buttonAction = m_buttonAction.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonAction )
		{
			alphaControl.alpha = Mathf.Max( m_buttonActionAlpha, m_buttonsMinAlpha );
		}

	}	// END void UpdateButtonsAlpha( float deltaTime )


	// ------------------------------------------------------------------------
	// SetButtonsAlpha
	// ------------------------------------------------------------------------
	public void SetButtonsAlpha( float newAlpha )
	{
		// No minimum is applied here, so a value below m_buttonsMinAlpha shows until the next
		// UpdateButtonsAlpha call lifts it to the floor.
		m_buttonLeftAlpha = newAlpha;
		m_buttonRightAlpha = newAlpha;
		m_buttonDigAlpha = newAlpha;
		m_buttonActionAlpha = newAlpha;

		AnimatedAlpha[] buttonLeft = m_buttonLeft.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonLeft )
		{
			alphaControl.alpha = newAlpha;
		}
		
		AnimatedAlpha[] buttonRight = m_buttonRight.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonRight )
		{
			alphaControl.alpha = newAlpha;
		}
		
		AnimatedAlpha[] buttonDig = m_buttonDig.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonDig )
		{
			alphaControl.alpha = newAlpha;
		}
		
		AnimatedAlpha[] buttonAction = m_buttonAction.GetComponentsInChildren<AnimatedAlpha>(true);
		foreach( AnimatedAlpha alphaControl in buttonAction )
		{
			alphaControl.alpha = newAlpha;
		}

	}	// END void SetButtonsAlpha( float newAlpha )


	// -------------------------------------------------------------
	// Change Super Tutorial Labels First Run
	// -------------------------------------------------------------
	public void ChangeSuperTutorial()
	{
		// hide device & text
		NGUITools.SetActive( m_superTutorialDevice.gameObject, false );
		NGUITools.SetActive( m_superTutorialLabelTop.gameObject, false );
		NGUITools.SetActive( m_superTutorialLabelBottom.gameObject, false );

		// enable release button text
		NGUITools.SetActive( m_superTutorialLabelRelease.gameObject, true );
	}	// END void ChangeSuperTutorial()


	// -------------------------------------------------------------
	// Hide Tutorial
	// -------------------------------------------------------------
	public void HideTutorial()
	{
		// No Tutorial on Level Bonus (8th Levels)
		if( g_AllLevels.GetGameMode() != GameMode.BonusStage &&
			m_hideTutorialTimer < 0.0f &&
			m_showTutorial != ShowTutorial.None )
		{
			// The timer is only armed while it is negative, so repeated calls keep the first
			// countdown. It is static, so its state carries across scene loads. The basic buttons
			// tutorial lingers 1.5 seconds and the others 0.5 seconds.
			m_hideTutorialTimer = m_showTutorial == ShowTutorial.BasicButtons ? 1.5f : 0.5f;
		}
	}	// END void HideTutorial()


	// -------------------------------------------------------------
	//	SetVisibleTitle
	// -------------------------------------------------------------
	public override void SetVisibleTitle( bool vis )
	{
		// Returning early on an unchanged state keeps a repeated show from restarting the 2 second
		// fade.
		if( m_inGameTitleVis == vis )
			return;

		m_inGameTitleVis = vis;
		if( vis )
			{
			// Start Fade
			m_inGameTitleFadeOutTimer = 2f;
			}
		else
			{
			// Clear Title String
			m_inGameTitle.text = string.Empty;
			}

		SetVisibility( "InGameTitle", vis );
	}	// END void SetVisibleTitle( bool vis )

}	// END public class UIManagerHUD : UIManager
