/*
 * Counts down a shared timer set from m_totalTime; when it drops below zero, or a touch ends while
 * skipping is enabled, it sets the map as the start state and loads scene 1.
 */
using UnityEngine;

public class UIManagerCutscene : MonoBehaviour {
	
	[HideInInspector]
	public static bool m_enableSkipButton = false;
	
	public static float m_currTimer = -1f;
	
	public float m_totalTime = 0f;
	public string m_cutsceneName;
	
	void Start () {
		m_currTimer = m_totalTime;
	}
	
	void OnDestroy() {
	}
	
	// Update is called once per frame
	void Update () {
		if (m_currTimer >= 0f) {
			m_currTimer -= Time.deltaTime;
			if (m_currTimer < 0f) {
				UIManagerMain.m_colorOverlay = Color.white;
				ExitScene();
			}
		}
		
		if (m_enableSkipButton) {
			foreach (Touch t in Input.touches) {
				if (t.phase == TouchPhase.Ended) {
					ExitScene();
				}
			}
		}
	}
	
	void ExitScene() {
		if(m_enableSkipButton) {
			m_enableSkipButton = false;
		}
		
		// A negative timer stops the countdown, so the exit is not repeated.
		m_currTimer = -1f;
		UIManagerMain.m_startState = GameState.Map;
		Application.LoadLevel(1);
	}
}
