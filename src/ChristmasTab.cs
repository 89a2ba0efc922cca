/*
 * Drives the Christmas challenge panel, which always reads data index 2. On enable it lights the
 * checkpoint markers and shows stars out of 24, then sets up the reward and lottery buttons from
 * the star count and saved flags. The reward button grants 100 diamonds. The lottery button either
 * reopens the result screen or, when online, starts ClientAndSerManager.Lottery.
 * LotterySuccessCallBack records the draw and any prize code.
 */
using UnityEngine;

public class ChristmasTab : MonoBehaviour {

	public static ChristmasTab instance;
	public GameObject[] gridOns;
	public UILabel totalStarsTakeCountLabel;
	public GameObject btnGetReward;
	public GameObject btnLottery;
	
	
	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Both buttons stay unclickable until all 24 stars are taken. After that, the reward button
	/// greys out and is relabeled once the diamonds have been claimed. The lottery button stays
	/// clickable before a draw; after a draw it stays clickable only if a code was stored, so a
	/// draw without a prize disables it.
	/// </summary>
	void SetGetRewardAndLotteryBtn()
	{
		int totalStarsTakeCount = ChallengeManager._instance.GetTotalStarsTakenCount(2);

		if(totalStarsTakeCount < 24)
		{
			btnGetReward.GetComponent<BoxCollider>().enabled = false;
			btnLottery.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			if(ChallengeManager._instance.IsChristmasDiamondHasGot)
			{
				btnGetReward.GetComponent<BoxCollider>().enabled = false;
				btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().color = new Vector4(0.550f,0.55f,0.55f,1f);
				btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().MarkAsChanged();
				btnGetReward.transform.FindChild("Label").GetComponent<UILabel>().text = "已领取";
			}
			else
			{
				btnGetReward.GetComponent<BoxCollider>().enabled = true;
				btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().color = new Vector4(0.2f,0.55f,1f,1f);
				btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().MarkAsChanged();
			}

			if(ChallengeManager._instance.IsChristmasLotteryHasGot)
			{
				if(ChallengeManager._instance.ChristmasLotteryCodeAndPwd != string.Empty)
				{
					btnLottery.GetComponent<BoxCollider>().enabled = true;
					btnLottery.transform.FindChild("Label").GetComponent<UILabel>().text = "查看奖励";
				}
				else
				{
					btnLottery.GetComponent<BoxCollider>().enabled = false;
					btnLottery.transform.FindChild("Label").GetComponent<UILabel>().text = "已抽奖";
				}
			}
			else
			{
				btnLottery.GetComponent<BoxCollider>().enabled = true;
			}
		}
	}

	void OnEnable() {
		for (int i = 0; i < gridOns.Length; i++) {
			if (i < ChallengeManager._instance.GetCheckPoint(2)) {
				gridOns[i].SetActive(true);
			}
			else {
				gridOns[i].SetActive(false);
			}
		}
		int totalStarsTakeCount = ChallengeManager._instance.GetTotalStarsTakenCount(2);
		totalStarsTakeCountLabel.text = ChallengeManager._instance.GetTotalStarsTakenCount(2) +"/"+ 24;


		SetGetRewardAndLotteryBtn();		
	}
	
	public void ButtonChristmasTab() {
		// Suit type 4 being Super is what lets Christmas mode go straight to the map.
		if (ChallengeManager.challengeType == ChallengeType.Christmas && g_SaveData.m_curPlayer.GetSuitType(4) != SuitType.Super) {
			//手机的挑战内容锁定的，先显示礼包
			UIManager.instance.EnterGameState(GameState.ChristmasGift);
		} else {
			UIManager.instance.EnterGameState (GameState.ChallengeMap);
		}
	}

	/// <summary>
	/// The method itself does not check the claimed flag; repeat claims are stopped only because
	/// the refresh below disables the collider once the flag is set.
	/// </summary>
	public void ButtonGetReward() {
		PlayerDiamondManager.Instance.AddDiamond(100);
		ChallengeManager._instance.IsChristmasDiamondHasGot = true;
		SetGetRewardAndLotteryBtn();	
	}

	//点击"抽奖"
	public void ButtonLottery()
	{
		if(ChallengeManager._instance.IsChristmasLotteryHasGot)
		{
			UIManager.instance.EnterGameState(GameState.Lottery);
		}
		else
		{
			//没联网
			if(!ExternalSDKTools.getInstance().CheckNetwork())
			{
				UIManager.instance.EnterGameState(GameState.CheckNet);
				return;
			}
			string cardandToken = ExternalSDKTools.getInstance().GetLotteryInfo();
			StartCoroutine(ClientAndSerManager.instance.Lottery(cardandToken));
		}
	}

	//抽奖的回调方法
	public void LotterySuccessCallBack(string code = "",string pwd = "")
	{
		ChallengeManager._instance.IsChristmasLotteryHasGot = true;

		if(code != string.Empty && pwd != string.Empty)
		{
			ChallengeManager._instance.ChristmasLotteryCodeAndPwd = code + "_" + pwd;
		}

		UIManager.instance.EnterGameState(GameState.Lottery);
	}
}
