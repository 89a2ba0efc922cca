/*
 * Tests that diamonds and suits change hands only through the allowed paths. Each test calls
 * Player.Start for a fresh data folder and waits for the main menu scene; the diamond tests also
 * wait until the diamond price list has loaded. The first test checks that a purchase is credited
 * only on the store's answer. The second spends diamonds through PlayerDiamondManager directly.
 * The third sends typed commands through Program.Send and checks that none of them changes the
 * player's state.
 */
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	[Fact]
	public void DiamondsComeOnlyWhenTheStoreReportsThePayment()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && PlayerDiamondManager.Instance.DiamondPriceList.Count > 0));
		int diamonds = g_SaveData.m_curPlayer.GetTokens();

		UIManagerMain.Instance.SendMessage("ButtonDialogBuyTokensPurchase01");
		// A never-true condition runs exactly 30 frames, which shows that no diamonds arrive
		// before the store answers.
		Player.RunUntil(() => false, 30);
		Assert.Equal(diamonds, g_SaveData.m_curPlayer.GetTokens());

		// the first payment brings the first-pay award's 150 diamonds too
		ExternalSDKTools.getInstance().SendMessage("BuySuccess", "");
		// 20 is this package's diamond count, so a start of 0 is expected to end at 170.
		Assert.Equal(diamonds + 20 + 150, g_SaveData.m_curPlayer.GetTokens());
	}

	[Fact]
	public void ASuitCostsItsPriceInDiamondsAndIsRefusedWithoutThem()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		PlayerDiamondManager manager = PlayerDiamondManager.Instance;
		// a suit that is not on the day's discount
		int suit = manager.DiscountSuitIndex == (int)Gadget.Wings ? (int)Gadget.Snowball : (int)Gadget.Wings;
		int price = manager.SuitPriceList[suit];
		// Spending the whole balance leaves 0, so the first purchase must be refused.
		g_SaveData.m_curPlayer.DecTokens(g_SaveData.m_curPlayer.GetTokens());

		Assert.False(manager.BuySuit(suit));
		// Adding 5 over the price means a successful purchase leaves exactly 5.
		manager.AddDiamond(price + 5);
		Assert.True(manager.BuySuit(suit));
		Assert.Equal(5, g_SaveData.m_curPlayer.GetTokens());
	}

	[Fact]
	public void ATypedRunTapsOnlyShownButtonsAndPlaysNoNativeAnswerNorACheatInARelease()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && PlayerDiamondManager.Instance.DiamondPriceList.Count > 0));
		int diamonds = g_SaveData.m_curPlayer.GetTokens();

		Program.Send("PlayerDiamondManager", "BuyDiamond", "5");
		Program.Send("CDKeyManager", "onGiftCallback", "H100");
		Program.Send("UIManagerMain", "OnCheatCodeUnlockAll", null);
		Assert.Equal(diamonds, g_SaveData.m_curPlayer.GetTokens());
		// The level at index m_maxLevelsPerWorld still being locked shows the unlock-all command
		// had no effect.
		Assert.False(g_SaveData.m_curPlayer.GetLevel(g_Globals.m_maxLevelsPerWorld).IsUnlocked());

		// the map's level button and the suit choice's start button are hidden on the start screen
		Program.Send("UIManagerMain", "ButtonLevel", "ButtonLevel01");
		Program.Send("UIManagerMain", "ButtonStartLevel", null);
		// Two frames give any state change or scene load time to take effect.
		Player.RunUntil(() => false, 2);
		Assert.Equal(GameState.Start, UIManagerMain.Instance.m_state);
		Assert.Equal(g_Globals.m_sceneMainMenu, Application.loadedLevel);
	}
}
