/*
 * Drives the endless-mode HUD and the screens around it as a small state machine. Unity's Update
 * calls UpdateInGameState every frame, and all screen changes go through EnterInGameState.
 * EnterInGameState first runs LeaveInGameState for the old state, so each screen hides its own
 * widgets before the next one shows. At the end of a run, a nested ScoreState machine counts up
 * the distance, then moves points, gems and hearts into an XP total. A scene change is never
 * loaded at once: buttons set a load flag and m_isLoading, and Update loads the scene only after
 * the loading overlay has faded in fully.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The labels, life icons, timers and loading flags used here without a declaration come from
/// UIManagerHUD. This class adds the distance counter, the end-of-run counters, the ranking tab and
/// the continue cost.
/// </summary>
public class UIManagerEndless : UIManagerHUD
{
	/// <summary>
	/// Current screen state. It stays Null until Start enters Playing, and it goes back to Null
	/// whenever a scene load or restart begins, so the old screen is torn down first.
	/// </summary>
	InGameState m_state = InGameState.Null;
	/// <summary>
	/// Holds the state that was active before the latest transition.
	/// </summary>
	InGameState m_prevState = InGameState.Null;

	public UILabel m_distanceLabel;

	/// <summary>
	/// Distance as shown on screen, eased toward GridWorld.m_distanceCounter each frame. It is
	/// compared as an int so that an increase can be spotted.
	/// </summary>
	private float m_distanceValue;

	//-------------------------------------------------------------------------
	public UILabel m_endOfLevelPointsCounter;
	/// <summary>
	/// Starts at the run's points and drains toward m_endOfLevelPointsValueTgt (0) while the XP
	/// counter fills.
	/// </summary>
	private float m_endOfLevelPointsValueCur;
	/// <summary>
	/// The float Cur value animates, and this int is the value it settles on.
	/// </summary>
	private int m_endOfLevelPointsValueTgt;

	public UILabel m_endOfLevelXPCounter;
	/// <summary>
	/// Displayed XP. During the final ShowXP step it counts back down to 0 after the XP has been
	/// handed out.
	/// </summary>
	private float m_endOfLevelXPValueCur;
	/// <summary>
	/// Sum of the contributions added so far by EnterScoreState, such as points, then gems, then
	/// the life bonus.
	/// </summary>
	private int m_endOfLevelXPValueTgt;

	/// <summary>
	/// The four flags below say which contribution CountXP is absorbing. Each is set by its
	/// EnterScoreState case and cleared once the XP count reaches its target, and that moment
	/// decides the next step.
	/// </summary>
	private bool m_addPointsToEndXP = false;
	private bool m_addBonusToEndXP = false;
	private bool m_addLifePointsToEndXP = false;
	private bool m_addXP = false;

	public Transform m_endOfLevelRankingGrid;
	public Transform m_endOfLevelRankingTabSelf;
	public Transform m_endOfLevelRankingTabFriend;
	public Transform m_endOfLevelRankingLines;
	
	public Transform m_endOfLevelButtonNext; 

	
	/// <summary>
	/// Endless record read at Start, before this run. SetEndlessRecord runs at the end of the run,
	/// but new-high-score checks and the ranking tab still compare against this stored copy.
	/// </summary>
	private int m_lastRecord = 0;
	/// <summary>
	/// Tab made for the current player by FillRecordList. It stays null if the player was not in
	/// the ranking list, so the new-record text update checks it first.
	/// </summary>
	private EndlessTab m_myselfRankingTab = null;

	/// <summary>
	/// Seconds left for which the distance label is held at its enlarged scale. A negative value
	/// means no pop is active.
	/// </summary>
	private float m_distanceScaleUpTimer = -1.0f;
	
	//----------------------------------------
	public int GameResurrectionCost = 0;
	//-------------------------------------------------------------------------
	public UIManagerEndless()
	{
	}
	/// <summary>
	/// The record must be read before EnterInGameState(Playing); the end-of-run states later rely
	/// on it as the value from before this run.
	/// </summary>
	public override void Start()
	{
		base.Start();
		m_lastRecord = g_SaveData.m_curPlayer.GetEndlessRecord();
		// m_state is still Null here, so LeaveInGameState finds no case to run and only the
		// Playing setup takes effect.
		EnterInGameState( InGameState.Playing );
	}
	//-------------------------------------------------------------------------
	private Dictionary<string,string> GetFlurryLevelInfo()
	{
		Dictionary<string,string> flurryEventParams = new Dictionary<string,string>();
		
		return flurryEventParams;
	}
	
	//-------------------------------------------------------------------------
	void OnApplicationFocus( bool pauseStatus )
	{
		// Fires when the app loses focus during play, so that the game is frozen behind the pause
		// screen.
		if (!pauseStatus && m_state == InGameState.Playing) {
			EnterInGameState(InGameState.Pause);
		}
	}
	
	void OnDestroy()
	{
	}

	//-------------------------------------------------------------------------
	private void GameOver()
	{
		// A lost run moves to the continue screen, which offers a paid resurrection, instead of
		// going straight to the results.
		EnterInGameState( InGameState.Continue );
	}
	
	private void EndOfLevel()
	{
		// Starts the result count-up sequence that UpdateInGameState drives through ScoreState.
		EnterInGameState( InGameState.EndOfLevelCount );
	}

	//-------------------------------------------------------------------------
	void Update()
	{
		// State logic runs first, so a state change made this frame already affects the alpha and
		// loading checks below.
		UpdateInGameState( Time.deltaTime );
		
		// The on-screen buttons stay fully opaque until this delay runs out. After that,
		// UpdateButtonsAlpha gets a step 2.5 times the frame time.
		m_buttonsAlphaDelay -= Time.deltaTime;
		if ( m_buttonsAlphaDelay <= 0.0f )
		{
			UpdateButtonsAlpha( Time.deltaTime * 2.5f );
		}
		
		// While the player is dead, alpha is held at 1 and the delay is reset to 2 s every frame,
		// so fading only starts 2 s after the player is alive again.
		if ( m_world.m_playerInstance && m_world.m_playerInstance.m_isDead )
		{
			SetButtonsAlpha( 1.0f );
			m_buttonsAlphaDelay = 2.0f;
			
			// Starts the blink only once per death. The icon at index m_lifeCur is blinked: with 2
			// lives left, icons 0 and 1 stay lit and icon 2, the one just lost, blinks for 1 s.
			// The Playing update then switches it off.
			if ( m_blinkLifePointTimer < 0.0f )
			{
				m_blinkLifePointTimer = 1.0f;
				Transform on = m_lifePoints[ m_world.m_lifeCur ].FindChild( "On" );
				TweenAlpha tween = on.GetComponent<TweenAlpha>();
				tween.enabled = true;
				tween.Reset();
				tween.Play( true );
			}
		}
		
		// Only Playing and Pause pass true to the save data's life regeneration. The continue and
		// end-of-run screens pass false.
		bool pauseGameLife = ( m_state == InGameState.Pause || m_state == InGameState.Playing );
		g_SaveData.m_game.UpdateLifeRegen( pauseGameLife );
		
		// The overlay's collider is enabled while loading, so touches during the fade don't reach
		// the screen underneath.
		if ( m_isLoading )
		{
			Collider col = m_loadingOverlay.GetComponentInChildren<Collider>() as Collider;
			col.enabled = true;
			UIPanel panel = m_loadingOverlay.GetComponentInChildren<UIPanel>() as UIPanel;
			if ( panel.alpha < 1.0f )
			{
				// Fades in at 2 alpha per second, about half a second. It uses Time.deltaTime,
				// which stays 0 while Time.timeScale is 0, so loads are requested only after
				// leaving Pause.
				panel.alpha += Time.deltaTime * 2.0f;
				if ( panel.alpha >= 1.0f )
				{
					panel.alpha = 1.0f;
					
					//----------------------------
					if ( m_loadMainMenuScene )
					{
						// Each flag is cleared before the load, so the load is requested only once
						// even if Update runs again before the scene changes.
						m_loadMainMenuScene = false;
						Application.LoadLevel( 1 );
					}
					else if ( m_loadTutorialsScene )
					{
						m_loadTutorialsScene = false;
						Application.LoadLevel( 10 );
					}
					else if ( m_loadCutscene )
					{
						m_loadCutscene = false;
						
						// Picks a cutscene scene from the selected world, starting at index 12.
						// For example, world 3 gives 12 + 3 - 1 = 14. If the build has no scene at
						// that index, it falls back to index 1.
						int levelToLoad = 12 + g_AllWorlds.GetSelWorldNum() - 1;
						if ( levelToLoad < Application.levelCount )
						{
							Application.LoadLevel( levelToLoad );
						}
						else
						{
							Application.LoadLevel( 1 );
						}
					}
				}
			}
		}
		else
		{
			// When not loading, the overlay stops catching input and fades out at the same rate,
			// clamped at 0.
			Collider col = m_loadingOverlay.GetComponentInChildren<Collider>() as Collider;
			col.enabled = false;
			
			UIPanel panel = m_loadingOverlay.GetComponentInChildren<UIPanel>() as UIPanel;
			if ( panel.alpha > 0.0f )
			{
				panel.alpha -= Time.deltaTime * 2.0f;
				if ( panel.alpha < 0.0f )
				{
					panel.alpha = 0.0f;
				}
			}
		}
	}


	//-------------------------------------------------------------------------
	
	public void HideInGameHUD()
	{
		SetVisibility("InGameButtons, InGameHUD, InGameHUD_Stars" , false);
	}
	
	public void ShowInGameHUD()
	{
		SetVisibility("InGameButtons, InGameHUD, InGameHUD_Stars" , true );
		SetButtonsAlpha(1.0f);
		// Showing the HUD restarts the 2 s full-opacity period before the buttons fade again.
		m_buttonsAlphaDelay = 2.0f;
	}

	//-------------------------------------------------------------------------
	private void FillRecordList()
	{
		// Removes the tabs left from an earlier fill before new ones are added.
		foreach( Transform child in m_endOfLevelRankingGrid )
		{
			Destroy( child.gameObject );
		}
		
		int index = 0;
		List<PlayerSaveData> ps = new List<PlayerSaveData>();
		
		//"my record" tab is always added, only (show my name|show friends records) according to status of connection
		bool isConnected = g_SaveData.m_curPlayer.GetFacebook().IsConnected();
		
		// When connected, the list holds every saved player who is connected and has a record
		// above 0. If the current player has no record yet, they are not listed and no tab is
		// made. When not connected, only the current player is listed, with no name data passed to
		// the tab.
		if ( isConnected )
		{
			foreach( PlayerSaveData player in g_SaveData.m_allPlayers )
			{
				if ( player.GetEndlessRecord() <= 0 )
					continue;
				if ( !player.GetFacebook().IsConnected() )
					continue;
				ps.Add( player );
			}
		}
		else
		{
			ps.Add( g_SaveData.m_curPlayer );
		}
		
		// Sorts from highest to lowest record: the delegate returns -1 when p1 is higher. For
		// example, records 300, 900 and 500 become 900, 500, 300.
		if ( ps.Count > 1 )
		{
			ps.Sort( delegate( PlayerSaveData p1, PlayerSaveData p2 )
			{
				if ( p1.GetEndlessRecord() > p2.GetEndlessRecord() )
				{
					return -1;
				}
				else if ( p1.GetEndlessRecord() < p2.GetEndlessRecord() )
				{
					return +1;
				}
				return 0;
			} );
		}
	
		// Counts the players ahead of the current one. With the order 900, 500, 300 and the
		// current player at 500, index is 1 and the tab shows rank "2".
		foreach( PlayerSaveData player in ps )
		{
			if ( player.GetPlayerKey() == g_SaveData.m_curPlayer.GetPlayerKey() )
			{
				Transform child = NGUITools.AddChild( m_endOfLevelRankingGrid.gameObject, m_endOfLevelRankingTabSelf.gameObject ).transform;
				child.localScale = m_endOfLevelRankingTabSelf.localScale;
				
				EndlessTab tab = child.GetComponent<EndlessTab>() as EndlessTab;
				m_myselfRankingTab = tab;
				// Only the current player's tab is built. Its distance is m_lastRecord, the record
				// from before this run. FillRecordList runs before SetEndlessRecord in
				// EndOfLevelCount, so the ranking does not yet include this run.
				tab.SetPlayerSaveData( isConnected ? g_SaveData.m_curPlayer : null, ( index + 1 ).ToString(), g_Misc.PointsToString( m_lastRecord ) );
				break;
			}
			
			++index;
		}
	
		m_endOfLevelRankingGrid.GetComponent<UIGrid>().repositionNow = true;
	}
	
	
	//-------------------------------------------------------------------------
	private void EnterInGameState( InGameState newState )
	{
		// Entering the same state again is ignored, so its setup, such as resetting counters or
		// sounds, never runs twice.
		if ( m_state == newState )
			return;
		
		m_prevState = m_state;
		// Teardown must run while m_state still names the old state, because LeaveInGameState
		// switches on m_state. Entering Null runs only this teardown, as no case below matches it.
		LeaveInGameState( newState );

		
		m_state = newState;
		
		switch( m_state )
		{
			case InGameState.Playing:
			{
				SetVisibility("Settings" , true );
				// m_gameControlsVisible is false after Pause. In that case the HUD is not shown
				// here; UpdateInGameState shows it again once no cutscene is running.
				if ( m_gameControlsVisible )
				{
					SetVisibility("InGameButtons, InGameHUD, InGameHUD_EndlessMode" , true );
					SetButtonsAlpha(1.0f);
					m_buttonsAlphaDelay = 2.0f;
				}
				
				
				// Resets the life icons to match m_world.m_lifeCur and stops any blink tween. For
				// example, with 2 lives icons 0 and 1 are on and the rest are off.
				for( int i = 0; i < m_lifePoints.Length; ++i )
				{
					Transform on = m_lifePoints[i].FindChild("On");
					TweenAlpha tween = on.GetComponent<TweenAlpha>();
					tween.Reset();
					tween.enabled = false;
					NGUITools.SetActive( on.gameObject, i < m_world.m_lifeCur );
				}
			}
			break;
		
			//-----------------------------------------
			case InGameState.Pause:
			{
				SetVisibility("InGamePause_EndlessMode, Settings" , true );
				SetVisibleLivesBar( true );
			
				// The checkboxes take their starting state from the saved mute flags, so the menu
				// reflects what is already applied.
				Transform pause = FindTransform( "InGamePause_EndlessMode", transform );
				UIManager.SetEnabledButtons( pause, true );
			
				UICheckbox check = FindTransform( "CheckboxSFX", pause ).GetComponent<UICheckbox>() as UICheckbox;
				check.startsChecked = g_SaveData.m_game.IsSoundMute();
			
				check = FindTransform( "CheckboxMusic", pause ).GetComponent<UICheckbox>() as UICheckbox;
				check.startsChecked = g_SaveData.m_game.IsMusicMute();
			
				SoundMan.Play( m_sndScreenNext, transform.position );
			
				m_gameControlsVisible = false;
				// A time scale of 0 freezes gameplay and makes Time.deltaTime 0.
				// LeaveInGameState(Pause) sets it back to 1, and so does any change away from
				// Pause, including to Null.
				Time.timeScale = 0;
				SoundMan.IsGamePaused = true;
				m_sound.Paused();
			}
			break;
		
			//-----------------------------------------
			case InGameState.Continue:
			{
				SetVisibility("ScreenContinue_EndlessMode" , true );
				SetVisibleLivesBar( true );
			
				Transform screen = FindTransform( "ScreenContinue_EndlessMode", transform );
				UIManager.SetEnabledButtons( screen, true );
				
				Transform buttonContinue = FindTransform("ButtonContinue",screen);
				
				UILabel label = FindTransform("LabelPrize2",buttonContinue).GetComponent<UILabel>() as UILabel;
				
				// Shows the price at the current GameResurrectionCost index. For example, index 0
				// shows "-" followed by the first entry of ResurrectionCost.
				label.text = "-" + PlayerDiamondManager.Instance.ResurrectionCost[GameResurrectionCost].ToString();
				
				NGUITools.SetActive( buttonContinue.gameObject, true );
				
				m_sound.m_songType = SongType.None;
				SoundMan.Play( m_sndScreenNext, transform.position );
			}
			break;
			
			//-----------------------------------------
			case InGameState.EndOfLevelCount:
			{
				SetVisibility("ScreenLevelCleared_EndlessMode", true );
				
				Transform screen = FindTransform( "ScreenLevelCleared_EndlessMode", transform );
				UIManager.SetEnabledButtons( screen, true );
				
				// The Next button stays hidden during the count-up, and ButtonNext also ignores
				// this state. Leaving EndOfLevelCount activates the button.
				NGUITools.SetActive( m_endOfLevelButtonNext.gameObject, false );
				
				//show score screen
				NGUITools.SetActive( m_endOfLevelScoreLabel.gameObject, true );
				NGUITools.SetActive( m_endOfLevelBonusCounter.gameObject, false );
				NGUITools.SetActive( m_endOfLevelPointsCounter.gameObject, false );
				NGUITools.SetActive( m_energyScore.gameObject, false );
				
				// Shows one heart per remaining life, stopping each point tween. With m_lifeCur 2,
				// slots 0 and 1 are visible.
				for( int i = 0; i < m_energyScore.m_energy.Length; ++i )
				{
					bool visible = ( m_world.m_lifeCur >= i + 1 );
					m_energyScore.setComponentsVisibility( i, visible );
					
					m_energyScore.setActivePointTween( i, false );
				}
				
				NGUITools.SetActive( m_endOfLevelRankingLines.gameObject, false );
				
				// Runs before SetEndlessRecord below, so the ranks are built from the records as
				// they were before this run.
				FillRecordList();
				
				//score count up
				m_endOfLevelScoreValueCur = 0;
				m_endOfLevelScoreValueTgt = -1;
				m_endOfLevelScoreLabel.text = string.Empty;
				m_endOfLevelScoreLabelScale = m_endOfLevelScoreLabel.transform.localScale;
				// The score label counts the distance from 0 up to the run's distance counter, in
				// the CountScore state.
				m_endOfLevelScoreValueTgt = GridWorld.m_distanceCounter;
				// the run ends here: no next round, the world stops counting, and its distance is kept when it beats the record
				m_world.m_endOfLevelActivated = true;
				g_SaveData.m_curPlayer.SetEndlessRecord( GridWorld.m_distanceCounter );
				
				//xp count up
				m_endOfLevelBonusCounter.text = g_Misc.PointsToString( GridWorld.m_gemsCounter ) +" c";
				// The gem and point counters start at the run totals with a target of 0. During
				// CountXP they drain as XP fills.
				m_endOfLevelBonusValueCur = GridWorld.m_gemsCounter;
				m_endOfLevelBonusValueTgt = 0;
				
				m_endOfLevelPointsCounter.text = g_Misc.PointsToString( GridWorld.m_pointsCounter ) + " \\p";
				m_endOfLevelPointsValueCur = GridWorld.m_pointsCounter;
				m_endOfLevelPointsValueTgt = 0;

				m_endOfLevelXPCounter.text = "0 \\xp";
				m_endOfLevelXPValueCur = 0;
				m_endOfLevelXPValueTgt = 0;
				
				m_sound.m_songType = SongType.None;
				m_sound.m_sndScoreCount = true;
				
				// Each remaining life is worth 1000. For example, 3 lives give 3000 life bonus
				// points, which are added to the XP target in ShowHearts.
				m_bonusLifeTotalPoints = m_world.m_lifeCur * 1000;
				
				SuitType suitType = g_SaveData.m_curPlayer.GetSuitType( (int)g_Globals.m_gadget );
				
				// Set directly rather than through EnterScoreState, so no LeaveScoreState runs for
				// the previous score state. The score-count sound is switched on two lines above
				// instead.
				m_scoreState = ScoreState.CountScore;
				SoundMan.Play( m_sndScreenNext, transform.position );
				
				g_AllWorlds.SetSelLevelNum( -1 );
			}
			break;
		
			//-----------------------------------------
			case InGameState.EndOfLevelHighScore:
			{
				SetVisibility("ScreenLevelCleared_EndlessMode", true );
				
				Transform screen = FindTransform( "ScreenLevelCleared_EndlessMode", transform );
				UIManager.SetEnabledButtons( screen, true );
				
				// Sums points, gems and the life bonus. For example, 500 + 20 + 2000 = 2520, the
				// same total the XP count-up reaches.
				int total_points = GridWorld.m_pointsCounter + GridWorld.m_gemsCounter + m_bonusLifeTotalPoints;
			
				// Chests and achievements are recorded only when the saved lives are below
				// g_Globals.MaxLives().
				if ( g_SaveData.m_game.GetLives() < g_Globals.MaxLives() )
				{
					g_SaveData.m_curPlayer.AddOpenedChests( GridWorld.m_openedChestsCounter );
			
					g_SaveData.m_curPlayer.GetAchievements().NewByPoints( total_points );
					g_SaveData.m_curPlayer.GetAchievements().NewByGems( GridWorld.m_gemsCounter );
			
					g_SaveData.m_curPlayer.GetAchievements().NewByOpenedChests( g_SaveData.m_curPlayer.GetOpenedChests() );
			
					//new achievements
					Achievement u4a =(Achievement)System.Enum.Parse( typeof(Achievement), "SUITS_" + g_Globals.m_gadget.ToString() + "_10" );
					// The achievement comes from an enum name built from the gadget, "SUITS_" +
					// gadget + "_10". Enum.Parse throws if Achievement has no member with that
					// name. The achievement is granted once that suit has at least 10 played
					// levels of type Normal.
					if ( !g_SaveData.m_curPlayer.GetAchievements().IsUnlocked( u4a ) )
					if ( g_SaveData.m_curPlayer.GetSuitPlayedLevelsCount( g_Globals.m_gadgetChar[ (int)g_Globals.m_gadget ], SuitType.Normal ) >= 10 )
					{
						g_SaveData.m_curPlayer.GetAchievements().New( u4a, false );
					}
				}
			
				m_endOfLevelScoreLabel.text = string.Format( Localization.Localize("Endless_InGame_Distance_Label"), g_Misc.PointsToString( GridWorld.m_distanceCounter ) );
			
				NGUITools.SetActive( m_endOfLevelBonusCounter.gameObject, false );
				NGUITools.SetActive( m_endOfLevelPointsCounter.gameObject, false );
				NGUITools.SetActive( m_energyScore.gameObject, false );
			
				// Compared with the record cached at Start, since SetEndlessRecord has already
				// stored this run's distance.
				if ( m_lastRecord < GridWorld.m_distanceCounter )
				{
					AudioSource.PlayClipAtPoint( m_sound.m_shockHit, Vector3.zero );
				
					NGUITools.SetActive( m_endOfLevelNewHighScoreLabel.gameObject, true );
					NGUITools.SetActive( m_endOfLevelShareNewHighScore, false );
						
					if ( m_myselfRankingTab != null ) m_myselfRankingTab.m_distance.text = string.Format(Localization.Localize("Endless_InGame_Distance_Label"),  g_Misc.PointsToString( GridWorld.m_distanceCounter ) );
				}
			}
			break;
		}
	}
	
	//-------------------------------------------------------------------------
	private void LeaveInGameState( InGameState nextState )
	{
		// Switches on m_state, which still holds the state being left; nextState is not consulted.
		switch( m_state )
		{
			case InGameState.Playing:
			{
				SetVisibility("Settings" , false );
				if ( m_gameControlsVisible )
				{
					SetVisibility("InGameButtons, InGameHUD, InGameHUD_EndlessMode" , false );
				}
			}
			break;
			
			//-----------------------------------------
			case InGameState.Pause:
			{
				SetVisibility("InGamePause_EndlessMode, Settings" , false );
				SetVisibleLivesBar( false );

				Transform pause = FindTransform( "InGamePause_EndlessMode", transform );
				UIManager.SetEnabledButtons( pause, false );

				// Unfreezes time and audio whenever Pause is left, whether to resume, end the run
				// or start a scene change through Null.
				Time.timeScale = 1;
				AudioListener.pause = false;
				SoundMan.Play( m_sndScreenPrev, transform.position );
				SoundMan.IsGamePaused = false;
			}
			break;

			//-----------------------------------------
			case InGameState.Continue:
			{
				SetVisibility("ScreenContinue_EndlessMode" , false );
				SetVisibleLivesBar( false );
				
				Transform screen = FindTransform( "ScreenContinue_EndlessMode", transform );
				UIManager.SetEnabledButtons( screen, false );
			}
			break;
			
			//-----------------------------------------
			case InGameState.EndOfLevelCount:
			{
				SetVisibility("ScreenLevelCleared_EndlessMode", false );
					
				
				// Writes the full target distance, so the label is exact even if the count-up was
				// cut off by leaving the state early.
				m_endOfLevelScoreLabel.text = string.Format( Localization.Localize("Endless_InGame_Distance_Label"), g_Misc.PointsToString( m_endOfLevelScoreValueTgt ) );
				
				m_sound.m_sndScoreCount = false;
				
				NGUITools.SetActive( m_endOfLevelButtonNext.gameObject , true );
			}
			break;
			
			//-----------------------------------------
			case InGameState.EndOfLevelHighScore:
			{
				SetVisibility("ScreenLevelCleared_EndlessMode", false );
				NGUITools.SetActive( m_energyScore.gameObject, false );
				
				NGUITools.SetActive( m_endOfLevelShareNewHighScore, false );
			}
			break;
			
			//-----------------------------------------
			case InGameState.EndOfLevelRankings:
			{
				SetVisibility( "ScreenLevelCleared_EndlessMode, ScreenLevelRankings", false );
				
				Transform screen = FindTransform( "ScreenLevelRankings", transform );
				UIManager.SetEnabledButtons( screen, false);
				
				screen = FindTransform( "ScreenLevelCleared_EndlessMode", transform );
				UIManager.SetEnabledButtons( screen, false);
			}
			break;
		}
	}

	//-------------------------------------------------------------------------
	private void UpdateScoreAndGemsHUD()
	{
		//-------------------------------------------------
		//distance counter
		{
			float outValue;
			
			// A rise in the counter, or an unexpired pop timer, holds the label at scale 150. Each
			// new rise restarts the 0.25 s timer. A drop snaps the scale to 80. Otherwise the
			// scale eases back toward 100.
			if ( GridWorld.m_distanceCounter > (int)m_distanceValue || m_distanceScaleUpTimer > 0 )
			{
				//score->scale up
				m_distanceLabel.transform.localScale = new Vector3( 150.0f, 150.0f, 1.0f );
				if ( GridWorld.m_distanceCounter > (int)m_distanceValue )
				{
					m_distanceScaleUpTimer = 0.25f;
				}
			}
			else if ( GridWorld.m_distanceCounter < (int)m_distanceValue )
			{
				m_distanceLabel.transform.localScale = new Vector3( 80.0f, 80.0f, 1.0f );
			}
			else
			{
				m_distanceLabel.transform.localScale = g_Misc.InterpolVector3( m_distanceLabel.transform.localScale, new Vector3( 100.0f, 100.0f, 1.0f ), 8.0f, Time.deltaTime, out outValue );
			}
			m_distanceScaleUpTimer -= Time.deltaTime;
			
			//count up
			m_distanceValue = g_Misc.InterpolPoints( m_distanceValue, GridWorld.m_distanceCounter, 8.0f, Time.deltaTime, 1.0f );
			m_distanceLabel.text = string.Format( Localization.Localize("Endless_InGame_Distance_Label"), g_Misc.PointsToString( (int)m_distanceValue ) );
		}
		
		//-------------------------------------------------
		//score counter
		{
			float outValue;
			
			// Same pop and ease pattern as the distance, applied to run points and their own
			// timer.
			if ( GridWorld.m_pointsCounter > (int)m_scoreValue || m_scoreScaleUpTimer > 0 )
			{
				//score->scale up
				m_scoreLabel.transform.localScale = new Vector3( 150.0f, 150.0f, 1.0f );
				if ( GridWorld.m_pointsCounter > (int)m_scoreValue )
				{
					m_scoreScaleUpTimer = 0.25f;
				}
			}
			else if ( GridWorld.m_pointsCounter < (int)m_scoreValue )
			{
				m_scoreLabel.transform.localScale = new Vector3( 80.0f, 80.0f, 1.0f );
			}
			else
			{
				m_scoreLabel.transform.localScale = g_Misc.InterpolVector3( m_scoreLabel.transform.localScale, new Vector3( 100.0f, 100.0f, 1.0f ), 8.0f, Time.deltaTime, out outValue );
			}
			m_scoreScaleUpTimer -= Time.deltaTime;
			
			//count up
			m_scoreValue = g_Misc.InterpolPoints( m_scoreValue, GridWorld.m_pointsCounter, 8.0f, Time.deltaTime, 1.0f );
			m_scoreLabel.text = g_Misc.PointsToString( (int)m_scoreValue ) + " \\p";
		}
		
		//-------------------------------------------------
		//gems counter
		{
			float outValue;
			
			// Same pattern again for gems, shown with the " c" suffix.
			if ( GridWorld.m_gemsCounter > (int)m_gemsValue || m_gemsScaleUpTimer > 0 )
			{
				//gems->scale up
				m_gemsLabel.transform.localScale = new Vector3( 150.0f, 150.0f, 1.0f );
				if ( GridWorld.m_gemsCounter > (int)m_gemsValue )
				{
					m_gemsScaleUpTimer = 0.25f;
				}
			}
			else if ( GridWorld.m_gemsCounter < (int)m_gemsValue )
			{
				m_gemsLabel.transform.localScale = new Vector3( 80.0f, 80.0f, 1.0f );
			}
			else
			{
				m_gemsLabel.transform.localScale = g_Misc.InterpolVector3( m_gemsLabel.transform.localScale, new Vector3( 100.0f, 100.0f, 1.0f ), 8.0f, Time.deltaTime, out outValue );
			}
			m_gemsScaleUpTimer -= Time.deltaTime;
			
			//count up
			m_gemsValue = g_Misc.InterpolPoints( m_gemsValue, GridWorld.m_gemsCounter, 8.0f, Time.deltaTime, 1.0f );
			m_gemsLabel.text = g_Misc.PointsToString( (int)m_gemsValue ) + " c";
		}
		
		//-------------------------------------------------
		//combos hud
		float comboFX = ControlEnemy.GetComboFX();
		
		// The combo panel shows only while the effect value lies strictly between 0 and 1. Its
		// size is 192 times the curve sample.
		if ( comboFX > 0.0f && comboFX < 1.0f )
		{
			float i = m_curve.Evaluate( comboFX*2.0f * m_curve.length );
			m_comboTransform.localScale = new Vector3( 192.0f*i, 192.0f*i, 1.0f );
			m_comboLabel.text = m_world.m_comboMsg;
			NGUITools.SetActive( m_comboPanel.gameObject, true );
		}
		else
		{
			// Outside that range, the combo message is cleared and the panel hidden, so an old
			// message can't return with the next combo.
			m_world.m_comboMsg = string.Empty;
			NGUITools.SetActive( m_comboPanel.gameObject, false );
		}
	}

	//-------------------------------------------------------------------------
	private void UpdateInGameState( float dt )
	{
		switch( m_state )
		{
			//-------------
			case InGameState.Playing:
			{
				if ( (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) )
				{
					// On Android and in the Windows editor, Escape pauses, but only once the
					// controls are visible. The return skips the rest of this frame's HUD update.
					if ( Input.GetKeyDown( KeyCode.Escape ) && m_gameControlsVisible )
					{
						ButtonSettings();
						return;
					}
				}
				
				//-------------------------------------------------
				UpdateScoreAndGemsHUD();
				
				//-------------------------------------------------
				//timer just started
				if ( m_startLevel )
				{
					m_startLevel = false;
				}
				
				//-------------------------------------------------
				//key counter
				for( int i = 0; i < m_keys.Length; ++i )
				{
					// Key icon i is shown when i + 1 <= m_keysCounter. For example, 2 keys light
					// icons 0 and 1.
					NGUITools.SetActive( m_keys[i].gameObject, ( i + 1 <= GridWorld.m_keysCounter ) ? true : false );
				}
				
				if ( m_blinkLifePointTimer >= 0.0f )
				{
					// Ends the blink started in Update when the player died: the icon at index
					// m_lifeCur, the life just lost, is hidden and the timer goes back to -1.
					m_blinkLifePointTimer -= Time.deltaTime;
					if ( m_blinkLifePointTimer < 0.0f )
					{
						Transform on = m_lifePoints[ m_world.m_lifeCur ].FindChild( "On" );
						TweenAlpha tween = on.GetComponent<TweenAlpha>();
						tween.Reset();
						tween.enabled = false;
						NGUITools.SetActive( on.gameObject, false );
						m_blinkLifePointTimer = -1.0f;
					}
				}
				//-------------------------------------------------
				//gadgets timers
				if ( m_world.m_playerInstance != null && !m_world.m_playerInstance.m_isDead && m_world.m_playerInstance.m_isSuperTimer > 0.0f )
				{
					// Clamps the super timer to its total. Scale grows from about 100 to 120
					// within each second and snaps back when the digit changes. For example, time
					// 3.25 shows "03" at scale 100 + 20 × 0.75 = 115, with fill 3.25 / total.
					float time = Mathf.Min( m_world.m_playerInstance.m_isSuperTimer, m_world.m_playerInstance.m_superTotalTime );
					int num = Mathf.FloorToInt( time );
					float scl = 100 + 20 * ( 1.0f - ( time - num ) );
					m_specialSeconds.text = num.ToString("D2");
					m_specialSeconds.transform.localScale = new Vector3( scl, scl, scl );
					m_specialAmount.fillAmount = time / m_world.m_playerInstance.m_superTotalTime;
					
					NGUITools.SetActive( m_diveTimer, false );
					NGUITools.SetActive( m_specialTimer, true );
				}
				else
				{
					NGUITools.SetActive( m_specialTimer, false );
					
					// The dive timer shows only when no super timer is active and the dive has
					// lasted at least the minimum seconds.
					if ( m_world.m_playerInstance != null && !m_world.m_playerInstance.m_isDead && m_world.m_playerInstance.m_divingTime >= m_world.m_playerInstance.m_divingMinSeconds )
					{
						float time = Mathf.Min( m_world.m_playerInstance.m_divingTime, (float)m_world.m_playerInstance.m_divingMaxSeconds );
						int num = Mathf.FloorToInt( time );
						float scl = 100 + 20 * ( 1.0f - ( time - num ) );
						// Shows the seconds left until the maximum, and the fill drains from 1 to
						// 0 between min and max. With min 2, max 6 and time 3.5, it shows "03" and
						// fill 1 - 1.5 / 4 = 0.625.
						m_diveSeconds.text = ( m_world.m_playerInstance.m_divingMaxSeconds - num ).ToString("D2");
						m_diveSeconds.transform.localScale = new Vector3( scl, scl, scl );
						m_diveAmount.fillAmount = 1.0f - ( time - m_world.m_playerInstance.m_divingMinSeconds ) / ( m_world.m_playerInstance.m_divingMaxSeconds - m_world.m_playerInstance.m_divingMinSeconds );
						
						NGUITools.SetActive( m_diveTimer, true );
					}
					else
					{
						NGUITools.SetActive( m_diveTimer, false );
					}
				}
				
				
				// Shows the HUD on the first Playing frame with no cutscene. This also restores it
				// after a pause, since entering Pause set the flag to false.
				if ( !m_gameControlsVisible && m_world.m_cutsceneState == CutsceneState.None )
				{
					m_gameControlsVisible = true;
					m_inGameTitle.text = string.Format( Localization.Localize("InGame_Title_Endless"), 1 );
					SetVisibleTitle(true);
					SetVisibility("InGameButtons, InGameHUD, InGameHUD_EndlessMode" , true );
					SetButtonsAlpha(1.0f);
					m_buttonsAlphaDelay = 2.0f;
					
					if ( m_showTutorial == ShowTutorial.Super )
					{
						SetVisibility("InGameTutorial03" , true );
					}
				}
				//-------------------------------------------------
				//tutorial hide
				if ( m_hideTutorialTimer > 0.0f )
				{
					// Counts down the tutorial's display time, then hides the super tutorial and
					// marks no tutorial active.
					m_hideTutorialTimer -= dt;
					if ( m_hideTutorialTimer <= 0.0f )
					{
						if ( m_showTutorial == ShowTutorial.Super )
						{
							SetVisibility("InGameTutorial03" , false );
						}
						m_showTutorial = ShowTutorial.None;
					}
				}
			}
			break;
			
			//-------------
			case InGameState.Pause:
			{
				if ( (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) )
				{
					// Escape first closes an open buy-tokens dialog, then an open refill dialog.
					// Only when neither is open does it call ButtonSettings, which resumes play
					// from Pause.
					if ( Input.GetKeyDown( KeyCode.Escape ) )
					{
						if ( m_isDialogBuyTokensOpen ) ButtonCloseDialogBuyTokens(); else
						if ( m_isDialogRefillOpen ) ButtonCloseDialogRefillLives(); else
						ButtonSettings();
						
						return;
					}
				}
				
				
				// A restart requested through m_forceRestartLevel is carried out once from the
				// pause state, and the flag is cleared first.
				if ( m_forceRestartLevel )
				{
					m_forceRestartLevel = false;
					ButtonRestart();
				}
			}
			break;
			
			//-------------
			case InGameState.Continue:
			{
				if ( (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) )
				{
					// On the continue screen, Escape only closes dialogs. It never resumes or ends
					// the run.
					if ( Input.GetKeyDown( KeyCode.Escape ) )
					{
						if ( m_isDialogBuyTokensOpen ) ButtonCloseDialogBuyTokens(); else
						if ( m_isDialogRefillOpen ) ButtonCloseDialogRefillLives();
						
						return;
					}
				}
				
				// The counters keep easing behind the continue screen, so they settle on the final
				// values.
				UpdateScoreAndGemsHUD();
			}
			break;
			
			//-------------
			case InGameState.EndOfLevelCount:
			{
				switch( m_scoreState )
				{
					//-------------
					case ScoreState.CountScore:
					{
						// m_endOfLevelScoreValueTgt is the run distance here, so this check passes
						// even when the distance is 0.
						if ( m_endOfLevelScoreValueTgt >= 0 )
						{
							if ( m_endOfLevelScoreValueTgt > (int)m_endOfLevelScoreValueCur )
							{
								m_endOfLevelScoreLabel.transform.localScale = m_endOfLevelScoreLabelScale * 1.5f;
								m_endOfLevelScoreValueCur = g_Misc.InterpolPoints( m_endOfLevelScoreValueCur, m_endOfLevelScoreValueTgt, 3.0f, Time.deltaTime, 10.0f );
								m_endOfLevelScoreLabel.text = string.Format( Localization.Localize("Endless_InGame_Distance_Label"), g_Misc.PointsToString( (int)m_endOfLevelScoreValueCur ) );
							}
							else
							{
								m_endOfLevelScoreLabel.transform.localScale = new Vector3( 200.0f, 200.0f, 1.0f );
								
								// After the distance, the first non-empty item is shown next:
								// points, then gems, then hearts. If all are zero, it goes
								// straight to NewHighScore and skips XP.
								if ( GridWorld.m_pointsCounter > 0 )
								{
									EnterScoreState( ScoreState.ShowPoints );
								}
								else if ( GridWorld.m_gemsCounter > 0 )
								{
									EnterScoreState( ScoreState.ShowBonus );
								}
								else if ( m_world.m_lifeCur > 0 )
								{
									EnterScoreState( ScoreState.ShowHearts );
								}
								else
								{
									EnterScoreState( ScoreState.NewHighScore );
								}
								
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.CountXP:
					{
						if ( m_endOfLevelXPValueTgt >= 0 )
						{
							// Counts the XP display up to the target. When it arrives, the flag of
							// the step just absorbed picks the next step, skipping items that are
							// zero.
							if ( m_endOfLevelXPValueTgt > (int)m_endOfLevelXPValueCur )
							{
								m_endOfLevelXPCounter.transform.localScale = m_endOfLevelScoreLabelScale * 1.5f;
								m_endOfLevelXPValueCur = g_Misc.InterpolPoints( m_endOfLevelXPValueCur, m_endOfLevelXPValueTgt, 3.0f, Time.deltaTime, 10.0f );
								m_endOfLevelXPCounter.text = g_Misc.PointsToString( (int)m_endOfLevelXPValueCur ) + " \\xp";
							}
							else
							{
								m_endOfLevelXPCounter.transform.localScale = new Vector3( 200.0f, 200.0f, 1.0f );
								
								//points
								if ( m_addPointsToEndXP )
								{
									m_addPointsToEndXP = false;
									
									NGUITools.SetActive( m_endOfLevelPointsCounter.gameObject, false );
									
									if ( GridWorld.m_gemsCounter > 0 )
									{
										EnterScoreState( ScoreState.ShowBonus );
									}
									else if ( m_world.m_lifeCur > 0 )
									{
										EnterScoreState( ScoreState.ShowHearts );
									}
									else
									{
										EnterScoreState( ScoreState.ShowXP );
									}
								}
								
								//bonus
								else if ( m_addBonusToEndXP )
								{
									m_addBonusToEndXP = false;
									
									NGUITools.SetActive( m_endOfLevelBonusCounter.gameObject, false );
									
									if ( m_world.m_lifeCur > 0 )
									{
										EnterScoreState( ScoreState.ShowHearts );
									}
									else
									{
										EnterScoreState( ScoreState.ShowXP );
									}
								}
								
								//hearts
								else if ( m_addLifePointsToEndXP )
								{
									m_addLifePointsToEndXP = false;
									
									NGUITools.SetActive( m_energyScore.gameObject, false );
									
									EnterScoreState( ScoreState.ShowXP );
								}
								
								//gain xp
								else if ( m_addXP )
								{
									// In the final ShowXP step the target is 0, so the display
									// counts down. Once it reaches 0 exactly, the XP counter is
									// hidden and the flow moves to NewHighScore.
									if ( m_endOfLevelXPValueTgt < (int)m_endOfLevelXPValueCur )
									{
										m_endOfLevelXPValueCur = g_Misc.InterpolPoints( m_endOfLevelXPValueCur, m_endOfLevelXPValueTgt, 5.0f, Time.deltaTime, 10.0f );
										m_endOfLevelXPCounter.text = g_Misc.PointsToString( (int)m_endOfLevelXPValueCur ) + " \\xp";
									}
									else if ( m_endOfLevelXPValueTgt == (int)m_endOfLevelXPValueCur )
									{
										m_addXP = false;
										
										NGUITools.SetActive( m_endOfLevelXPCounter.gameObject, false );
										
										EnterScoreState( ScoreState.NewHighScore );
									}
								}
							}
							
							// The point and gem counters drain toward 0 in the same frames as XP
							// rises, which shows the value moving from one counter to the other.
							if ( m_addPointsToEndXP && m_endOfLevelPointsValueTgt < m_endOfLevelPointsValueCur )
							{
								m_endOfLevelPointsValueCur = g_Misc.InterpolPoints( m_endOfLevelPointsValueCur, m_endOfLevelPointsValueTgt, 3.0f, Time.deltaTime, 10.0f );
								m_endOfLevelPointsCounter.text = g_Misc.PointsToString( (int)m_endOfLevelPointsValueCur ) + " \\p";
							}
							
							if ( m_addBonusToEndXP && m_endOfLevelBonusValueTgt < m_endOfLevelBonusValueCur )
							{
								m_endOfLevelBonusValueCur = g_Misc.InterpolPoints( m_endOfLevelBonusValueCur, m_endOfLevelBonusValueTgt, 3.0f, Time.deltaTime, 10.0f );
								m_endOfLevelBonusCounter.text = g_Misc.PointsToString( (int)m_endOfLevelBonusValueCur ) + " c";
							}
							
							if ( m_lifeAnimEndScoreTimer > 0.0f )
							{
								// Pops hearts from the highest index down as the timer falls. With
								// 3 lives the timer starts at 3.0 and the index at 2: heart 2 pops
								// once (int)timer reaches 2, then heart 1 at 1 and heart 0 at 0.
								if ( m_currentHeartParticleIndex >= 0 && (int)m_lifeAnimEndScoreTimer <= m_currentHeartParticleIndex )
								{
									m_energyScore.m_particles[ m_currentHeartParticleIndex ].Play();
									m_energyScore.setActivePointTween( m_currentHeartParticleIndex, true );
									AudioSource.PlayClipAtPoint( m_sound.m_lifeBonusEndScore, Vector3.zero );
								
									NGUITools.SetActive( m_energyScore.m_energy[ m_currentHeartParticleIndex ].gameObject, false );
								
									--m_currentHeartParticleIndex;
								}
								m_lifeAnimEndScoreTimer -= Time.deltaTime * m_lifeAnimEndScoreSpeed;
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.ShowBonus:
					{
						// Each Show state waits out the 0.5 s timer set in EnterScoreState, then
						// counts the added XP.
						if ( m_scoreTimer > 0.0f )
						{
							m_scoreTimer -= dt;
							if ( m_scoreTimer < 0.0f )
							{
								EnterScoreState( ScoreState.CountXP );
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.ShowHearts:
					{
						if ( m_scoreTimer > 0.0f )
						{
							m_scoreTimer -= dt;
							if ( m_scoreTimer < 0.0f )
							{
								EnterScoreState( ScoreState.CountXP );
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.ShowPoints:
					{
						if ( m_scoreTimer > 0.0f )
						{
							m_scoreTimer -= dt;
							if ( m_scoreTimer < 0.0f )
							{
								EnterScoreState( ScoreState.CountXP );
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.ShowXP:
					{
						if ( m_scoreTimer > 0.0f )
						{
							m_scoreTimer -= dt;
							if ( m_scoreTimer < 0.0f )
							{
								// The XP reaches the experience bar from the displayed value
								// before this state resets the target to 0 for the count-down.
								m_expBarNotification.GiveXP( (int)m_endOfLevelXPValueCur, m_isExpBarNotificationVisible, 0 );
								
								EnterScoreState( ScoreState.CountXP );
							}
						}
					}
					break;
					
					//-------------
					case ScoreState.NewHighScore:
					{
						if ( m_scoreTimer > 0.0f )
						{
							m_scoreTimer -= dt;
							if ( m_scoreTimer < 0.0f )
							{
								// After a 0.5 s pause, the result screen switches to the
								// high-score view.
								EnterInGameState( InGameState.EndOfLevelHighScore );
							}
						}
					}
					break;
				}
			}
			break;
			
			//-------------
			case InGameState.EndOfLevelHighScore:
			{
				if ( g_SaveData.m_curPlayer.GetFacebook().IsConnected() && g_FacebookSync.IsConnectedToFacebook() && !g_FacebookSync.IsTryingToConnect() )
				{
					// Runs only while connected and no connect attempt is in progress. A share
					// request waiting on a connection runs 0.5 s after it is set; a pending invite
					// is handled after that.
					if ( m_shareScoreOnConnect >= 0.0f )
					{
						m_shareScoreOnConnect -= Time.deltaTime;
						if ( m_shareScoreOnConnect < 0.0f )
						{
							ButtonHighScoreShare();
						}
					}
					else if ( m_inviteFriendOnConnect >= 0.0f )
					{
						m_inviteFriendOnConnect -= Time.deltaTime;
						if ( m_inviteFriendOnConnect < 0.0f )
						{
							ButtonTabInviteFriends();
						}
					}
				}
			}
			break;
		}
	}
	
	//-------------------------------------------------------------------------
	private void LeaveScoreState( ScoreState newState )
	{
		// Silences the score-count sound when leaving either counting state. newState is not
		// consulted.
		switch( m_scoreState )
		{
			case ScoreState.CountScore:
				m_sound.m_sndScoreCount = false;
				break;
				
			case ScoreState.CountXP:
				m_sound.m_sndScoreCount = false;
				break;
		}
	}
	
	//-------------------------------------------------------------------------
	private void EnterScoreState( ScoreState newState )
	{
		// The counting sound of the old state must be stopped before the new state's case decides
		// whether to restart it.
		LeaveScoreState( m_scoreState );
		m_scoreState = newState;
		
		switch( m_scoreState )
		{
			case ScoreState.CountScore:
				m_sound.m_sndScoreCount = true;
				break;
				
			case ScoreState.CountXP:
				m_sound.m_sndScoreCount = true;
				NGUITools.SetActive( m_endOfLevelXPCounter.gameObject, true );
				break;
				
			case ScoreState.ShowPoints:
				m_scoreTimer = 0.5f;
				m_sound.m_sndScoreCount = false;
				m_addPointsToEndXP = true;
				
				NGUITools.SetActive( m_endOfLevelPointsCounter.gameObject, true );
				// Each Show step adds its contribution to the XP target. For example, 500 points,
				// then 20 gems, then 2000 life bonus give targets 500, 520 and 2520.
				m_endOfLevelXPValueTgt += GridWorld.m_pointsCounter;
				break;
				
			case ScoreState.ShowBonus:
				m_scoreTimer = 0.5f;
				m_sound.m_sndScoreCount = false;
				m_addBonusToEndXP = true;
			
				NGUITools.SetActive( m_endOfLevelBonusCounter.gameObject, true );
				m_endOfLevelXPValueTgt += GridWorld.m_gemsCounter;
				break;
				
			case ScoreState.ShowHearts:
				m_scoreTimer = 0.5f;
				// The heart timer starts at the number of lives and the index at the last lit
				// heart, for use by the pop loop in CountXP.
				m_lifeAnimEndScoreTimer = (float)m_world.m_lifeCur;
				m_currentHeartParticleIndex = m_world.m_lifeCur - 1;
				m_addLifePointsToEndXP = true;
				
				NGUITools.SetActive( m_energyScore.gameObject, true );
				m_endOfLevelXPValueTgt += m_bonusLifeTotalPoints;
				break;
				
			case ScoreState.ShowXP:
				m_scoreTimer = 0.5f;
				m_addXP = true;
				// A target of 0 turns CountXP into a count-down of the XP already handed out.
				m_endOfLevelXPValueTgt = 0;
				break;
				
			case ScoreState.NewHighScore:
				m_scoreTimer = 0.5f;
				break;
		}
	}

	//-------------------------------------------------------------------------
	void ButtonSettings()
	{
		// Settings is ignored on every result screen, so the result flow can't be paused.
		if ( m_state == InGameState.EndOfLevelCount || m_state == InGameState.EndOfLevelHighScore || m_state == InGameState.EndOfLevelRankings)
			return;
	
		// From Playing with visible controls it shows an interstitial and pauses. In any other
		// case it returns to Playing.
		if ( m_state == InGameState.Playing && m_gameControlsVisible )
		{
			ExternalSDKTools.getInstance().showInterstitial();
			EnterInGameState( InGameState.Pause );
		}
		else
		{
			EnterInGameState( InGameState.Playing );
		}
	}

	void ButtonCloseSettingsDialog() {  }

	
	
	/// <summary>
	/// Mutes by setting the global listener volume and saves the choice. That saved flag is also
	/// what the pause checkbox reads.
	/// </summary>
	void CheckboxToggleSoundFX( bool disabled )
	{
		if ( disabled ) 
		{
			AudioListener.volume = 0.0f;
		}
		else 
		{
			AudioListener.volume = 1.0f;
		}
		g_SaveData.m_game.SetSoundMute( disabled );
	}
	
	/// <summary>
	/// Music is muted by zeroing both song loop sources, separate from the sound-effects volume.
	/// </summary>
	void CheckboxToggleMusic( bool disabled ) 
	{
		if ( disabled )
		{
			m_sound.m_srcSongLevelLoop.volume = 0.0f;
			m_sound.m_srcSongBossLoop.volume = 0.0f;		
		}
		else
		{
			m_sound.m_srcSongLevelLoop.volume = 1.0f;
			m_sound.m_srcSongBossLoop.volume = 1.0f;
		}
		g_SaveData.m_game.SetMusicMute( disabled );
	}

	
	/// <summary>
	/// Touch handlers only set flags on the player. They do nothing while no player instance
	/// exists, such as between death and respawn.
	/// </summary>
	void ButtonInGameLeftPressed() 
	{ 
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchLeft = true;
		}
	}
	
	void ButtonInGameLeftReleased()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchLeft = false;
		}
	}
	
	void ButtonInGameRightPressed()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchRight = true;
		}
	}
	
	void ButtonInGameRightReleased()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchRight = false;
		}
	}
	
	void ButtonInGameDownPressed()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchDig = true;
		}
	}
	
	void ButtonInGameDownReleased()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchDig = false;
		}
	}
	
	void ButtonInGameGadgetPressed()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchAction = true;
		}
	}
	
	void ButtonInGameGadgetReleased()
	{
		if ( m_world.m_playerInstance )
		{
			m_world.m_playerInstance.m_touchAction = false;
		}
	}
	
	void ButtonInGameWatchVideo() { }
	void ButtonInGameLevelSelect()
	{
		// Entering Null first tears down the current screen, which also restores the time scale
		// after Pause, so the loading fade can run.
		EnterInGameState( InGameState.Null );
		
		UIManagerMain.m_startState = GameState.EndlessMode;
		m_isLoading = true;
		m_loadMainMenuScene = true;								
	}
	
	void ButtonRestart()
	{	
		// With no lives left the restart opens the refill dialog instead of reloading.
		if ( g_SaveData.m_game.GetLives() < 1 )
		{
			ButtonMapRefillLives();
		}
		else
		{	
			// Leaves the current state, which also restores the time scale after Pause. It then
			// resets the run counters and difficulty, switches render settings and reloads scene
			// index 21 directly, without the loading fade.
			EnterInGameState( InGameState.Null );
			
			GridWorld.ResetGameCounters();
			
			WorldEndlessRenderSettings.NextRenderSettingsIndex();
			GridWorldEndless.m_endlessDifficultyLevel = 0;
			
			Application.LoadLevel( 21 );
		}
	}
	
	void ButtonConfirm()
	{
	}

	void ButtonCancel()
	{	
	}

	void ButtonForfeit()
	{
		EnterInGameState( InGameState.Null );
		
		UIManagerMain.m_startState = GameState.EndlessMode;
		m_isLoading = true;
		m_loadMainMenuScene = true;
	}
	
	void ButtonContinue()
	{
		// This continue path costs 1 token and resets lives to the initial heart count. It opens
		// the token purchase when the player has none.
		if ( g_SaveData.m_curPlayer.GetTokens() == 0 )
		{
			ButtonMapPurchaseTokens();
			return;
		}
		
		g_SaveData.m_curPlayer.DecTokens(1);
		
		m_world.m_lifeCur = g_Globals.InitialHearts();
		m_world.m_gameOver = false;
		m_world.SpawnPlayer( m_world.m_lastPlayerPos, true );
		
		EnterInGameState( InGameState.Playing );
	}
	
	void ButtonNext()
	{
		// Ignored during the count-up, so Next works only once the results have finished counting.
		if ( m_state != InGameState.EndOfLevelCount )
		{
			EnterInGameState( InGameState.Null );
			
			UIManagerMain.m_startState = GameState.EndlessMode;
			m_isLoading = true;
			m_loadMainMenuScene = true;
		}
	}
	
	void ButtonHighScoreShare()
	{
		// When not connected, it schedules a retry 0.5 s after connecting, picked up by the
		// EndOfLevelHighScore update, then starts the connection.
		if ( !g_SaveData.m_curPlayer.GetFacebook().IsConnected() || !g_FacebookSync.IsConnectedToFacebook() )
		{
			m_shareScoreOnConnect = 0.5f;
			ButtonFBConnect();
		}
	}

	void ButtonTabInviteFriends()
	{
		if ( !g_SaveData.m_curPlayer.GetFacebook().IsConnected() || !g_FacebookSync.IsConnectedToFacebook() )
		{
			// Without a connection, the invite is retried the same way once connected. With one,
			// the invite dialog opens directly.
			m_inviteFriendOnConnect = 0.5f;
			ButtonFBConnect();
		}
		else
		{
			g_FacebookSync.InviteFriend( Localization.Localize("InviteFriendsDialog_Title"), Localization.Localize("InviteFriendsDialog_Message") );
		}
	}
	
	void ButtonFBConnect()
	{
		//check internet
		if ( !SyncGame.TestConnectivity( "http://m.facebook.com/login.php" ) )
		{
			// Connecting is attempted only after a connectivity test succeeds; otherwise an error
			// dialog is shown.
			ShowDialogError( Localization.Localize("Error_Connection_Title"), Localization.Localize("Error_Connection_Text") );
			
			return;
		}
		
		g_FacebookSync.ConnectToFB();
	}
	
	
	void ButtonPauseEndlessResume()
	{
		EnterInGameState( InGameState.Playing );
	}
	
	/// <summary>
	/// Ending from the pause menu leaves Pause first, which restores the time scale so the count-up
	/// animates.
	/// </summary>
	void ButtonPauseEndlessEnd()
	{
		EnterInGameState ( InGameState.EndOfLevelCount );
	}

	void ButtonContinueEndlessContinue()
	{
		// The purchase happens inside BuyResurrection. If the player can't pay, the token shop
		// opens and the run stays on the continue screen.
		if (! BuyResurrection())
		{
			ButtonMapPurchaseTokens();
		}
		else
		{
			Resurrection();
		}
	}
	
	public void Resurrection()
	{
		// Increments a per-world resurrection count stored in PlayerPrefs under a key ending in
		// the selected world number.
		int ressurrectioncount = PlayerPrefs.GetInt("LevelResurrectionCount_"+g_AllWorlds.GetSelWorldNum());
		
		PlayerPrefs.SetInt("LevelResurrectionCount_"+g_AllWorlds.GetSelWorldNum(),++ressurrectioncount);
				
		Debug.Log("设置第" + g_AllWorlds.GetSelWorldNum() + "世界的复活次数 "+PlayerPrefs.GetInt("LevelResurrectionCount_"+g_AllWorlds.GetSelWorldNum()) + "次");
		
		// Unlike ButtonContinue, this adds one life to the current count rather than resetting it,
		// and respawns at the last player position.
		m_world.m_lifeCur ++;
		m_world.m_gameOver = false;
		m_world.SpawnPlayer( m_world.m_lastPlayerPos, true );
		// The price index advances after each resurrection but stops at the last entry. With 3
		// prices it goes 0, 1, 2 and then stays at 2.
		if (GameResurrectionCost < PlayerDiamondManager.Instance.ResurrectionCost.Count - 1)
		{
			GameResurrectionCost ++;
		}
		
		EnterInGameState( InGameState.Playing );
	}
	public bool BuyResurrection()
	{
		// Reads the current price, and deducts it only if the token balance covers it in full.
		int CurrentCont = PlayerDiamondManager.Instance.ResurrectionCost[GameResurrectionCost];
		
		if( g_SaveData.m_curPlayer.GetTokens() >= CurrentCont )
		{
			g_SaveData.m_curPlayer.DecTokens( CurrentCont );
			
			return true;
		}
		return false;
	}
	
	void ButtonContinueEndlessEnd()
	{
		EnterInGameState ( InGameState.EndOfLevelCount );
	}
}
