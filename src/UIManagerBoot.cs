/*
 * Runs the boot scene. On start it applies quality settings, raises background loading priority,
 * enables sync and shows the version label. Each frame it fades the overlay panel out and steps a
 * small state machine: Null moves straight to LoadMainMenu, which once loads level data, records a
 * start event and begins an async load of scene 1 with activation held back. When the levels are
 * loaded, load progress reaches 0.89 and the fade has finished, it enters ActivateScene, which
 * hides the loading icon and lets the scene activate.
 */
using UnityEngine;
using System.Collections;

public class UIManagerBoot : MonoBehaviour {

	/// <summary>
	/// Only the first instance to wake is stored; later ones leave it unchanged.
	/// </summary>
	public static UIManagerBoot Instance = null;
	private BootState m_bootState;
	private AsyncOperation m_asyncOp;
	private bool m_firstUpdate = true;
	
	public GameObject m_loadingIcon;
	public UIPanel m_fadeIn;
	public UILabel m_versionMessage;
	
	void Awake () {
		if(Instance == null) {
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () {
		g_Bootstrap.InitQualitySettings();
		
		Application.backgroundLoadingPriority = ThreadPriority.High; 
		
		SyncGame.g_syncEnabled = true;
		
		m_versionMessage.text = "V" + g_Globals.m_gameVersion;
	}
	
	private bool m_startCoroutineLoadMainMenu;
	
	IEnumerator LoadMainMenu() {
		
		m_asyncOp = Application.LoadLevelAsync(1);

		if(m_asyncOp != null) {
			m_asyncOp.allowSceneActivation = false;
			yield return m_asyncOp;
		} else {
			yield return null; // Show nothing, if LoadLevelAsync oddly fails to return an AsyncOperation
		}
	}
	
	private BootState m_nextBootState = BootState.Null;
	
	private void EnterBootState(BootState newBootState) {
		m_bootState = newBootState;
		
		switch (m_bootState) {
		case BootState.Null:
			break;
		case BootState.LoadMainMenu:
			// The flag defers the one-time loading work to the LoadMainMenu case in Update, which
			// clears it so the coroutine starts only once.
			m_startCoroutineLoadMainMenu = true;
			break;
		case BootState.ActivateScene:
			NGUITools.SetActive(m_loadingIcon, false);
			
			// Requires m_asyncOp to be set; ActivateScene is only entered from the check that
			// tests it for null.
			m_asyncOp.allowSceneActivation = true;

			break;
		}
	}
	
	private bool m_startCoroutineDownloadAndroidPack;
	private float m_androidRetryDownloadTimer;
	public UITexture TargetUITextrue = null;
	public Texture2D SetLogoTexture_1 = null;
	public Texture2D SetLogoTexture_2 = null;
	
	void Update () {
		
		float deltaTime = Time.deltaTime;
		
		if(m_fadeIn.alpha > 0.0f) {
			// Fades at one alpha unit per second, so a fully opaque panel clears in about one
			// second, clamped at zero.
			m_fadeIn.alpha = Mathf.Max(0.0f, m_fadeIn.alpha - deltaTime * 1.0f);
		}
		
		// If we have a pending boot state, execute it once
		if(m_nextBootState != BootState.Null) {
			BootState thisState = m_nextBootState;
			// Cleared before entering so the pending state runs exactly once.
			m_nextBootState = BootState.Null;
			EnterBootState(thisState);
		}
		
		switch(m_bootState) {
		case BootState.Null:
			
			Console.LogWarning("GooglePlayDownloader: Not an Android device / Debug Build!");
			EnterBootState(BootState.LoadMainMenu);
			break;
			
		case BootState.LoadMainMenu:
			if(m_startCoroutineLoadMainMenu) {
				m_startCoroutineLoadMainMenu = false;
				g_AllLevels.LoadLevels(true); // Load XML while we pre-download main menu resources
				
				SetRecommendManager.LoadSetRecommend();
				
				ExternalSDKTools.getInstance().ZhiyishuRecord("Event","StartGame",string.Empty,0,0);
				
				StartCoroutine(LoadMainMenu());
			}
			
			// Unity holds progress at 0.9 while activation is disallowed, so 0.89 means the load
			// is finished apart from activation.
			if(g_AllLevels.m_allLevelsLoaded && m_asyncOp != null && m_asyncOp.progress >= 0.89f && m_fadeIn.alpha <= 0.0f) { // const float 0.89 -- load % from stage start until ActivateScene can be called
				EnterBootState(BootState.ActivateScene);
			}
			break;
		
		case BootState.ActivateScene:
			break;
		}
	}
	
	public void SetLogoLanguage(int index) {
		
		Debug.Log("读取到的SetLogoTexture_2 ： " + SetLogoTexture_2);
		// Index 0 selects the first logo; any other value selects the second.
		if (index == 0) {
			if(TargetUITextrue.mainTexture != SetLogoTexture_1)
				TargetUITextrue.mainTexture = SetLogoTexture_1;
			
		} else {
			if(TargetUITextrue.mainTexture != SetLogoTexture_2)
				TargetUITextrue.mainTexture = SetLogoTexture_2;
		}
	}
	
	private bool isShowLogin = false;
		
		private void loginOver(string state){
				isShowLogin = false;
				
				// The handler removes itself, so each subscription handles one login result.
				ExternalSDKTools.getInstance().loginCallBack -= loginOver;
			
			 // Scene activation is released here only if the boot already reached ActivateScene.
			 if(m_bootState == BootState.ActivateScene) {
			 	NGUITools.SetActive(m_loadingIcon, false);
				m_asyncOp.allowSceneActivation = true;
			 }
		}
	
	
}
