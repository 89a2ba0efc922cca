/*
 * Draws a debug text field and button. The button unlocks the typed level number for the current
 * player and adds 50 diamonds.
 */
using UnityEngine;

public class UnlockLevel : MonoBehaviour {

    public string LevelNumber = "Hello";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnGUI() 
    {
       LevelNumber = GUI.TextField (new Rect (100, 0,100,50), LevelNumber);

       if (GUI.Button (new Rect (200,0,100,50), "解锁关卡")) {
            Debug.Log("LevelNumber : " + LevelNumber);

            int iLevelNumber = 0;
            if(int.TryParse(LevelNumber,out iLevelNumber)){
                LevelSaveData lsd = g_SaveData.m_curPlayer.GetLevel(iLevelNumber);
                Debug.Log("IsUnlocked : " + lsd.IsUnlocked());
                if(!lsd.IsUnlocked()) {
                    lsd.Unlock(true);
                }
            }

			// Diamonds are added on every press, even when the text is not a number.
			PlayerDiamondManager.Instance.AddDiamond(50);
        } 

    }
}
