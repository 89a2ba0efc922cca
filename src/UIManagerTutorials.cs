/*
 * Runs a tutorial screen that shows one tutorial panel at a time and then fades into another
 * scene. Start turns on sync, activates the loading overlay and enters the static start state.
 * EnterTutorialState hides the previous panel through LeaveTutorialState before showing the new
 * panel and playing a sound. The OK button handler sets m_isLoading together with one of two scene
 * flags. Update then fades the overlay in and loads the chosen scene once its alpha reaches 1;
 * while not loading, it fades the overlay out and turns its collider off.
 */
using UnityEngine;

public class UIManagerTutorials : UIManager
{
	
	/// <summary>
	/// Being static, it keeps its value across scene loads and can be set from outside before this
	/// scene starts; Start reads it once.
	/// </summary>
	public static TutorialState m_startState = TutorialState.Sticker;
	
	private TutorialState m_state;
	
	public TutorialState m_testState;
	public GameObject m_loadingOverlay;
	[HideInInspector]
	public bool m_isLoading;
	[HideInInspector]
	public bool m_loadMainMenuScene;
	[HideInInspector]
	public bool m_loadGameScene;
	
	//***************************************
	//Labels.
	//***************************************
	public UILabel m_tutorialStarTitleLabel;
	public UILabel m_tutorialStarMsg1Label;
	public UILabel m_tutorialStarMsg2Label;
	public UILabel m_tutorialSpecialStarTitleLabel;
	public UILabel m_tutorialSpecialStarMsg1Label;
	public UILabel m_tutorialSpecialStarMsg2Label;
	public UILabel m_tutorialStickerTitleLabel;
	public UILabel m_tutorialStickerMsg1Label;
	
	//===========================================================================
	void Start()
	{
		base.Start();
		
		//Init sync.
		SyncGame.g_syncEnabled = true;
		
		m_isLoading = false;
		m_loadMainMenuScene = false;
		m_loadGameScene = false;
		// Only activated here; because m_isLoading is false, Update then fades its panel alpha
		// down to 0.
		m_loadingOverlay.SetActive(true);
		
		// Reset to Null so the equality check in EnterTutorialState cannot skip the first state,
		// and LeaveTutorialState hides nothing, since Null has no case there.
		m_state = TutorialState.Null;
		EnterTutorialState(m_startState);
	}
	
	//===========================================================================
	void OnDestroy()
	{
	}
	
	//===========================================================================
	void Update()
	{
        // Runs every frame, whether or not a scene load is pending.
        g_SaveData.m_game.UpdateLifeRegen(false);
		
		if(m_isLoading)
		{
			Collider col = m_loadingOverlay.GetComponentInChildren<Collider>();
			col.enabled = true;
			
			UIPanel alpha = m_loadingOverlay.GetComponentInChildren<UIPanel>();
			if (alpha.alpha < 1)
			{
                // Rises by 2 per second, so a fade from 0 takes about half a second. The load
                // fires only on the frame the alpha first reaches 1, and each flag is cleared so
                // it fires once.
                alpha.alpha += Time.deltaTime * 2f;
                if (alpha.alpha >= 1)
                {
                    alpha.alpha = 1;
                    if (m_loadMainMenuScene)
                    {
                        m_loadMainMenuScene = false;
                        Application.LoadLevel(g_Globals.m_sceneMainMenu);
                    }
                    else if (m_loadGameScene)
                    {
                        m_loadGameScene = false;
                        // One game scene per world follows the base index: with m_sceneGameBase at
                        // 2, world 1 loads scene 2 and world 3 loads scene 4.
                        Application.LoadLevel(g_Globals.m_sceneGameBase + g_AllWorlds.GetSelWorldNum() - 1);
                    }
                }
			}
		}
		else
		{
			Collider col = m_loadingOverlay.GetComponentInChildren<Collider>();
			col.enabled = false;
			
			UIPanel alpha = m_loadingOverlay.GetComponentInChildren<UIPanel>();
            if (alpha.alpha > 0)
            {
                alpha.alpha -= Time.deltaTime * 2f;
                // Clamped so the alpha never stays below 0.
                if (alpha.alpha < 0) alpha.alpha = 0;
            }
		}
	}
	
	//===========================================================================
	void EnterTutorialState(TutorialState newState)
	{
		// Re-entering the current state is ignored, so the sound does not replay.
		if(m_state == newState)
			return;
		
		// Must run before m_state changes, because it hides the panel of the state being left; its
		// argument is not used.
		LeaveTutorialState(newState);
		
		m_state = newState;
		
		switch(m_state)
		{
            case TutorialState.HoldDevice:
                // Each panel name here must match the one hidden for the same state in
                // LeaveTutorialState.
                SetVisibility("TutorialHoldDevice", true);
                SoundMan.Play(m_sound.m_levelDone, Vector3.zero);
                break;
            case TutorialState.Star:
                SetVisibility("TutorialStar", true);        
                SoundMan.Play(m_sound.m_levelDone, Vector3.zero);
                break;
            case TutorialState.SpecialStar:
                SetVisibility("TutorialSpecialStar", true);                 
                SoundMan.Play(m_sound.m_levelDone, Vector3.zero);
                break;
            case TutorialState.Sticker:
                SetVisibility("TutorialSticker", true);     
                SoundMan.Play(m_sound.m_levelDone, Vector3.zero);
                break;
            case TutorialState.SuitPower:
                SetVisibility("TutorialSuitPower", true);     
                SoundMan.Play(m_sound.m_levelDone, Vector3.zero);
                break;
        }
	}
	
	//===========================================================================
	void LeaveTutorialState(TutorialState newState)
	{
		switch(m_state) 
		{
		case TutorialState.HoldDevice:
                SetVisibility("TutorialHoldDevice", false);
			break;
		case TutorialState.Star:
                SetVisibility("TutorialStar", false);
			break;
		case TutorialState.SpecialStar:
                SetVisibility("TutorialSpecialStar", false);
			break;
		case TutorialState.Sticker:
                SetVisibility("TutorialSticker", false);
			break;
		case TutorialState.SuitPower:
            SetVisibility("TutorialSuitPower", false);
            break;
		}
	}
	
	//===========================================================================
	void ButtonTutorialsOk()
	{
		// The hold-device and suit-power tutorials continue into the selected world's game scene;
		// all other states return to the main menu.
		if(m_state == TutorialState.HoldDevice || m_state == TutorialState.SuitPower)
		{
			m_isLoading = true;
			m_loadGameScene = true;
		}
		else
		{
			//Set Start state to map
            UIManagerMain.m_startState = GameState.Map;
            
            // Update acts on these flags only after the overlay has finished fading in.
            m_isLoading = true;
            m_loadMainMenuScene = true;
		}
	}
}
