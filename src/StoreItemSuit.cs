using UnityEngine;
public class StoreItemSuit : MonoBehaviour
{
    public string payKey;
    public PayType payType;

    public void ButtonPress()
    {
        if (payType == PayType.Money)
        {
            ExternalSDKTools.getInstance().Purchase(payKey, 0, 0);
        }
        else if (g_SaveData.m_curPlayer.buyStoreSuit(int.Parse(payKey)))
        {
            UIStoreManager.instance.AddSuitCount((Gadget)(int.Parse(payKey)), 1);
            g_SaveData.m_curPlayer.SuitUnlock(int.Parse(payKey));
            UIManagerMain.buySuitSuccess = true;
			TipsPanelUI.instance.ShowTip (TipType.tipSuit, int.Parse (payKey) + 100);
        }
    }
}
