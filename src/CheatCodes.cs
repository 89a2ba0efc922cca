/*
 * Opens the on-screen keyboard once a touch has been held in the top-right corner of the screen.
 * When typing ends, it compares the text case-insensitively with each configured code and
 * broadcasts "OnCheatCode" plus the matching code to every root GameObject. It runs only in debug
 * builds or when m_enableCheatsInRelease is set.
 */
using UnityEngine;

public class CheatCodes : MonoBehaviour
{
    public string[] m_cheatCodes;
    public string m_keys;
    public bool m_enableCheatsInRelease;

    private float m_keysTimeout;
    private TouchScreenKeyboard m_deviceKeyboard;
    private bool m_isKeyboardOpen;
    private float m_touchTimeout;
		
	void Start ()
    {
        Console.LogWarning("*** CHEAT CODES DETECTED ***");

        if (m_enableCheatsInRelease)
        {
            Console.LogWarning("*** CHEAT CODES ENABLED IN RELEASE ***");
        }
    }
	
	void Update()
    {
		if (Debug.isDebugBuild || m_enableCheatsInRelease) 
		{
        	if (m_isKeyboardOpen)
        	{
            	if (m_deviceKeyboard.done)
            	{
                	foreach (string code in m_cheatCodes)
                	{
                    	string cheatCode = code.ToLower();
                    	string input = m_deviceKeyboard.text.ToLower();
                    
                   		if (input == cheatCode)
                    	{
                        	Console.Log("CHEAT CODE ACTIVATED: " + code);
                       
							GameObject[] gameObjects = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
							
							foreach (GameObject gameObject in gameObjects)
							{
								if (gameObject && gameObject.transform.parent == null)
								{   
									// The message name uses the code as configured, not the
									// lowercased form, and objects without a receiver are skipped
									// without error.
									gameObject.gameObject.BroadcastMessage("OnCheatCode" + code, SendMessageOptions.DontRequireReceiver);
								}
							}
                    	}
                	}
				
					m_isKeyboardOpen = false;
				}
			}
			else
			{
				// Each touch inside the top and right tenths of the screen adds frame time, even
				// across separate touches. The total is cleared only when the keyboard opens after
				// more than 1.5 seconds.
				foreach (Touch touch in Input.touches)
				{
					if (touch.position.x > Screen.width * 0.9f && touch.position.y > Screen.height * 0.9f)
					{
						m_touchTimeout += Time.deltaTime;
					}
					
					if (m_touchTimeout > 1.5f)
					{			
						m_touchTimeout = 0;
						m_deviceKeyboard = TouchScreenKeyboard.Open("");
						m_isKeyboardOpen = true;
					}
				}
			}
		}	
	}
}
