/*
 * Drives a shared NGUI interface by tracking show and hide requests per element and applying them
 * once per frame in LateUpdate, where elements fade in, fade out and are switched off. The same
 * per-frame pass also runs a queued achievement banner, refreshes the lives and tokens HUD,
 * toggles a connecting overlay and resets scroll panels. Ranking lists rebuilt by the list-filling
 * methods queue their draggable panels, and LateUpdate resets and clears that queue. The
 * refill-lives and buy-tokens dialogs share open flags and move the lives panel in depth, so their
 * open and close calls must stay paired. Start must run first to set the static instance and seed
 * the token counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIManager : ControlBase
{
    /// <summary>
    /// Assigned in Start, so the most recently started manager is the one returned.
    /// </summary>
    public static UIManager instance;

    public static GameState m_levelUpLastGameState = GameState.Null;

    /// <summary>
    /// Indexed through g_Globals.GetSuitIndex with a player's high-score suit when a per-level
    /// ranking is built.
    /// </summary>
    public Texture2D[] m_suitIcons;

    public int m_selSuit;

    // sounds
    public AudioClip m_sndScreenNext;
    public AudioClip m_sndScreenPrev;

    // speech bubble goes here
    public Transform m_speech1;
    public float m_speech1_timeIn;
    public float m_speech1_timeOut;

    /// <summary>
    /// Net show count per element: each show request adds one and each hide subtracts one, and only
    /// a positive total keeps the element visible. For example, two shows and one hide leave 1, so
    /// it stays on. Entries are never removed.
    /// </summary>
    private Dictionary<GameObject, int> m_elementsUI = new Dictionary<GameObject, int>();

    [HideInInspector]
    public ArrayList m_panelReset = new ArrayList();

    [HideInInspector]
    public float m_shareScoreOnConnect = -1;

    [HideInInspector]
    public float m_inviteFriendOnConnect = -1;

    /// <summary>
    /// Stays true from the moment a banner is shown until its fade tail ends, which blocks pulling
    /// the next achievement.
    /// </summary>
    private bool m_isAchievementBarVisible = false;
    private Achievement? m_newAchievement = null;
    /// <summary>
    /// Countdown from 2.5 s while a banner is up; a negative value means no banner is running.
    /// </summary>
    private float m_showAchievementBarTimer = -1;
    /// <summary>
    /// Delay of 0.5 s between picking an achievement and showing it; a negative value means no
    /// delay is pending.
    /// </summary>
    private float m_achievementBarTemp = -1;

    public Transform m_lifesPanel;
    public Transform m_tokensPanel;

    public Transform m_lifesCounter;
    public Transform m_lifesCounter2;
    public Transform m_tokensCounter;

    public Transform m_lifeTimer;
    public Transform m_lifeBarFull;
    public Transform m_lifeBarFill;

    public UIExpBar m_expBarNotification;
    [HideInInspector]
    public bool m_isExpBarNotificationVisible = false;

    public UILabel[] m_dialogRefillLivesTimers;

    /// <summary>
    /// Displayed token amount, eased toward the saved value each frame instead of jumping.
    /// </summary>
    private float m_tokensCounterValue;

    [HideInInspector]
    public bool m_isDialogRefillOpen = false;

    [HideInInspector]
    public bool m_isDialogBuyTokensOpen = false;

    [HideInInspector]
    public bool m_livesBarVisible = false;

    [HideInInspector]
    public bool m_needUpdateHUD = false;

    /// <summary>
    /// Set when lives are refilled while the lives bar is visible.
    /// </summary>
    [HideInInspector]
    public bool m_forceRestartLevel = false;

    [HideInInspector]
    public bool m_needConnectFBRankings = false;

    /// <summary>
    /// When true, closing the buy-tokens dialog reopens the refill-lives dialog.
    /// </summary>
    private bool m_needOpenRefillLivesDialog = false;

    public GameObject externalPurchasePanel;

    public  static string MonetaryUnit = "￥";

    /// <summary>
    /// Seeding the counter from the saved tokens makes the HUD start at the real value instead of
    /// animating up from zero.
    /// </summary>
    public virtual void Start ()
    {
        instance = this;

        GC.Collect();

        g_TexManager.Start(this);

        m_tokensCounterValue = g_SaveData.m_curPlayer.GetTokens();
    }

    public static void SetEnabledButtons(Transform target, bool enabled)
    {
        // Passing true includes inactive children, so buttons inside hidden dialogs are switched
        // as well.
        UIButton[] buttons = target.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            button.isEnabled = enabled;
        }
    }

    /// <summary>
    /// Takes a comma-separated name list with spaces stripped, so "A, B" becomes "A" and "B". Only
    /// the counters change here; UpdateVisibility applies them in the next LateUpdate. Names that
    /// are not found are logged and skipped.
    /// </summary>
    public void SetVisibility(string elems, bool visibility)
    {
        elems = elems.Replace(" ", string.Empty);
        string[] elementsArr = elems.Split(',');
        foreach (string name in elementsArr)
        {
            Transform element = FindTransform(name);
            GameObject elementObj = element != null ? element.gameObject : null;
            if (elementObj != null)
            {
                int v;
                // A missing key leaves v at 0, so a hide before any show stores -1, and that
                // element needs two shows to appear.
                m_elementsUI.TryGetValue(elementObj, out v);

                if (visibility)
                    v++;
                else
                    v--;

                m_elementsUI[elementObj] = v;
            }
            else
            {
                Console.LogError("Object "+ name + " not found!");
            }
        }
    }

    /// <summary>
    /// A positive count activates the element and starts every child fade-in. Otherwise it starts
    /// fade-outs and deactivates the element only after every FadeUI reports mode Null, so hiding
    /// can take several frames. Elements without FadeUI switch off at once.
    /// </summary>
    private void UpdateVisibility()
    {

        foreach (KeyValuePair<GameObject, int> kvp in m_elementsUI)
        {
            if (kvp.Value > 0)
            {
                NGUITools.SetActive(kvp.Key, true);

                FadeUI[] fadeElems = kvp.Key.GetComponentsInChildren<FadeUI>(true);
                foreach (FadeUI f in fadeElems)
                    f.FadeUI_In();
            }
            else if (kvp.Value <= 0)
            {
                FadeUI[] fadeElems = kvp.Key.GetComponentsInChildren<FadeUI>(true);
                if (fadeElems.Length > 0)
                {
                    bool isAllDone = true;
                    foreach (FadeUI f in fadeElems)
                    {
                        f.FadeUI_Out();

                        // FadeUI_Out is requested again each frame, and the element remains active
                        // until all fades have finished.
                        if (f.m_mode != FadeMode.Null)
                        {
                            isAllDone = false;
                        }
                    }

                    if (isAllDone)
                        NGUITools.SetActive(kvp.Key, false);
                }
                else
                {
                    NGUITools.SetActive(kvp.Key, false);
                }

            }
        }
    }

    /// <summary>
    /// A negative level ranks by total points and a level of 0 to 63 ranks by that level's high
    /// score. Level 64 or higher returns early with the list emptied and both outputs 0. Only
    /// Facebook-connected players qualify, and for a level they also need a positive high score and
    /// a suit other than 'N'.
    /// </summary>
    public void FillFacebookPlayersList(int level, GameObject listObj, GameObject tabPrefab, GameObject lastTabPrefab, out int myPos, out int totalFriends)
    {
        foreach (Transform elem in listObj.transform)
        {
            // Unity defers Destroy to the end of the frame, so old tabs are still children while
            // the new ones are added.
            Destroy(elem.gameObject);
        }

        myPos = 0;
        totalFriends = 0;

        if (level >= 64)
            return;

        int index = 0;
        List<PlayerSaveData> list = new List<PlayerSaveData>();
        foreach (PlayerSaveData player in g_SaveData.m_allPlayers)
            if (player.GetFacebook().IsConnected())
            {
                if (level < 0)
                {
                    list.Add(player);
                } else
                {
                    if (player.GetLevel(level).GetHighScore() > 0 && player.GetLevel(level).GetHighScoreSuit() != 'N')
                        list.Add(player);
                }
            }

        // Sorts in descending order. List.Sort is not stable, so tied players can come out in any
        // order.
        list.Sort(delegate(PlayerSaveData p1, PlayerSaveData p2)
        {
            if (level < 0)
            {
                if (p1.GetTotalPoints() > p2.GetTotalPoints())
                {
                    return -1;
                } else if (p1.GetTotalPoints() < p2.GetTotalPoints())
                {
                    return 1;
                } else
                {
                    return 0;
                }
            }else
            {
                if (p1.GetLevel(level).GetHighScore() > p2.GetLevel(level).GetHighScore())
                {
                    return -1;
                } else if (p1.GetLevel(level).GetHighScore() < p2.GetLevel(level).GetHighScore())
                {
                    return 1;
                } else
                {
                    return 0;
                }
            }
        }
        );

        foreach (PlayerSaveData player in list)
        {
            // Ranks start at 1 and ties still get distinct ranks: scores 900, 500 and 500 produce
            // ranks 1, 2 and 3.
            index++;

            Transform tab = NGUITools.AddChild(listObj, tabPrefab.gameObject).transform;
            tab.name = "RankingTab";
            // Ranked tabs are offset by -1 on z and the invite tab by +1, which places them at
            // different depths.
            tab.localPosition = new Vector3(tab.localPosition.x, tab.localPosition.y, tab.localPosition.z - 1.0f);
            UIRankingPlayer tabFB = tab.GetComponent<UIRankingPlayer>();
            // Passes the rank text and formatted points with the " \p" suffix. A suit icon is
            // passed only for per-level lists and is null for the overall ranking.
            tabFB.SetPlayerSaveData(player, index.ToString(), level<0 ? g_Misc.PointsToString(player.GetTotalPoints()) + " \\p" : g_Misc.PointsToString(player.GetLevel(level).GetHighScore()) + " \\p", level < 0 ? null : m_suitIcons[g_Globals.GetSuitIndex(player.GetLevel(level).GetHighScoreSuit())]);

            // Players are matched by key; myPos stays 0 if the current player did not qualify for
            // the list.
            if (player.GetPlayerKey() == g_SaveData.m_curPlayer.GetPlayerKey())
            {
                myPos = index;

                UISprite tabSprite = FindTransform("Tab", tab).GetComponent<UISprite>();
                tabSprite.spriteName = "TabRankingSelf";
            }
        }

        // Counts ranked players only; the invite tab added below is not included.
        totalFriends = index;

        // last tab
        Transform lastTab = NGUITools.AddChild(listObj, lastTabPrefab.gameObject).transform;
        lastTab.name = "B_InviteFriends";
        // Points the share button's message at this manager so its handler runs here.
        FindTransform("ButtonHighScoreShare", lastTab).GetComponent<UIButtonMessage>().target = gameObject;
        lastTab.localPosition = new Vector3(lastTab.localPosition.x, lastTab.localPosition.y, lastTab.localPosition.z + 1.0f);
        // The sticker offer is shown only while the player has invited fewer than 10 friends.
        NGUITools.SetActive(FindTransform("StickerOffer", lastTab).gameObject, g_SaveData.m_curPlayer.GetInvitedFriends() < 10);

        // The grid lays itself out later; the parent draggable panel is queued for LateUpdate to
        // reset.
        listObj.GetComponent<UIGrid>().repositionNow = true;
        m_panelReset.Add(listObj.transform.parent.GetComponent<UIDraggablePanel>());
    }

	/// <summary>
	/// Follows the same steps as FillFacebookPlayersList, but takes every Facebook-connected player
	/// with no level filter and no early return. Players are ranked by XP in descending order, and
	/// the level shown is GetPlayerLevel() plus 1, so a stored 4 appears as "5".
	/// </summary>
	public void FillTopFiriendsList(GameObject listObj, GameObject tabPrefab, GameObject lastTabPrefab, out int myPos, out int totalFriends)
    {
        foreach (Transform elem in listObj.transform)
            Destroy(elem.gameObject);

        myPos = 0;
        totalFriends = 0;

        int index = 0;
        List<PlayerSaveData> list = new List<PlayerSaveData>();
        foreach (PlayerSaveData player in g_SaveData.m_allPlayers)
            if (player.GetFacebook().IsConnected())
            {
                list.Add(player);
            }

        list.Sort(delegate(PlayerSaveData p1, PlayerSaveData p2) {

            if (p1.GetXP() > p2.GetXP()) {
                return -1;
            } else if (p1.GetXP() < p2.GetXP()) {
                return 1;
            } else {
                return 0;
            }
        }
        );

        foreach (PlayerSaveData player in list)
        {
            index++;

            Transform tab = NGUITools.AddChild(listObj, tabPrefab.gameObject).transform;
            tab.name = "TopFriendTab";
            tab.localPosition = new Vector3(tab.localPosition.x, tab.localPosition.y, tab.localPosition.z - 1.0f);
            UITopFriend tabFB = tab.GetComponent<UITopFriend>();
            tabFB.SetPlayerSaveData(player, index.ToString(), g_Misc.PointsToString(player.GetXP()) + " \\xp", (player.GetPlayerLevel() + 1).ToString());

            if (player.GetPlayerKey() == g_SaveData.m_curPlayer.GetPlayerKey())
            {
                myPos = index;

                UISprite tabSprite = FindTransform("Tab", tab).GetComponent<UISprite>();
                tabSprite.spriteName = "TabRankingSelf";
            }
        }

        totalFriends = index;

        // last tab
        Transform lastTab = NGUITools.AddChild(listObj, lastTabPrefab.gameObject).transform;
        lastTab.name = "B_InviteFriends";
        FindTransform("ButtonHighScoreShare", lastTab).GetComponent<UIButtonMessage>().target = gameObject;
        lastTab.localPosition = new Vector3(lastTab.localPosition.x, lastTab.localPosition.y, lastTab.localPosition.z + 1.0f);
        NGUITools.SetActive(FindTransform("StickerOffer", lastTab).gameObject, g_SaveData.m_curPlayer.GetInvitedFriends() < 10);

        listObj.GetComponent<UIGrid>().repositionNow = true;
        m_panelReset.Add(listObj.transform.parent.GetComponent<UIDraggablePanel>());
    }

    /// <summary>
    /// Text comes from localization keys built from the achievement name, such as "Achievement_X"
    /// and "Achievement_X_Desc". The index label shows the enum value plus 1. Starting the 2.5 s
    /// timer hands control to UpdateAchievements.
    /// </summary>
    private void ShowAchievementBar(Achievement? a)
    {
        SetVisibility("AchievementBar", true);

        Transform achievementBar = FindTransform("AchievementBar", transform);

        FindTransform("TextName", achievementBar).GetComponent<UILabel>().text = Localization.Localize("Achievement_" + a.ToString()) + " [A7F853](check)";
        FindTransform("TextDescription", achievementBar).GetComponent<UILabel>().text = Localization.Localize("Achievement_" + a.ToString() + "_Desc");
        // The explicit cast needs a value, which holds because this runs only after GetNextNew
        // returned a non-null achievement.
        FindTransform("Index", achievementBar).GetComponent<UILabel>().text = ((int)a + 1) + "";

        m_isShowingAchievementBar = true;
        m_isAchievementBarVisible = true;
        m_showAchievementBarTimer = 2.5f;

        AudioSource audio = FindTransform("Sound", achievementBar).GetComponent<AudioSource>();
        audio.Play();  
    }

    private void HideAchievementBar()
    {
        SetVisibility("AchievementBar", false);
        m_isShowingAchievementBar = false;
    }

    /// <summary>
    /// Sequence: an idle frame pulls the next new achievement and waits 0.5 s, then the banner
    /// shows with a 2.5 s timer. A hide is requested at 1.0 s remaining, giving about 1.5 s fully
    /// shown. Below 0 the achievement is marked as shown and the flags reset, so the next one can
    /// be pulled. Each achievement takes roughly 3 s.
    /// </summary>
    private void UpdateAchievements()
    {
        float dtime = Time.deltaTime;

        // The pending delay also blocks pulling, so the same achievement is not fetched twice
        // before it shows.
        if (!m_isAchievementBarVisible && m_achievementBarTemp < 0)
        {
            m_newAchievement = g_SaveData.m_curPlayer.GetAchievements().GetNextNew();
            if (m_newAchievement != null)
            {
                m_achievementBarTemp = 0.5f;
            }
        }

        if (m_achievementBarTemp >= 0)
        {
            m_achievementBarTemp = m_achievementBarTemp - dtime;
            if (m_achievementBarTemp < 0)
            {
                ShowAchievementBar(m_newAchievement);
            }
        }

        if (m_showAchievementBarTimer >= 0)
        {
            m_showAchievementBarTimer = m_showAchievementBarTimer - dtime;

            // The flag makes sure the hide is requested only once, keeping the visibility counter
            // balanced with the single show.
            if (m_showAchievementBarTimer <= 1.0f)
            {
                if (m_isShowingAchievementBar)
                    HideAchievementBar();
            }

            if (m_showAchievementBarTimer < 0)
            {
                // The cast is valid because this timer only starts in ShowAchievementBar, after
                // m_newAchievement was set.
                g_SaveData.m_curPlayer.GetAchievements().MarkAsShown((Achievement)m_newAchievement);
                m_newAchievement = null;
                m_isAchievementBarVisible = false;
            }
        }
    }

    /// <summary>
    /// Visibility is applied first, so show and hide calls made during this frame's Update take
    /// effect in the same frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        UpdateVisibility();
        UpdateAchievements();
        // The HUD refresh needs both panels assigned; scenes without them skip it.
        if (m_lifesPanel != null && m_tokensPanel != null)
        {
            UpdateLifesPanel();
        }

        if (m_expBarNotification != null)
        {
            // The notification bar raises a one-shot flag, and each raise flips its visibility
            // once.
            if (m_expBarNotification.m_updateVisibility)
            {
                m_expBarNotification.m_updateVisibility = false;
                m_isExpBarNotificationVisible = !m_isExpBarNotificationVisible;
                SetExpBarNotificationVisible(m_isExpBarNotificationVisible);
            }
        }

        // The connecting overlay stays on while a sticker pack open or a sticker swap is in
        // progress.
        if ((SyncGame.m_stickerPackOpenStatus == StickerPackOpenStatus.Working) ||
            (SyncGame.m_stickerSwapStatus == SyncGame.StickerSwapStatus.Working))
        {
            Transform overlay = FindTransform("ConnectingOverlay", transform);
            if (!overlay.gameObject.activeSelf)
                NGUITools.SetActive(overlay.gameObject, true);
        }
        else
        {
            Transform overlay = FindTransform("ConnectingOverlay", transform);
            if (overlay != null && overlay.gameObject.activeSelf)
                NGUITools.SetActive(overlay.gameObject, false);
        }

        // Runs after the lists have been filled this frame, so the panels scroll back to the start
        // of the new content.
        for (int i = 0; i < m_panelReset.Count; i++)
        {
            ((UIDraggablePanel)m_panelReset[i]).ResetPosition();
        }
        m_panelReset.Clear();

        g_TexManager.Update();
    }

    bool m_isShowingAchievementBar = false;

    public void SetExpBarNotificationVisible(bool visible)
    {
        SetVisibility("NotificationBarXP", visible);
    }

    /// <summary>
    /// The token label shows the truncated eased value. Interpolation stops once that integer
    /// equals the saved tokens. The life timer and the full bar are mutually exclusive, depending
    /// on whether lives are at the maximum.
    /// </summary>
    private void UpdateLifesPanel()
    {
        int tokens = g_SaveData.m_curPlayer.GetTokens();

        m_lifesCounter.GetComponent<UILabel>().text = g_SaveData.m_game.GetLives().ToString();

        if (m_lifesCounter2 != null)
        {
            m_lifesCounter2.GetComponent<UILabel>().text = g_SaveData.m_game.GetLives().ToString();
        }

        if ((int)m_tokensCounterValue != tokens)
        {
            m_tokensCounterValue = g_Misc.InterpolPoints(m_tokensCounterValue, tokens, 8.0f, SaveGame.m_realtimeDeltatime, 1);
        } 
        m_tokensCounter.GetComponent<UILabel>().text = ((int)m_tokensCounterValue) + string.Empty;

        bool isMaxLives = g_SaveData.m_game.GetLives() == g_Globals.MaxLives();
        NGUITools.SetActive(m_lifeTimer.gameObject, !isMaxLives);
        NGUITools.SetActive(m_lifeBarFull.gameObject, isMaxLives);

        int min, secs;
        // The timer text and the dialog labels update only when not at max lives and
        // GetNextLifeTime reports success; otherwise they keep their last text.
        if (!isMaxLives && g_SaveData.m_game.GetNextLifeTime(out min, out secs))
        {
            m_lifeTimer.GetComponent<UILabel>().text = string.Format("{0:D2}:{1:D2}", min, secs);

            if (m_dialogRefillLivesTimers != null)
            {
                foreach (UILabel label in m_dialogRefillLivesTimers)
                {
                    label.text = string.Format(Localization.Localize("RefillLives_Text"), min, secs);
                }
            }
        }

        // Remaining seconds are capped at 900. For example, 300 s left gives a fill of 1 -
        // 300/900, about 0.67; 900 s or more gives 0.
        float sec = Mathf.Min(g_SaveData.m_game.GetNextLifeTotalSeconds(), 15 * 60);
        m_lifeBarFill.GetComponent<UISprite>().fillAmount = 1.0f - sec / (15 * 60);
    }


    public void ButtonMapPurchaseTokens()
    {
        UIStoreManager.instance.Show(StoreType.Diamond);
    }

    /// <summary>
    /// The open flag guard keeps a second close from subtracting from the visibility counter again.
    /// </summary>
    public void ButtonCloseDialogBuyTokens()
    {
        if (!m_isDialogBuyTokensOpen)
            return;

        SetVisibility("DialogBuyTokens", false);
        m_isDialogBuyTokensOpen = false;

        if (m_needOpenRefillLivesDialog)
        {
             m_needOpenRefillLivesDialog = false;
             ButtonMapRefillLives();
        }
    }

    /// <summary>
    /// Acts as a toggle: if the refill dialog is already open this call closes it. Opening it
    /// closes the buy-tokens dialog, shows the reset cost, moves the lives panel 500 back in z, and
    /// pauses main-menu audio. ButtonCloseDialogRefillLives undoes the move and the audio pause.
    /// </summary>
    public void ButtonMapRefillLives()
    {
        if (m_isDialogRefillOpen)
        {
            ButtonCloseDialogRefillLives();
            return;
        }

        m_isDialogRefillOpen = true;
        m_needOpenRefillLivesDialog = false;

        if (m_isDialogBuyTokensOpen)
        {
            ButtonCloseDialogBuyTokens();
        }

        SetRefillLivesUI();

        SetVisibility("DialogRefillLives", true);
		Transform dialog = FindTransform("DialogRefillLives", base.transform);
        FindTransform("LabelCount", dialog).GetComponent<UILabel>().text = PlayerDiamondManager.Instance.ResetHeartsCost.ToString();

        // This z shift must be matched exactly once by the +500 on close, or the panel drifts by
        // 500 per unmatched open.
        Vector3 pos = m_lifesPanel.localPosition;
        pos.z -= 500;
        m_lifesPanel.localPosition = pos;

        if (Application.loadedLevelName == "MainMenu")
        {
            UIManagerMain.Instance.AudioPause();
        }
    }
    /// <summary>
    /// Hides the free-life button and sets the popup background's y scale to 1050, on every open.
    /// </summary>
    public void SetRefillLivesUI()
    {
        Transform root = FindTransform("DialogRefillLives", base.transform);
        Transform btn = FindTransform("FreeLifeButton", root);
        Transform bg = FindTransform("PopupBackground", root);
        bg.localScale = new Vector3(bg.localScale.x, 1050, bg.localScale.z);

        btn.gameObject.SetActive(false);
    }
    /// <summary>
    /// The guard on the open flag keeps the +500 shift from being applied twice.
    /// </summary>
    public void ButtonCloseDialogRefillLives()
    {
        if (!m_isDialogRefillOpen)
            return;

        SetVisibility("DialogRefillLives", false);
        m_isDialogRefillOpen = false;

        Vector3 pos = m_lifesPanel.localPosition;
        pos.z += 500;
        m_lifesPanel.localPosition = pos;

        if (Application.loadedLevelName == "MainMenu")
        {
            UIManagerMain.Instance.AudioPlay();
        }
    }

    void ButtonDialogRefillLivesWatchVideo()
    {
    }

    /// <summary>
    /// If tokens cannot pay for the restore, the diamond store opens and the dialog stays open. On
    /// success the dialog closes, and m_forceRestartLevel is raised when the lives bar was visible.
    /// </summary>
    void ButtonDialogRefillLivesRefill()
    {
        if (!g_SaveData.m_curPlayer.UseTokensForRestore())
        {
            ButtonMapPurchaseTokens();
        }
        else
        {
            if (m_livesBarVisible)
                m_forceRestartLevel = true;

            ButtonCloseDialogRefillLives();
        }
    }

    /// <summary>
    /// Returns when there is no change, so repeated calls never push the LivesBar counter beyond
    /// one show or one hide.
    /// </summary>
    public void SetVisibleLivesBar(bool v)
    {
        if (m_livesBarVisible == v)
            return;

        SetVisibility("LivesBar", v);
        m_livesBarVisible = v;
    }

    void ButtonDialogBuyTokensPurchase01()
    {
        BuyPotionsPurchase(0);
    }

    void ButtonDialogBuyTokensPurchase02()
    {
        BuyPotionsPurchase(1);
    }

    void ButtonDialogBuyTokensPurchase03()
    {
        BuyPotionsPurchase(2);
    }

    void ButtonDialogBuyTokensPurchase04()
    {
        BuyPotionsPurchase(3);
    }

    void ButtonDialogBuyTokensPurchase05()
    {
        BuyPotionsPurchase(4);
    }

    /// <summary>
    /// Indices 0 to 4 from the five purchase buttons select an entry in DiamondPriceList, whose Key
    /// is passed to Purchase.
    /// </summary>
    void BuyPotionsPurchase(int index)
    {
       ExternalSDKTools.getInstance().Purchase(PlayerDiamondManager.Instance.DiamondPriceList[index].Key, 0, 0);
    }


    /// <summary>
    /// A new error is ignored while the dialog is already active, so the first message stays on
    /// screen. Buttons are re-enabled here because closing the dialog disables them.
    /// </summary>
    public void ShowDialogError(string title, string msg)
    {
        Transform dialog = FindTransform("DialogError", transform);
        
        if (!dialog.gameObject.activeSelf)
        {
            SetEnabledButtons(dialog, true);
            FindTransform("LabelTitle", dialog).GetComponent<UILabel>().text = title;
            FindTransform("LabelText", dialog).GetComponent<UILabel>().text = msg;

            SetVisibility("DialogError", true);
        }
    }

    /// <summary>
    /// Buttons are disabled before the fade-out starts, since the dialog stays active and clickable
    /// until its fades finish.
    /// </summary>
    void ButtonCloseDialogError()
    {
        SetEnabledButtons(FindTransform("DialogError", transform), false);
        SetVisibility("DialogError", false);
    }

    /// <summary>
    /// Toggles between normal speed and 0.1; when time is paused at 0 it does nothing.
    /// </summary>
    void OnCheatCodeSL()
    {
        if (Time.timeScale > 0)
        {
            if (Time.timeScale != 1.0f)
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                Time.timeScale = 0.1f;
            }
        }
    }

    /// <summary>
    /// Saves the wiped data and then loads scene index 1.
    /// </summary>
    public void OnCheatCodeResetSave()
    {
        g_SaveData.ResetSave();
        g_SaveData.Save();

        Application.LoadLevel(1);
    }

    void OnCheatCodeResetProfile()
    {
        g_SaveData.m_curPlayer.Reset();
        g_SaveData.Save();

        Application.LoadLevel(1);
    }

    public void OnCheatCodeUnlockAll()
    {
        g_SaveData.m_curPlayer.UnlockAllLevels();
        g_SaveData.Save();
    }

    public void OnCheatCodeAch()
    {
        // Random.Range with integers excludes the upper bound, so this picks from 0 to 58.
        int incho = UnityEngine.Random.Range(0, 59);
        if (!g_SaveData.m_curPlayer.GetAchievements().IsUnlocked((Achievement)incho))
        {
            g_SaveData.m_curPlayer.GetAchievements().New((Achievement)incho, false);
        }

        g_SaveData.Save();
    }

    public void OnCheatCodeRA()
    {
        g_SaveData.m_curPlayer.GetAchievements().ResetAchievements();
        g_SaveData.Save();
    }
	
	/// <summary>
	/// Empty virtual hooks; with no override, calling either one has no effect.
	/// </summary>
	public virtual void EnterGameState(GameState newState)
	{
	}

    public virtual void SetVisibleTitle(bool bl)
    {
    }
}
