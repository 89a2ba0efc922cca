/*
 * Shows one diamond pack from PlayerDiamondManager.DiamondPriceList next to the price reported by
 * ExternalSDKTools, and starts a purchase through either the external or the normal payment path.
 * refreshPanel fills the labels and stores the pack key that both purchase methods send, so it
 * must run before either of them. Each purchase method subscribes payScess to the SDK's success
 * event. close, which payScess calls, unsubscribes it and hides the panel.
 */
using UnityEngine;

public class ExternalPurchasPanel : MonoBehaviour
{
    public UILabel DiamondNumber;               //钻石数量
    public UILabel DiamondNumberExternal;       //额外赠送的钻石数量

    public UILabel normalPrice;                 //我方价格
    public UILabel externalOldPrice;            //将军令价格（划掉的原价）
    public UILabel externalNewPrice;            //将军令价格（当前折扣价）

    public UILabel title;                       //内购项名称
    public UISprite externalIcon;               //将军令的图标

    private string curPurchaseKey = string.Empty;

	/// <summary>
	/// key indexes DiamondPriceList directly, so it must be in range.
	/// </summary>
	public void refreshPanel (int key)
	{
        DiamondCommodityMessage dcm = PlayerDiamondManager.Instance.DiamondPriceList[key];

        curPurchaseKey = dcm.Key;

        //我方价格
        if (normalPrice != null)
            normalPrice.text = UIManager.MonetaryUnit + dcm.Price + ".00";

        //将军令价格
        string strCost = ExternalSDKTools.getDownloadIap("1",((key + 1000) + "").Substring(1), "cost");

        //对方的原价
        if (externalOldPrice != null)
            externalOldPrice.text = UIManager.MonetaryUnit + dcm.Price + ".00";

        //对方的折扣价
        if (externalNewPrice != null)
        {
            // A null cost means there is no external price, so our own price is used and the old
            // and new labels read the same.
            if (strCost == null)
            {
                externalNewPrice.text = UIManager.MonetaryUnit + dcm.Price + ".00";
            }
            else
            {
                externalNewPrice.text = UIManager.MonetaryUnit + strCost;
            }
        }

        if (title != null)
            title.text = dcm.Name;

        if (DiamondNumber != null)
            DiamondNumber.text = dcm.DiamondNumber.ToString();

        // Shows a bonus such as +50 only when Present is positive; zero leaves the label blank.
        if (DiamondNumberExternal != null)
            DiamondNumberExternal.text = dcm.Present > 0 ? "+" + dcm.Present : string.Empty;

        this.gameObject.SetActive(true);
	}

    /// <summary>
    /// 将军令接口
    /// </summary>
    void purchaseExternal()
    {
        Debug.LogError("purchaseExternal");
        ExternalSDKTools.getInstance().PaySuccessCallBackEvent += new ExternalSDKTools.PaySuccessCallBack(payScess);
        ExternalSDKTools.PurchaseExternal(curPurchaseKey, 1, 1);
    }

    /// <summary>
    /// 母包接口
    /// </summary>
    void purchaseNormal()
    {
        Debug.LogError("purchaseNormal");
        ExternalSDKTools.getInstance().PaySuccessCallBackEvent += new ExternalSDKTools.PaySuccessCallBack(payScess);
        ExternalSDKTools.getInstance().Purchase(curPurchaseKey, 1, 1);
    }
    /// <summary>
    /// 支付回调
    /// </summary>
    /// <param name="ss"></param>
    public void payScess(string ss)
    {
        Debug.LogError("close = " + ss);
        close();
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    public void close()
    {
        // A new delegate built from the same method and target compares equal, so this removal
        // detaches one of the handlers added by the purchase methods.
        ExternalSDKTools.getInstance().PaySuccessCallBackEvent -= new ExternalSDKTools.PaySuccessCallBack(payScess);
        this.gameObject.SetActive(false);
    }
}
