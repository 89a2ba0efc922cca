/*
 * Carries a request across a scene change. The object survives loading and polls, first after one
 * second and then every half second, until UIManagerMain.Instance exists. It then acts on the
 * main-menu UI and destroys itself, which also ends the polling. RestartLevel calls the in-game
 * level-select handler and then re-opens the selected level; ShowFirstPayPanel refreshes the
 * main-menu purchase state.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class GameScreenLogic : MonoBehaviour
{
    public static GameScreenLogic Instance = null;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }
    // Use this for initialization
    void Start()
    {

    }

    public void RestartLevel()
    {
        UIManagerInGame.Instance.ButtonInGameLevelSelect();
        InvokeRepeating("RestartLevel_IsLoadingOver", 1F, 0.5F);
    }

    public void RestartLevel_IsLoadingOver()
    {
        if (UIManagerMain.Instance != null)
        {
            // The level button press is emulated with a fresh GameObject whose name carries the
            // selected level number; level 3 gives ButtonLevel03.
            string ButtonName = "ButtonLevel0" + g_AllWorlds.GetSelLevelNum();
            GameObject temp = new GameObject();
            temp.name = ButtonName;
            UIManagerMain.Instance.ButtonLevel(temp);
            Destroy(gameObject);
        }
    }

    public void ShowFirstPayPanel()
    {
        InvokeRepeating("ShowFirstPayPanel_IsLoadingOver", 1F, 0.5F);
    }

    public void ShowFirstPayPanel_IsLoadingOver()
    {
        Debug.Log("ShowFirstPayPanel_IsLoadingOver  : " + UIManagerMain.Instance);
        if (UIManagerMain.Instance != null)
        {
            Debug.Log("PlayerDiamondManager.Instance.IsHaveTimeLimitAward  : " + PlayerDiamondManager.Instance.IsHaveTimeLimitAward);

            if (!PlayerDiamondManager.Instance.IsHaveTimeLimitAward)
            {
                UIManagerMain.Instance.SetCanOpenTimeLimit();
            }
            
            UIManagerMain.Instance.SetBuySuitAll();
            Destroy(gameObject);
        }
    }
}
