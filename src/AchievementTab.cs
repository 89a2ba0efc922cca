/*
 * Fills one achievement row from a number, name and description, then switches its visuals by
 * state. SetupTab stores the data and wires the XP button's message target, then hands over to
 * EnterTabState. Locked shows the lock overlay. Unlocked and Unread both hide the lock and add a
 * checkmark to the name, and differ only in tab colour and whether the XP controls are visible.
 */
using UnityEngine;

public class AchievementTab : MonoBehaviour
{
    [HideInInspector]
    public AchievementTabState m_state;
    public Color m_newColor;
    public Color m_unlockedColor;

    public UISprite m_tab;
    public UISprite m_tabLocked;
    public UILabel m_numberLabel;
    public UILabel m_nameLabel;
    public UILabel m_descritptionLabel;
    public UILabel m_xpLabel;
    public Transform m_xpButton;

    [HideInInspector]
    public int m_achievementIndex;

    public void SetupTab(int number, string name, string desc, GameObject btTarget, AchievementTabState state)
    {
        // The incoming number is 1-based while the stored index is 0-based, so tab number 1 maps
        // to index 0.
        m_achievementIndex = number - 1;
        m_numberLabel.text = number.ToString();
        m_nameLabel.text = name;
        m_descritptionLabel.text = desc;
        m_xpButton.GetComponent<UIButtonMessage>().target = btTarget;
        EnterTabState(state);
    }

    void EnterTabState(AchievementTabState newState)
    {
        // Re-entering the current state does nothing, so the checkmark suffix is appended once per
        // actual transition rather than once per call.
        if (m_state == newState)
        {
            return;
        }

        m_state = newState;
        switch (m_state)
        {
            case AchievementTabState.Locked:
                {
                    NGUITools.SetActive(m_tabLocked.gameObject, true);
                    NGUITools.SetActive(m_xpButton.gameObject, false);
                    // Locked keeps the XP label visible but hides the button that would claim it.
                    NGUITools.SetActive(m_xpLabel.gameObject, true);
                }
                break;
            case AchievementTabState.Unlocked:
                {
                    NGUITools.SetActive(m_tabLocked.gameObject, false);
                    SetVisibleXpStuff(false);
                    m_tab.color = m_unlockedColor;
                    // The bracketed hex is an NGUI colour tag that tints the checkmark that
                    // follows it.
                    m_nameLabel.text += " [A7F853]√";
                }

                break;
            case AchievementTabState.Unread:
                {
                    NGUITools.SetActive(m_tabLocked.gameObject, false);
                    SetVisibleXpStuff(true);
                    m_tab.color = m_newColor;
                    m_nameLabel.text += " [A7F853]√";
                }
                break;
        }
    }

    public void SetVisibleXpStuff(bool visible)
    {
        NGUITools.SetActive(m_xpButton.gameObject, visible);
        NGUITools.SetActive(m_xpLabel.gameObject, visible);
    }
}
