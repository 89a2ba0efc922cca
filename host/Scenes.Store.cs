// The scene table's part for the store and the suits: the store's items on its pages (in the boot
// scene, kept for the run), and the main menu's suit screens (the suits' cards, the upgrades, a
// suit's help page, the suit gift), the offers' buttons and the dialogs of a purchase or a gift.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The store's items, each with a label of its name: the suits sold for diamonds (those with
	/// an IAP name in g_Globals, the payKey their suit's index), their upgrades, and the diamonds sold for
	/// money (the price list's first five entries, the payKey their key); the sticker packs are named.</summary>
	static void StoreItems(UIStoreManager store)
	{
		XElement[] prices = XDocument.Parse(Resources.Load<TextAsset>("DiamondCommodityXML/DiamondCommodityMessage").text).Root.Elements().ToArray();
		for (int g = 0; g < g_Globals.m_maxSuits; g++)
		{
			if (g_Globals.m_gadgetIAP[g] == string.Empty) continue;
			var suit = StoreItem(store, StoreType.Suit, "ItemSuit" + (Gadget)g, ((Gadget)g).ToString(), typeof(StoreItemSuit)).GetComponent<StoreItemSuit>();
			suit.payType = PayType.Diamond;
			suit.payKey = g.ToString();
			var upgrade = StoreItem(store, StoreType.Upgrade, "ItemUpgrade" + (Gadget)g, "Super " + (Gadget)g, typeof(StoreItemUpgrade)).GetComponent<StoreItemUpgrade>();
			upgrade.gadget = (Gadget)g;
			upgrade.purchased = Node(upgrade.transform, "Purchased").gameObject;
			upgrade.notPurchased = Node(upgrade.transform, "NotPurchased").gameObject;
		}
		for (int i = 0; i < 5; i++)
			StoreItem(store, StoreType.Diamond, "ItemToken" + (i + 1), (string)prices[i].Attribute("name"), typeof(StoreItemToken)).GetComponent<StoreItemToken>().payKey = (string)prices[i].Attribute("key");
		foreach (StoreItemSticker sticker in store.m_pages[(int)StoreType.Sticker].GetComponentsInChildren<StoreItemSticker>(true))
			Node(sticker.transform, "Label", true, typeof(UILabel)).GetComponent<UILabel>().text = (string)prices[sticker.index].Attribute("name");
	}

	static Transform StoreItem(UIStoreManager store, StoreType page, string name, string label, Type item)
	{
		Transform t = Node(store.m_pages[(int)page].transform, name, true, item);
		Node(t, "Label", true, typeof(UILabel)).GetComponent<UILabel>().text = label;
		return t;
	}

	/// <summary>The menu's suit screens and purchase dialogs, each under the panel named after its GameState
	/// or dialog: the suits (a card per suit, in Gadget order, each carrying its SuitInfo with the name of
	/// the code's table; the day's discount; the offer of all suits), the upgrades (a card per suit), a
	/// suit's help page, the suit gift with a picture per suit, and the offers' buttons of the start.</summary>
	static void MenuStore(Transform menu)
	{
		var main = menu.GetComponent<UIManagerMain>();
		var gift = Node(Node(menu, "SuitGift", false), "SuitGiftPanel", true, typeof(SuitGiftPanelUI)).GetComponent<SuitGiftPanelUI>();
		gift.normalIcons = Textures(g_Globals.m_maxSuits);
		gift.superIcons = Textures(g_Globals.m_maxSuits);
		gift.normalImages = Textures(g_Globals.m_maxSuits);
		gift.superImages = Textures(g_Globals.m_maxSuits);
		var names = (string[])typeof(SuitGiftPanelUI).GetField("normalNames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gift);

		Transform suits = Node(menu, "Suits", false, typeof(ScreenSuitsManager));
		var screen = suits.GetComponent<ScreenSuitsManager>();
		screen.m_suitsList = Node(suits, "Grid", true, typeof(UIGrid), typeof(AdjustSuitsGrid));
		main.m_suitPrefabs = screen.m_suitPrefabs = Enumerable.Range(0, g_Globals.m_maxSuits).Select(g => SuitCard(screen.m_suitsList, "Suit" + (Gadget)g, (Gadget)g, names[g])).ToArray();
		var discount = Node(suits, "Discount", true, typeof(DiscountManager)).GetComponent<DiscountManager>();
		discount.TimeLabel = Node(discount.transform, "LabelTime", true, typeof(UILabel)).GetComponent<UILabel>();
		discount.UIMain = main;
		var all = Node(suits, "ButtonBuySuitAll", true, typeof(StoreItemSuit), typeof(BoxCollider)).GetComponent<StoreItemSuit>();
		all.payType = PayType.Money;
		all.payKey = "allSuit";
		Transform upgrades = Node(Node(menu, "UpgradeSuits", false), "Grid", true, typeof(UIGrid), typeof(AdjustSuitsGrid));
		for (int g = 0; g < g_Globals.m_maxSuits; g++) SuitCard(upgrades, "SuitUpgrade" + (Gadget)g, (Gadget)g, names[g]);
		Node(Node(menu, "HelpSuit", false), "LabelName", true, typeof(UILabel));

		Transform start = menu.Find("Start");
		foreach (string offer in new[] { "ButtonFirstPay", "ButtonTimeLimit" }) Node(start, offer, true, typeof(BoxCollider));
		Node(Node(menu, "DialogCDKeyCallBack", false), "LabelText", true, typeof(UILabel));
		Node(menu, "DialogFirstPayAward", false);
	}

	/// <summary>A suit's card: its SuitInfo, title, the blue and grey tabs with their labels, and the select button.</summary>
	static Transform SuitCard(Transform grid, string name, Gadget gadget, string title)
	{
		Transform t = Node(grid, name, true, typeof(UISuitCard), typeof(SuitInfo));
		var card = t.GetComponent<UISuitCard>();
		card.m_info = t.GetComponent<SuitInfo>();
		card.m_info.m_gadget = gadget;
		card.m_info.m_name = title;
		card.m_title = Node(t, "LabelTitle", true, typeof(UILabel)).GetComponent<UILabel>();
		card.m_blueTab = Node(t, "BlueTab");
		card.m_blueTabText = Node(card.m_blueTab, "Label", true, typeof(UILabel)).GetComponent<UILabel>();
		card.m_greyTab = Node(t, "GreyTab");
		card.m_greyTabText = Node(card.m_greyTab, "Label", true, typeof(UILabel)).GetComponent<UILabel>();
		card.m_buttonSelect = Node(t, "ButtonSelect", true, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
		return t;
	}
}
