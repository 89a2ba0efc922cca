/*
 * Singleton MonoBehaviour that survives scene loads, loads all save data once per run from its
 * first Awake, and saves on quit and on pause. Each LateUpdate it publishes an unscaled frame
 * delta.
 */
using System;



public class SaveGame : IgnoreTimeScale
{
	static SaveGame m_instance;
	
	//#######################################################
	// Technical
	//#######################################################
	void Awake() 
	{
		// A second instance destroys its own GameObject immediately and keeps the first.
		if (m_instance)
		{
			DestroyImmediate(gameObject) ;
		}
		else
		{
			DontDestroyOnLoad(gameObject) ;
			m_instance = this ;

            // Load data here, at first start
            if (m_firstLoad)
        {
                // The flag is static, so loading happens once per run even if the singleton object
                // is later recreated.
                m_firstLoad = false ;
                if (!g_SaveData.Load())
                {
                    Console.LogError("Load data error.");
        }
        }
        }
    }

	//#######################################################
	// Static data
	//#######################################################
	public static float m_realtimeDeltatime;
	static bool m_firstLoad = true;

	void LateUpdate()
	{
		m_realtimeDeltatime = UpdateRealTimeDelta();
	}
	
	void OnApplicationQuit()
	{
		g_SaveData.Save();
	}
    void OnApplicationPause(bool pauseStatus) 
	{ 
		// Saves only when the app goes into pause, not when it resumes.
		if (pauseStatus) g_SaveData.Save(); 
    }

	//-----------------------------------------
	void OnCheatCodeRL()	{ g_SaveData.m_game.RestoreCurrentLife() ; }
}
