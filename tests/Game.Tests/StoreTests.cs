/*
 * Walks the main menu's store, suit choice, suits screen and gift dialog by calling the menu's
 * button handlers directly, then quits and restarts with kept data to check what the save held.
 * Menu starts the game, waits until the menu has a state and the diamond price list is loaded, and
 * idles five frames before handing back the menu. The tests read diamonds through the player's
 * tokens: AddDiamond raises GetTokens, and DecTokens zeroes the balance before purchases. Item
 * finds a store item by its object name, and PageShown checks that both the store panel and one
 * page are active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static UIManagerMain Menu(bool keepData = false)
	{
		// keepData true keeps the previous run's save so restored state can be checked.
		Player.Start(keepData);
		// The price list must be loaded before costs such as UpgradeSuitCost are read.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null && PlayerDiamondManager.Instance.DiamondPriceList.Count > 0));
		Player.RunUntil(() => false, 5);
		return UIManagerMain.Instance;
	}

	static T Item<T>(string name) where T : Component
	{
		// GameObject.Find sees only active objects, so the item's page must be shown first.
		return GameObject.Find(name).GetComponent<T>();
	}

	static bool PageShown(StoreType type)
	{
		// Pages are indexed by StoreType's integer value, as are the tabs.
		return UIStoreManager.instance.storePanel.activeSelf && UIStoreManager.instance.m_pages[(int)type].activeSelf;
	}

	[Fact]
	public void TheStoreSellsSuitsUpgradesAndWorldsForDiamondsKeepsThemAndSendsToTheDiamondPageWithoutEnough()
	{
		UIManagerMain menu = Menu();
		PlayerSaveData player = g_SaveData.m_curPlayer;
		// Zeroes the balance so each purchase below has a known result.
		player.DecTokens(player.GetTokens());
		// 80 buys the wings and leaves 30, which is too little for the diving suit.
		PlayerDiamondManager.Instance.AddDiamond(80);

		menu.ButtonStore();
		Assert.True(PageShown(StoreType.Suit));
		Item<StoreItemSuit>("ItemSuitWings").ButtonPress();
		// a suit of the store is a use of it
		Assert.Equal(30, player.GetTokens());
		Assert.Equal(1, UIStoreManager.instance.GetSuitCount(Gadget.Wings));
		// With 30 left the diving suit is refused, nothing is spent, and the diamond page opens
		// instead.
		Item<StoreItemSuit>("ItemSuitDiving").ButtonPress();
		Assert.Equal(30, player.GetTokens());
		Assert.Equal(0, UIStoreManager.instance.GetSuitCount(Gadget.Diving));
		Assert.True(PageShown(StoreType.Diamond));

		UIStoreManager.instance.ButtonStoreTab(UIStoreManager.instance.m_Tabs[(int)StoreType.Upgrade]);
		var upgrade = Item<StoreItemUpgrade>("ItemUpgradeWings");
		// The first press fails at 30; adding exactly UpgradeSuitCost makes the second succeed and
		// brings the balance back to 30.
		upgrade.ButtonPress();
		Assert.True(PageShown(StoreType.Diamond));
		PlayerDiamondManager.Instance.AddDiamond(PlayerDiamondManager.Instance.UpgradeSuitCost);
		upgrade.ButtonPress();
		Assert.Equal(SuitType.Super, player.GetSuitType((int)Gadget.Wings));
		Assert.Equal(30, player.GetTokens());
		UIStoreManager.instance.ButtonStoreBack();

		// the second world, locked, bought from its map
		menu.ButtonPlay();
		// Two frames let the map objects appear before Find looks for them.
		Player.RunUntil(() => false, 2);
		menu.ButtonWorld(GameObject.Find("ButtonWorld02"));
		menu.ButtonBuyWorldLevel();
		Assert.True(PageShown(StoreType.Diamond));
		// Levels are indexed world after world from 0, so index m_maxLevelsPerWorld is the second
		// world's first level.
		Assert.False(player.GetLevel(g_Globals.m_maxLevelsPerWorld).IsUnlocked());
		PlayerDiamondManager.Instance.AddDiamond(PlayerDiamondManager.Instance.UnlockWorldLevelCost);
		menu.ButtonBuyWorldLevel();
		Assert.Equal(30, player.GetTokens());
		Player.RunUntil(() => false, 2);
		// The map now shows that level without its Locked overlay.
		Assert.False(GameObject.Find("ButtonLevel01").transform.Find("Locked").gameObject.activeSelf);

		Engine.Quit();
		// After the restart the balance, the super wings, the single wings use and the unlocked
		// world must all have been saved.
		menu = Menu(keepData: true);
		player = g_SaveData.m_curPlayer;
		Assert.Equal(30, player.GetTokens());
		Assert.Equal(SuitType.Super, player.GetSuitType((int)Gadget.Wings));
		Assert.Equal(1, UIStoreManager.instance.GetSuitCount(Gadget.Wings));
		Assert.True(player.GetLevel(g_Globals.m_maxLevelsPerWorld).IsUnlocked());
	}

	[Fact]
	public void TheSuitChoiceRefusesASuitTheLevelForbidsAndTheSuitsScreenKeepsTheChosenSuit()
	{
		UIManagerMain menu = Menu();
		menu.ButtonPlay();
		Player.RunUntil(() => false, 2);
		menu.ButtonWorld(GameObject.Find("ButtonWorld01"));
		menu.ButtonLevel(GameObject.Find("ButtonLevel01"));
		// a locked level is not selected
		menu.ButtonLevel(GameObject.Find("ButtonLevel05"));
		Assert.Equal(1, g_AllWorlds.GetSelLevelNum());
		Player.RunUntil(() => false, 5);
		var panel = Object.FindObjectOfType<SuitChoosePanel>();
		// The panel opens on suit index 0; stepping to index 1, which level 1 forbids, turns the
		// start button's collider off.
		Assert.Equal(0, SuitChoosePanel.suitIndex);
		Assert.True(panel.startGameBtn.collider.enabled);
		panel.ButtonNext();
		Assert.Equal(1, SuitChoosePanel.suitIndex);
		Assert.False(panel.startGameBtn.collider.enabled);
		Assert.Equal("本关不能使用", panel.startGameBtn.transform.Find("Label").GetComponent<UILabel>().text);
		// its start button, with the collider off, is not tapped
		Program.Send("UIManagerMain", "ButtonStartLevel", null);
		Player.RunUntil(() => false, 2);
		// Still on the main menu, so the forbidden suit started nothing.
		Assert.Equal(g_Globals.m_sceneMainMenu, Application.loadedLevel);
		panel.ButtonPre();
		Assert.True(panel.startGameBtn.collider.enabled);
		// arrows left unset in the inspector are found by their path before the panel refreshes them
		Transform arrows = new GameObject("ButtonPreAndNext").transform;
		arrows.parent = new GameObject("Anchor_C").transform;
		arrows.parent.parent = new GameObject("SuitChoosePanel").transform;
		new GameObject("ButtonPre").transform.parent = arrows;
		new GameObject("ButtonNext").transform.parent = arrows;
		// Clearing both fields and toggling the object off and on makes the panel look the arrows
		// up again.
		panel.buttonPre = panel.buttonNext = null;
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		Assert.Equal("ButtonNext", panel.buttonNext.name);
		// The previous arrow is inactive because the panel is back at index 0.
		Assert.False(panel.buttonPre.activeSelf);

		menu.ButtonSuits();
		Player.RunUntil(() => false, 5);
		// One card for each suit.
		Assert.Equal(g_Globals.m_maxSuits, GameObject.Find("Suits").GetComponentsInChildren<UISuitCard>().Length);
		// Tapping Arrow's card selects it; the restart at the end checks that the choice was
		// saved.
		menu.ButtonSuitCard(GameObject.Find("SuitArrow"));
		// a locked suit's card opens its help page, where it is refused without diamonds, then bought
		menu.ButtonSuitCard(GameObject.Find("SuitWings"));
		Assert.Equal(GameState.HelpSuit, menu.m_state);
		Player.RunUntil(() => false, 2);
		Assert.Equal("天使装", GameObject.Find("HelpSuit").transform.Find("LabelName").GetComponent<UILabel>().text);
		// Zeroing the balance makes the first buy fail.
		g_SaveData.m_curPlayer.DecTokens(g_SaveData.m_curPlayer.GetTokens());
		menu.ButtonHelpSuitBuy();
		Assert.True(PageShown(StoreType.Diamond));
		UIStoreManager.instance.ButtonStoreBack();
		// Exactly the wings' price, from the list indexed by Gadget.
		PlayerDiamondManager.Instance.AddDiamond(PlayerDiamondManager.Instance.SuitPriceList[(int)Gadget.Wings]);
		menu.ButtonHelpSuitBuy();
		Assert.Equal(GameState.Suits, menu.m_state);
		Assert.Equal(SuitType.Normal, g_SaveData.m_curPlayer.GetSuitType((int)Gadget.Wings));
		// Buying spent the price, leaving less than it.
		Assert.True(g_SaveData.m_curPlayer.GetTokens() < PlayerDiamondManager.Instance.SuitPriceList[(int)Gadget.Wings]);

		Engine.Quit();
		menu = Menu(keepData: true);
		menu.ButtonSuits();
		Player.RunUntil(() => false, 5);
		Assert.True(g_SaveData.m_curPlayer.IsSuitSelected((int)Gadget.Arrow));
		// After the restart Arrow's card shows its selected label on the blue tab.
		Assert.Equal("Suits_Card_Selected", GameObject.Find("SuitArrow").transform.Find("BlueTab/Label").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("SuitArrow").transform.Find("BlueTab").gameObject.activeSelf);
	}

	[Fact]
	public void ASuitWithoutUsesIsRefusedAtTheStartAndALevelStartedWithOneSpendsIt()
	{
		UIManagerMain menu = Menu();
		// Unlocks every level so level 02 can be chosen.
		menu.OnCheatCodeUnlockAll();
		menu.ButtonPlay();
		Player.RunUntil(() => false, 2);
		menu.ButtonWorld(GameObject.Find("ButtonWorld01"));
		menu.ButtonLevel(GameObject.Find("ButtonLevel02"));
		Player.RunUntil(() => false, 5);
		// Wings, of which a new player has no use
		var panel = Object.FindObjectOfType<SuitChoosePanel>();
		// From index 0, pressing next (int)Gadget.Wings times lands on the wings.
		for (int i = 0; i < (int)Gadget.Wings; i++) panel.ButtonNext();

		menu.ButtonStartLevel();
		// With no use left, starting switches to the gift state and the gadget stays Arrow.
		Assert.Equal(GameState.SuitGift, menu.m_state);
		Assert.Equal(Gadget.Arrow, g_Globals.m_gadget);
		// a use, as a gift or a sign-in gives one
		UIStoreManager.instance.AddSuitCount(Gadget.Wings, 1);
		menu.ButtonStartLevel();

		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneGameBase));
		Assert.Equal(Gadget.Wings, g_Globals.m_gadget);
		// The use is spent within 60 frames of the level starting.
		Assert.True(Player.RunUntil(() => UIStoreManager.instance.GetSuitCount(Gadget.Wings) == 0, 60));
	}

	[Fact]
	public void ACDKeyGiftFromTheNativeSideIsGrantedAndShown()
	{
		Menu();
		int diamonds = g_SaveData.m_curPlayer.GetTokens();
		// The gift callback is called directly, as the native side would call it.
		var cdKey = Object.FindObjectOfType<CDKeyManager>();

		cdKey.onGiftCallback("H100");
		Player.RunUntil(() => false, 2);
		// The gift added 100 to the balance and opened the result dialog.
		Assert.Equal(diamonds + 100, g_SaveData.m_curPlayer.GetTokens());
		Assert.True(GameObject.Find("DialogCDKeyCallBack").activeSelf);
		Assert.Equal("100钻石", GameObject.Find("DialogCDKeyCallBack").transform.Find("LabelText").GetComponent<UILabel>().text);

		cdKey.onGiftCallback("S_WINGS");
		Assert.Equal(SuitType.Normal, g_SaveData.m_curPlayer.GetSuitType((int)Gadget.Wings));
		Assert.Equal("天使装", GameObject.Find("DialogCDKeyCallBack").transform.Find("LabelText").GetComponent<UILabel>().text);
		// one tap closes the dialog that both gifts showed
		UIManagerMain.Instance.ButtonCloseDialogCDKeyCallBack();
		Player.RunUntil(() => false, 2);
		// Find returns null once the dialog is inactive.
		Assert.Null(GameObject.Find("DialogCDKeyCallBack"));
	}
}
