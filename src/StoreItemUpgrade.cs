/*
 * Shows either the purchased or the not-purchased object for one gadget's suit, refreshing on
 * enable and after a successful upgrade. A press does nothing once the suit is already Super, so
 * an upgrade is only requested below Super.
 */
using UnityEngine;

public class StoreItemUpgrade : MonoBehaviour
{
    public Gadget gadget;
    public GameObject purchased;
    public GameObject notPurchased;

    void OnEnable()
    {
        Refresh();
    }

    public void ButtonPress()
    {
        if (g_SaveData.m_curPlayer.GetSuitType((int)gadget) != SuitType.Super &&
            g_SaveData.m_curPlayer.NowSuitUpgrade((int)gadget))
        {
            Refresh();
        }
    }

    void Refresh()
    {
        bool isPuiched = g_SaveData.m_curPlayer.GetSuitType((int)gadget) == SuitType.Super;
        purchased.SetActive(isPuiched);
        notPurchased.SetActive(!isPuiched);
    }
}
