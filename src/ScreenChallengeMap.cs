/*
 * Drives the challenge map screen. On enable it sets up the reward and lottery buttons, then the
 * gift button, then the map view. In Christmas mode it shows a fixed map (challenge data 2, world
 * 5) whose label reflects the stars taken, and it unlocks the reward and lottery buttons at 24
 * stars. Otherwise it shows the map at the static mapIndex, which ChallengeList turns into a data
 * index, either locked or with its level buttons. Portrait buttons, the previous and next buttons
 * and the grid's centering callback all change mapIndex and then call Refresh. The lottery goes
 * through a network check, a server coroutine, and LotterySuccessCallBack, which records the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ScreenChallengeMap : MonoBehaviour {

    /// <summary>
    /// Holds the last awakened screen; the button handlers refresh through it.
    /// </summary>
    public static ScreenChallengeMap instance = null;

    public UILabel nameLabel;

    public ChallengeButtonLevel[] challengeButtonLevels;
	public GameObject christmasBtn;

    public GameObject panelLevelList;

    public GameObject panelLocked;
    public UILabel LockedDesLabel;

    public UICenterOnChild m_challengeMapTextureCenter;
    public UIGrid m_challengeMapTextureGrid;
    public GameObject preMapBtn;
    public GameObject nextMapBtn;

    public GameObject panelChristmasTexture;
    public GameObject panelNormalTexture;

    /// <summary>
    /// Static, so the selected map stays the same when the screen is recreated.
    /// </summary>
    public static int mapIndex = 0;

    public GameObject starReward;

    /// <summary>
    /// Centering callbacks that arrive in the first second after Awake are ignored and leave
    /// mapIndex unchanged.
    /// </summary>
    private bool gridCallEnable = false;

    public GameObject btnGetReward;
    public GameObject btnLottery;

    void Awake() {

        instance = this;

        gridCallEnable = false;

        StartCoroutine(SetGridCallEnable());
    }

    IEnumerator SetGridCallEnable() {
        yield return new WaitForSeconds(1f);
        gridCallEnable = true;
    }

	public void RefreshChristmasGiftBtn()
	{
		// The gift button shows only in Christmas mode while the dragon gift has not been bought.
		bool isAct= ChallengeManager.challengeType == ChallengeType.Christmas && (!ChallengeManager._instance.HasBuyDragonGift);
		christmasBtn.SetActive (isAct);
	}

    //圣诞抽奖活动，判断获奖、抽奖按钮的显示和可用状态
    private void SetGetRewardAndLotteryBtn()
    {
        if (ChallengeManager.challengeType == ChallengeType.Christmas)
        {
            // Both buttons stay hidden until 24 stars are taken in challenge data 2.
            int total = ChallengeManager._instance.GetTotalStarsTakenCount(2);
            if (total < 24)
            {
                btnGetReward.SetActive(false);
                btnLottery.SetActive(false);
            }
            else
            {
                btnGetReward.SetActive(true);
                btnLottery.SetActive(true);

                // When claimed, the collider is off, the background is grey, the label is centred
                // and the diamond icon is hidden. When unclaimed, the button is clickable and
                // blue, and the label moves 40 left to make room for the icon.
                if (ChallengeManager._instance.IsChristmasDiamondHasGot)
                {
                    btnGetReward.GetComponent<BoxCollider>().enabled = false;
                    btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().color = new Vector4(0.55f, 0.55f, 0.55f, 1.0f);
                    btnGetReward.transform.FindChild("Label").GetComponent<UILabel>().text = "已领取";
                    Vector3 pos = btnGetReward.transform.FindChild("Label").transform.localPosition;
                    pos.x = 0.0f;
                    btnGetReward.transform.FindChild("Label").transform.localPosition = pos;
                    btnGetReward.transform.FindChild("BackgroundDiamond").gameObject.SetActive(false);
                }
                else
                {
                    btnGetReward.GetComponent<BoxCollider>().enabled = true;
                    btnGetReward.transform.FindChild("Background").GetComponent<UISprite>().color = new Vector4(0.2f, 0.55f, 1.0f, 1.0f);
                    btnGetReward.transform.FindChild("Label").GetComponent<UILabel>().text = "领取";
                    Vector3 pos = btnGetReward.transform.FindChild("Label").transform.localPosition;
                    pos.x = -40f;
                    btnGetReward.transform.FindChild("Label").transform.localPosition = pos;
                    btnGetReward.transform.FindChild("BackgroundDiamond").gameObject.SetActive(true);
                }

                if (ChallengeManager._instance.IsChristmasLotteryHasGot)
                {
                    // After a draw, the button stays clickable only if a code was stored, so it
                    // can be reopened to view it.
                    if (ChallengeManager._instance.ChristmasLotteryCodeAndPwd != string.Empty)
                    {
                        btnLottery.GetComponent<BoxCollider>().enabled = true;
                        btnLottery.transform.FindChild("Label").GetComponent<UILabel>().text = "查看奖励";
                    }
                    else
                    {
                        btnLottery.GetComponent<BoxCollider>().enabled = false;
                        btnLottery.transform.FindChild("Label").GetComponent<UILabel>().text = "已抽奖";
                    }

                    Vector3 pos = btnLottery.transform.FindChild("Label").transform.localPosition;
                    pos.x = 0f;
                    btnLottery.transform.FindChild("Label").transform.localPosition = pos;
                    btnLottery.transform.FindChild("BackgroundLottery").gameObject.SetActive(false);
                }
                else
                {
                    // This branch leaves the collider's enabled state as it was.
                    btnLottery.transform.FindChild("Label").GetComponent<UILabel>().text = "抽奖";
                    Vector3 pos = btnLottery.transform.FindChild("Label").transform.localPosition;
                    pos.x = -40f;
                    btnLottery.transform.FindChild("Label").transform.localPosition = pos;
                    btnLottery.transform.FindChild("BackgroundLottery").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            btnGetReward.SetActive(false);
            btnLottery.SetActive(false);
        }
    }

    void OnEnable() {
        SetGetRewardAndLotteryBtn();
		RefreshChristmasGiftBtn ();
        Refresh();
    }

    public void Refresh() {

        // Both texture panels are switched off first, so exactly one ends up visible.
        panelChristmasTexture.SetActive(false);
        panelNormalTexture.SetActive(false);

        starReward.SetActive(ChallengeManager.challengeType == ChallengeType.Christmas);

        if (ChallengeManager.challengeType == ChallengeType.Christmas)
        {
            panelChristmasTexture.SetActive(true);

            g_AllWorlds.SetSelWorldNum(5);

            // There is no map paging in Christmas mode.
            preMapBtn.SetActive(false);
            nextMapBtn.SetActive(false);

            ChallengeData paramData = ChallengeManager._instance.m_ChallengeDatas[2];

			int param = ChallengeManager._instance.GetTotalStarsTakenCount(2);
			// At 24 or more stars the completion text is shown; below that the text takes the
			// stars taken so far.
			nameLabel.text = param >= 24 ? LanguageConfigManager.Instance.getLanguage("LC_00475"): LanguageConfigManager.Instance.getLanguage ("winterActivity_004",param);
            panelLocked.SetActive(false);
            panelLevelList.SetActive(true);

            for (int i = 0; i < challengeButtonLevels.Length; i += 1)
            {
                challengeButtonLevels[i].Refresh();
            }

            return;
        }
        else
        {
            panelNormalTexture.SetActive(true);

            // Example: if mapIndexDataIndex[1] is 3, then grid child 1 is centred, world 4 is
            // selected and data entry 3 is read.
            int dataIndex = (int)ChallengeList.instance.mapIndexDataIndex[mapIndex];//根据地图索引返回数据索引，支持不顺序

            m_challengeMapTextureCenter.CenterOn(m_challengeMapTextureGrid.transform.GetChild(mapIndex));

            g_AllWorlds.SetSelWorldNum(dataIndex + 1);

            preMapBtn.SetActive(mapIndex > 0);
            // The next button hides at the last grid position, and the previous button hides at 0.
            nextMapBtn.SetActive(mapIndex < ChallengeList.instance.mapIndexDataIndex.Count - 1);

            ChallengeData paramData = ChallengeManager._instance.m_ChallengeDatas[dataIndex];

            nameLabel.text = paramData.name;

            // State 0 and state 1 both lock the map with different texts; any other state shows
            // the levels.
            int mapState = ChallengeManager._instance.GetState(dataIndex, paramData.state);

            if (0 == mapState)
            {
                panelLocked.SetActive(true);
                panelLevelList.SetActive(false);
                LockedDesLabel.text = "Comming Soon...";
            }
            else if (1 == mapState)
            {
                panelLocked.SetActive(true);
                panelLevelList.SetActive(false);
                LockedDesLabel.text = paramData.des1;
            }
            else
            {
                panelLocked.SetActive(false);
                panelLevelList.SetActive(true);

                for (int i = 0; i < challengeButtonLevels.Length; i += 1)
                {
                    challengeButtonLevels[i].Refresh();
                }
            }
        }
    }

    void ButtonChallengesPortrait(GameObject sender) {
        // Takes the part of the parent's name after the first underscore: a parent named X_3 gives
        // 3. Convert.ToInt32 throws if that part is not a number.
        mapIndex = Convert.ToInt32(sender.transform.parent.name.Split('_')[1]);
        instance.Refresh();
    }

    void ButtonChallengesMapPre() {
        if (mapIndex > 0)
        {
            mapIndex--;
            instance.Refresh();
        }

    }

    void ButtonChallengesMapNext() {
        // The upper bound is the number of challenge data entries.
        if (mapIndex < ChallengeManager._instance.m_ChallengeDatas.Count - 1)
        {
            mapIndex++;
            instance.Refresh();
        }
    }

    void ChallengeTextureCallback()
    {
        if (!gridCallEnable)
        {
            return;
        }

        // Reads the index from the centred grid child's name, in the same way as the portrait
        // buttons.
        mapIndex = Convert.ToInt32(m_challengeMapTextureCenter.centeredObject.name.Split('_')[1]);

        if (instance != null)
        {
            instance.Refresh();
        }
    }

    public void ButtonGetReward()
    {
        // Once the flag is set, the refresh below disables this button's collider.
        PlayerDiamondManager.Instance.AddDiamond(100);
        ChallengeManager._instance.IsChristmasDiamondHasGot = true;

        SetGetRewardAndLotteryBtn();
    }

    public void ButtonLottery()
    {
        // If the draw is already done, this only reopens the lottery screen.
        if (ChallengeManager._instance.IsChristmasLotteryHasGot)
        {
            UIManager.instance.EnterGameState(GameState.Lottery);
        }
        else
        {
            // Without a network connection, no request is made and the network check screen opens.
            if (!ExternalSDKTools.getInstance().CheckNetwork())
            {
                UIManager.instance.EnterGameState(GameState.CheckNet);
                return;
            }

            string playerInfo = ExternalSDKTools.getInstance().GetLotteryInfo();

            // The request runs as a coroutine on this component, so deactivating this object stops
            // it.
            StartCoroutine(ClientAndSerManager.instance.Lottery(playerInfo));
        }
    }

    public void LotterySuccessCallBack(string code = "", string pwd = "")
    {

        ChallengeManager._instance.IsChristmasLotteryHasGot = true;

        // A code is stored only when both parts are non-empty, joined with an underscore: "A" and
        // "B" become "A_B". A stored code is what keeps the lottery button clickable.
        if (code != string.Empty && pwd != string.Empty)
        {
            ChallengeManager._instance.ChristmasLotteryCodeAndPwd = code + "_" + pwd;
        }


        // The lottery screen opens whether or not a code came back.
        UIManager.instance.EnterGameState(GameState.Lottery);
    }

}
