/*
 * Shows the saved lottery result when enabled. With a stored code, it splits code and password on
 * '_' into the success view; otherwise it shows the failure view. The confirm button returns to
 * the challenge map after a loss, or opens the reward page in a browser when the network is
 * available.
 */
using UnityEngine;

public class LotteryOutComePanel : MonoBehaviour {

	public GameObject success;
	public GameObject fail;	
	public UILabel labelConfirm;
	string getLotteryRewardUrl = "http://www.rewards.example/207962/card.html";

	private string codeAndPwd = string.Empty;
	
	void OnEnable()
	{
		codeAndPwd = ChallengeManager._instance.ChristmasLotteryCodeAndPwd;
		if(codeAndPwd != string.Empty)
		{
			string[] array = codeAndPwd.Split('_');
			success.SetActive(true);
			fail.SetActive(false);
			labelConfirm.text = "兑换";
            // The amount shown is 20 when the SDK's show name is "cu", otherwise 10.
            success.transform.FindChild("LabelTextFlow").GetComponent<UILabel>().text = string.Format("[00ff00]获得{0}M流量包[-]", ExternalSDKTools.getInstance().getShowName() == "cu" ? "20" : "10");
			success.transform.FindChild("LabelTextCode").GetComponent<UILabel>().text = array[0];
			success.transform.FindChild("LabelTextPwd").GetComponent<UILabel>().text = array[1];
		}
		else
		{
            success.SetActive(false);
            fail.SetActive(true);
            labelConfirm.text = "确定";
		}	
	}

	/// <summary>
	/// Uses the value cached in OnEnable, so the result follows what was stored when the panel
	/// opened.
	/// </summary>
	public void LotterySure()
	{
		if(codeAndPwd == string.Empty)
		{
			UIManager.instance.EnterGameState(GameState.ChallengeMap);
		}
		else
		{
            if (!ExternalSDKTools.getInstance().CheckNetwork())
            {
                UIManager.instance.EnterGameState(GameState.CheckNet);
                return;
            }

			Application.OpenURL(getLotteryRewardUrl);
		}
	}
}
