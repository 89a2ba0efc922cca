/*
 * Drives an experience bar that works in one of two modes, chosen per instance by m_expBarType. In
 * Notification mode, GiveXP adds XP to the current player and sets target values. Each Update then
 * eases the shown XP number and fill toward those targets, runs a close timer, and raises
 * m_updateVisibility for other code to read. In Static mode, each Update refreshes the bar, labels
 * and unread-achievement counter from save data, and the SetVisible methods switch groups of
 * buttons for the start, map and endless screens. Update also swaps the portrait between the
 * Facebook picture and its first texture as the connection state changes.
 */
using UnityEngine;

public enum ExpBarType
{
    Notification = 1,
    Static = 0
} ;

public class UIExpBar : MonoBehaviour
{
    public ExpBarType m_expBarType = ExpBarType.Notification;

    [HideInInspector]
    public bool m_updateVisibility;

    public AudioClip m_sndExpCount;

    public Transform BackTran;

    // The ExpBar stuff
    public Transform m_barPanel;
    public UITexture m_fbPortrait;
    public UISprite m_expBarSprite;
    public UILabel m_expLabel;
    public UILabel m_levelLabel;
    public GameObject m_loadingFX;
    public AudioClip m_sndGivePoints;
    public AudioClip m_sndLevelUp;

    // Init State only
    public UILabel m_startPlayerLabel;
    public Transform m_startRankingButton;
    public Transform m_startLevelUpButton;
    public UILabel m_startLevelUpLabel;

    // Endless State only
    public Transform m_mapReturnButton;
    public Transform m_mapAchievementsButton;
    public Transform m_counterAchievementsPanel;
    public UILabel m_counterAchievementsLabel;

    // LevelUp stuff
    public Transform m_levelUpParticles;
    [HideInInspector]
    public bool m_playLevelUpParticles;
    /// <summary>
    /// Starts below the zero target, so in Notification mode the first Update takes the easing
    /// branch rather than the equality branch.
    /// </summary>
    private float m_expValue = -1.0f;
    /// <summary>
    /// A negative value means no countdown is running, because UpdateExpBar only counts down while
    /// this is zero or more.
    /// </summary>
    private float m_closeTimer = -1.0f;

    public Transform m_xpFeedback;

    [HideInInspector]
    public bool m_barNotConnectedVisible;
    private bool m_gotFbPicture;

    private float m_targetExpValue;
    private float m_targetFill;

    /// <summary>
    /// Filled on the first frame where it is null and a portrait exists, so it holds the portrait's
    /// starting texture; it is restored when Facebook disconnects.
    /// </summary>
    Texture m_defaultPortrait;

    void Update()
    {
        if (m_defaultPortrait == null && m_fbPortrait != null)
        {
           m_defaultPortrait = m_fbPortrait.mainTexture;
        }

        float dt = Time.deltaTime;

        UpdateExpBar(dt);

        if (!m_gotFbPicture)
        {
            // While connected, this retries every frame until a picture texture comes back, and
            // the loading effect stays shown until then.
            if (g_SaveData.m_curPlayer.GetFacebook().IsConnected())
            {
                Texture2D tex = g_SaveData.m_curPlayer.GetFacebook().GetPictureTex2D();
                m_gotFbPicture = (tex != null);

                if(m_gotFbPicture)
                    m_fbPortrait.mainTexture = g_SaveData.m_curPlayer.GetFacebook().GetPictureTex2D();

                if(m_loadingFX != null)
                    NGUITools.SetActive(m_loadingFX, !m_gotFbPicture);
            }
        }
        else
        {
            // On disconnect the flag clears, so a later reconnect fetches the picture again.
            if (!g_SaveData.m_curPlayer.GetFacebook().IsConnected())
            {
                m_gotFbPicture = false;
                m_fbPortrait.mainTexture = m_defaultPortrait;
            }
        }


    }

    private void UpdateExpBar(float dt)
    {
        switch (m_expBarType)
        {
            case ExpBarType.Notification:
            {
                // Example: GiveXP with a shown value of 100 and 50 XP sets the target to 150, and
                // the value and fill are eased toward it over the following frames.
                if (m_targetExpValue > m_expValue)
                {
                    m_expValue = g_Misc.InterpolPoints(m_expValue, m_targetExpValue, 8, dt, 1);
                    m_expBarSprite.fillAmount = g_Misc.InterpolReal(m_expBarSprite.fillAmount, m_targetFill, 4, dt);
                    m_expLabel.text = g_Misc.PointsToString((int)m_expValue) + " \\xp";
                }
                else if(m_targetExpValue == m_expValue)
                {
                    // Resetting the target to 0 leaves it below the shown value, so neither branch
                    // runs again until GiveXP sets a new target; this block therefore fires once
                    // per award.
                    m_targetExpValue = 0;
                    m_targetFill = 0;

                    if (!m_playLevelUpParticles)
                    {
                        // A plain award holds the bar for one second before closing; a level-up
                        // holds it for two while the sound, particles and alpha tween play.
                        m_closeTimer = 1.0f;
                    }
                    else
                    {
                        if(m_sndLevelUp)
                            SoundMan.Play(m_sndLevelUp, transform.position);
                        m_closeTimer = 2.0f;
                        m_levelUpParticles.particleSystem.Play();
                        TweenAlpha ta = m_expBarSprite.GetComponent<TweenAlpha>();
                        ta.Reset();
                        ta.Play();
                    }
                }

                // Once the timer drops below zero, it stays negative and stops counting. The
                // target check keeps the bar open if GiveXP set a new target during the countdown.
                if (m_closeTimer >= 0)
                {
                    m_closeTimer -= dt;
                    if (m_closeTimer < 0 && m_targetExpValue <= 0)
                        m_updateVisibility = true;
                }
            }
            break;
            case ExpBarType.Static:
            {
                // Static bars are refreshed from save data every frame rather than animated.
                UpdateExpBarStuff();

                // The counter is left alone while the offline layout from SetVisibleStartStuff is
                // shown.
                if (!m_barNotConnectedVisible)
                {
                    int achieveCount = g_SaveData.m_curPlayer.GetAchievements().GetUnreadAchievementList().Count;
                    if (achieveCount > 0)
                    {
                        // In endless mode the counter stays hidden even when there are unread
                        // achievements.
                        if (UIManagerMain.Instance != null && UIManagerMain.Instance.m_state == GameState.EndlessMode)
                            NGUITools.SetActive(m_counterAchievementsPanel.gameObject, false);
                        else
                        {
                            m_counterAchievementsLabel.text = achieveCount.ToString();
                            NGUITools.SetActive(m_counterAchievementsPanel.gameObject, true);
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(m_counterAchievementsPanel.gameObject, false);
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Sets the bar directly to the saved values with no easing. GiveXP calls this before adding
    /// XP, so m_expValue holds the old total as the start of the animation.
    /// </summary>
    public void UpdateExpBarStuff()
    {
        m_expValue = g_SaveData.m_curPlayer.GetXP();
        m_expLabel.text = g_Misc.PointsToString((int)m_expValue) + " \\xp";
        // The stored level is shown plus one, so a stored 0 reads as 1.
        m_levelLabel.text = (g_SaveData.m_curPlayer.GetPlayerLevel()+1).ToString();
        m_expBarSprite.fillAmount = g_SaveData.m_curPlayer.GetAmountToNextPlayerLevelUp();

        if (m_expBarType == ExpBarType.Static)
        {
            m_startPlayerLabel.text = string.Format(Localization.Localize("XPBar_WelcomeBack"), (g_SaveData.m_curPlayer.GetFacebook().IsConnected() ? g_SaveData.m_curPlayer.GetFacebook().GetName() : Localization.Localize("XPBar_WelcomeBack_Offline")));
        }
    }

    public void SetVisibleExpBar(bool visible)
    {
        if(m_barPanel != null)
           NGUITools.SetActive(m_barPanel.gameObject, visible);
    }

    public void SetVisibleEndlessStuff(bool visible)
    {
        if (m_expBarType == ExpBarType.Static)
        {
            if (m_startPlayerLabel != null)
                NGUITools.SetActive(m_startPlayerLabel.transform.parent.gameObject, visible);

            // When visible, exactly one of the level-up button and the bar is shown: a pending
            // level-up replaces the bar.
            bool levelUpAvail = g_SaveData.m_curPlayer.PlayerLevelUpAvail();
            SetVisibleLevelUpButton(visible && levelUpAvail);
            SetVisibleExpBar(visible && !levelUpAvail);

            if (m_mapReturnButton != null)
                NGUITools.SetActive(m_mapReturnButton.gameObject, visible);

            // In endless mode the achievements button and its counter are hidden whatever the
            // visible argument is.
            if (m_mapAchievementsButton != null)
            {
                NGUITools.SetActive(m_counterAchievementsPanel.gameObject, false);
                NGUITools.SetActive(m_mapAchievementsButton.gameObject, false);
            }
        }
    }

    public void SetVisibleMapStuff(bool visible)
    {
        if (m_expBarType == ExpBarType.Static)
        {
            bool levelUpAvail = g_SaveData.m_curPlayer.PlayerLevelUpAvail();
            SetVisibleLevelUpButton(visible && levelUpAvail);
            SetVisibleExpBar(visible && !levelUpAvail);

            if (m_mapReturnButton != null)
                NGUITools.SetActive(m_mapReturnButton.gameObject, visible);

            if (m_mapAchievementsButton != null)
            {
                // The counter panel depends only on achievement progress, not on the visible
                // argument, while the button needs both.
                NGUITools.SetActive(m_counterAchievementsPanel.gameObject, g_SaveData.m_curPlayer.GetAchievements().GetCompletedPercent() > 0);
                NGUITools.SetActive(m_mapAchievementsButton.gameObject, visible && g_SaveData.m_curPlayer.GetAchievements().GetCompletedPercent() > 0);
            }
        }
    }

    public void SetVisibleStartStuff(bool visible)
    {
        if (m_expBarType == ExpBarType.Static)
        {
            if (m_startPlayerLabel != null)
                NGUITools.SetActive(m_startPlayerLabel.transform.parent.gameObject, visible);

            // Offline, the bar, level-up, ranking and achievement widgets are all hidden.
            // m_barNotConnectedVisible then stops UpdateExpBar from showing the counter again.
            if (g_SaveData.m_curPlayer.GetFacebook().IsConnected())
            {
                bool levelUpAvail = g_SaveData.m_curPlayer.PlayerLevelUpAvail();
                m_barNotConnectedVisible = false;
                SetVisibleLevelUpButton(visible && levelUpAvail);
                SetVisibleExpBar(visible && !levelUpAvail);

                if (m_startRankingButton != null)
                    NGUITools.SetActive(m_startRankingButton.gameObject, visible);

                if (m_mapAchievementsButton != null)
                    NGUITools.SetActive(m_mapAchievementsButton.gameObject, visible && g_SaveData.m_curPlayer.GetAchievements().GetCompletedPercent() > 0);
            }
            else
            {
                m_barNotConnectedVisible = visible;
                SetVisibleLevelUpButton(false);
                SetVisibleExpBar(false);

                if(BackTran!=null)
                    BackTran.gameObject.SetActive(false);

                if (m_startRankingButton != null)
                    NGUITools.SetActive(m_startRankingButton.gameObject, false);

                if (m_mapAchievementsButton != null)
                    NGUITools.SetActive(m_mapAchievementsButton.gameObject, false);

                if (m_counterAchievementsPanel != null)
                    NGUITools.SetActive(m_counterAchievementsPanel.gameObject, false);
            }
        }
    }

    public void SetVisibleLevelUpButton(bool visible)
    {
       if (m_expBarType == ExpBarType.Static && m_startLevelUpButton!=null)
       {
            NGUITools.SetActive(m_startLevelUpButton.gameObject, visible);
            // Plus two is the level after the one shown: a stored 3 is displayed as 4, and the
            // button offers 5.
            m_startLevelUpLabel.text = string.Format(Localization.Localize("XPBar_LevelUpTo"), (g_SaveData.m_curPlayer.GetPlayerLevel() + 2));
       }
    }

    public void LevelUp()
    {
        g_SaveData.m_curPlayer.IncPlayerLevel();       
    }

    /// <summary>
    /// Has an effect only in Notification mode. isVisible is inverted into m_updateVisibility, and
    /// diamond adds to the feedback text and the player's diamonds only when non-zero.
    /// </summary>
    public void GiveXP(int xp, bool isVisible, int diamond=0)
    {
        if (m_expBarType == ExpBarType.Notification)
        {
            // Must run before AddXP so the animation starts from the old total; the target becomes
            // the old total plus xp.
            UpdateExpBarStuff();

            g_SaveData.m_curPlayer.AddXP(xp);

            if(m_sndGivePoints)
                SoundMan.Play(m_sndGivePoints, transform.position);

            // Read after AddXP, so this is the fill for the new total.
            m_targetFill = g_SaveData.m_curPlayer.GetAmountToNextPlayerLevelUp();
            m_targetExpValue = m_expValue + xp;


            m_updateVisibility = !isVisible;

            // Level-up effects play only if this award makes the fill exactly 1 while the shown
            // fill is still below it.
            m_playLevelUpParticles = (m_targetFill == 1 && m_expBarSprite.fillAmount < m_targetFill);

            TweenAlpha ta = m_expBarSprite.GetComponent<TweenAlpha>();
            TweenAlpha tafb = m_xpFeedback.GetComponent<TweenAlpha>();
            ta.Reset();
            ta.enabled = false;
            // A bar that is already full restarts its alpha tween right away.
            if (m_expBarSprite.fillAmount >= 1)
            {
                ta.Reset();
                ta.Play();
            }
            // Example: xp 50 with diamond 2 gives "+", the formatted 50, two spaces, then "+2" and
            // the token tag.
            string feedback = "+" + g_Misc.PointsToString(xp);
            if (diamond != 0)
            {
                feedback += "  +" + diamond + "\\token";
                PlayerDiamondManager.Instance.AddDiamond(diamond);
            }
            m_xpFeedback.GetComponent<UILabel>().text = feedback;
            tafb.Reset();
            tafb.Play();
        }

      
    }
}
