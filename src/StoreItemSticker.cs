/*
 * Handles a sticker-pack store button. When the player's DiamondBuy accepts the DiamondNumber of
 * the price-list entry at index, it logs and records the purchase through ExternalSDKTools. It
 * then grants that entry's Present amount of sticker packs and shows a tip. If DiamondBuy
 * declines, it opens the diamond store instead.
 */
using UnityEngine;
public class StoreItemSticker : MonoBehaviour
{
    public int index;
    public void ButtonPress()
    {
        if (g_SaveData.m_curPlayer.DiamondBuy(PlayerDiamondManager.Instance.DiamondPriceList[index].DiamondNumber))
        {
            DiamondCommodityMessage selectDIamond = PlayerDiamondManager.Instance.DiamondPriceList[index];
            Debug.LogError("Buy: " + selectDIamond.Name + "_" + selectDIamond.Present + "_" + selectDIamond.DiamondNumber);
            ExternalSDKTools.getInstance().ZhiyishuRecord("buy", selectDIamond.Name, "0", selectDIamond.Present, selectDIamond.DiamondNumber);
            DiamondCommodityMessage commodityMessage = PlayerDiamondManager.Instance.DiamondPriceList.Find(delegate(DiamondCommodityMessage g) { return g.Key == PlayerDiamondManager.Instance.DiamondPriceList[index].Key;});
            if (commodityMessage != null)
            {
				g_SaveData.m_curPlayer.BuyStickerPack (commodityMessage.Present);
				// The tip id is index minus 12, so the entry at index 12 shows sticker tip 0.
				TipsPanelUI.instance.ShowTip (TipType.tipSticker, index - 12);
			}
        }
        else
        {
            UIStoreManager.instance.Show(StoreType.Diamond);
        }
    }

}
