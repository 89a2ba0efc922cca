/*
 * Shows the gift offer for the suit selected in SuitChoosePanel and starts its purchase. The name,
 * icon and image come from the super arrays when the player owns the super form, and from the
 * normal arrays otherwise. On an SDK callback, the panel hides itself in the in-game UI and
 * otherwise returns the UI to suit choice.
 */
using UnityEngine;

public class SuitGiftPanelUI : MonoBehaviour
{
    public Texture2D[] normalIcons;
    public Texture2D[] superIcons;
    public Texture2D[] normalImages;
    public Texture2D[] superImages;
    public UILabel name;
    public UITexture icon;
    public UITexture image;
    /// <summary>
    /// The purchase key, the name arrays and the texture arrays are all indexed by
    /// SuitChoosePanel.suitIndex, so they must share the same suit order and length.
    /// </summary>
    int[] payKeys = new int[] { 20, 21, 22, 15, 14, 17, 16, 19, 18, 23 };

    string[] normalNames = new string[] { "冒险装", "射手装", "炸弹装", "天使装", "雪山装", "潜泳装", "忍者装", "电磁装", "火焰装", "神龙装" };
    string[] superNames = new string[] { "超级冒险装", "超级射手装", "超级炸弹装", "超级天使装", "超级雪山装", "超级潜泳装", "超级忍者装", "超级电磁装", "超级火焰装", "超级神龙装" };


    public void BuySuitGift()
    {
        // The numeric key is turned into a string by concatenation before it is passed to the SDK.
        ExternalSDKTools.getInstance().Purchase(payKeys[SuitChoosePanel.suitIndex] + string.Empty, 0, 0);
    }

    void OnEnable()
    {
        name.text = g_SaveData.m_curPlayer.GetSuitType(SuitChoosePanel.suitIndex) == SuitType.Super ? superNames[SuitChoosePanel.suitIndex] : normalNames[SuitChoosePanel.suitIndex];
        icon.mainTexture = g_SaveData.m_curPlayer.GetSuitType(SuitChoosePanel.suitIndex) == SuitType.Super ? superIcons[SuitChoosePanel.suitIndex] : normalIcons[SuitChoosePanel.suitIndex];
        image.mainTexture = g_SaveData.m_curPlayer.GetSuitType(SuitChoosePanel.suitIndex) == SuitType.Super ? superImages[SuitChoosePanel.suitIndex] : normalImages[SuitChoosePanel.suitIndex];
        // Registration is undone in OnDisable, so callbacks reach this panel only while it is
        // active.
        ExternalSDKTools.getInstance().registerObjCall(Refresh);
    }

    void OnDisable()
    {
        ExternalSDKTools.getInstance().deRegisterObjCall(Refresh);
    }

    void Refresh()
    {
        // The grandparent's name decides the context: under "UI In-Game Root" the panel only
        // closes itself.
        if (gameObject.transform.parent.parent.name == "UI In-Game Root")
        {
            gameObject.SetActive(false);
        }
        else
        {
            UIManager.instance.EnterGameState(GameState.ChooseSuit);
        }

    }
}
