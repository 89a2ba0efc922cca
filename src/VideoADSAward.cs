/*
 * Grants the reward for a finished video ad. VideoFinished acts only on the text "true". In the
 * main menu it gives a free life; in other scenes it picks a resurrection or a life from
 * AwardName, which callers set beforehand.
 */
using UnityEngine;

/// <summary>
/// 视频广告奖励回调类
/// </summary>
public class VideoADSAward : MonoBehaviour 
{	
	public static VideoADSAward Instance = null;

	public string AwardName = string.Empty;

	void Awake()
	{
        if (Instance == null)
        {
            Instance = this;
        }
	}
	// Use this for initialization
	void Start () 
	{
	
	}

	public void VideoFinished(string message)
	{
		if (message == "true") 
		{
			if (Application.loadedLevelName == "MainMenu") 
			{
				FreeLife();
			}
			else
			{
				if (this.AwardName == "FreeResurrection") 
				{
					FreeResurrection();
				}
				else if(this.AwardName == "Life")
				{
					FreeLife();
				}
			}
		}
	}

	/// <summary>
	/// Frees the resurrection.
	/// </summary>
	public void FreeResurrection()
	{
		if (UIManagerInGame.Instance != null) 
		{
			UIManagerInGame.Instance.Resurrection();
		}
	}

	public void FreeLife()
	{
		// A life is added only while below the cap, and the result is clamped; with a cap of 5, 4
		// lives become 5. The current scene's dialog is closed either way.
		if (g_SaveData.m_game.GetLives()
				< g_Globals.MaxLives()) 
		{
			int temp = g_SaveData.m_game.GetLives() + PlayerDiamondManager.FreeLiveNumber;
			temp = Mathf.Clamp(temp,0,g_Globals.MaxLives());
			g_SaveData.m_game.SetLives(temp);
		}

		if (Application.loadedLevelName == "MainMenu") 
		{
			UIManagerMain.Instance.ButtonCloseDialogBuyTokens();
		} 
		else 
		{
			UIManagerInGame.Instance.ButtonCloseDialogBuyTokens();
		}
	}
}
