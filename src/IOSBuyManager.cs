/*
 * Receives native purchase and language callbacks as strings and applies them to game state.
 * BuyOver parses an index and a result, grants the item for that index and marks the player
 * ad-free. SetLanguage maps a locale code to a language index, saves it, switches Localization and
 * then sets IsLoadLanguage.
 */
using UnityEngine;

public class IOSBuyManager : MonoBehaviour {
	public static IOSBuyManager Instance = null;

	public bool IsLoadLanguage = false;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{

	}

	/// <summary>
	/// IOS购买完成回调
	/// </summary>
	public void BuyOver(string message)
	{
		// message is expected as "index,result"; for example "2,Succeed" grants the diamond pack
		// at DiamondPriceList[2]. Any result other than Succeed is ignored.
		string[] messageArray = message.Split (',');
		int index = int.Parse (messageArray [0]);
		string result = messageArray [1];

		if (result == "Succeed") 
		{
			if (index < 5) 
			{
				PlayerDiamondManager.Instance.BuyDiamond(PlayerDiamondManager.Instance.DiamondPriceList[index].Key);
			} 
			else if(index == 5)
			{
				UIManagerMain.Instance.TimeLimitAwardBuySuccess(string.Empty);
			}
			else
			{
				// Indices above 5 go to whichever scene's UI is loaded. In any other scene nothing
				// is granted, but the ad-free flag is still set.
				if (Application.loadedLevelName == "MainMenu") 
				{
					UIManagerMain.Instance.IsPageBuy = true;
					UIManagerMain.Instance.SDKBuyCallBack ((PlayerDiamondManager.Instance.DiamondPriceList[index].Key));
				} 
				else if(Application.loadedLevelName == "Album")
				{
					UIManagerAlbum.Instance.SDKBuyCallBack((PlayerDiamondManager.Instance.DiamondPriceList[index].Key));
				}
			}

			PlayerDiamondManager.Instance.SetIsNoADSTrue();
		}
	}

	/// <summary>
	/// 设置游戏语言
	/// </summary>
	/// <param name="language">Language.</param>
	public void SetLanguage(string language)
	{
        Debug.Log("设置的语言为 ： " + language);
        // zh-Hant and zh-HK both select language index 1; any other code, including an empty one,
        // selects index 0.
        switch (language) 
		{
            case "zh-Hant":
		    		g_SaveData.m_game.SetLanguageIndex (1);
		    		if (Localization.instance.currentLanguage != g_Globals.m_availableLanguages [1])
		    		{
		    			Localization.instance.currentLanguage = g_Globals.m_availableLanguages [1];
		    		}
		    		Localization.instance.SetLanguages (1);
		    		break;
            case "zh-HK":
		    		g_SaveData.m_game.SetLanguageIndex (1);
		    		if (Localization.instance.currentLanguage != g_Globals.m_availableLanguages [1])
		    		{
		    			Localization.instance.currentLanguage = g_Globals.m_availableLanguages [1];
		    		}
		    		Localization.instance.SetLanguages (1);
		    		break;
		    	default:
		    		g_SaveData.m_game.SetLanguageIndex (0);
		    		if (Localization.instance.currentLanguage != g_Globals.m_availableLanguages [0])
		    		{
		    			Localization.instance.currentLanguage = g_Globals.m_availableLanguages [0];
		    		}
		    		Localization.instance.SetLanguages (0);
		    		break;
		}

		IsLoadLanguage = true;
	}
}
