/*
 * Plays the game through the host (Player, Engine, Input) to check the sticker album: turning
 * pages by swiping, buying and opening sticker packs, a level's pack not being given twice, and
 * completing a page by dragging stickers onto cells, with its reward kept across a restart. Each
 * test starts the game with Player.Start and calls Player.RunUntil to advance it until a condition
 * holds or a limit passes. The helpers reach the album from the main menu scene, swipe with a
 * touch spread over two frames, and read the number label of the first cell. Tests read and change
 * the player's save data directly through g_SaveData.m_curPlayer.
 */
using UnityEngine;
using Xunit;

public class AlbumTests
{
	static UIManagerAlbum OpenAlbumFromTheMap()
	{
		// A state other than GameState.Null is the sign that the main menu has set itself up and
		// its buttons can be pressed.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		UIManagerMain.Instance.ButtonPlay();
		UIManagerMain.Instance.ButtonAlbum();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneAlbum && UIManagerAlbum.Instance != null));
		// The condition is never true, so this only lets the album run up to the limit of 30
		// before its page is checked.
		Player.RunUntil(() => false, 30);
		Assert.True(GameObject.Find("Album").activeInHierarchy);
		return UIManagerAlbum.Instance;
	}

	/// <summary>
	/// The touch stays at the start point for one frame and then moves, so the movement shows up
	/// between two frames; EndTouch then lifts the finger.
	/// </summary>
	static void Swipe(float fromX, float toX, float y)
	{
		Input.SetTouch(new Vector2(fromX, y));
		Engine.Frame();
		Input.SetTouch(new Vector2(toX, y));
		Engine.Frame();
		Input.EndTouch();
	}

	static string FirstCell()
	{
		return GameObject.Find("StickerPicture01").GetComponent<StickerPicture>().m_stickerNumberLabel.text;
	}

	[Fact]
	public void ASwipeFromRightToLeftAcrossThePageShowsTheNextPageAndBack()
	{
		Player.Start();
		OpenAlbumFromTheMap();
		Assert.Equal("01", FirstCell());
		// Moving left by 300 turns to the next page, whose first cell reads "10", so the first
		// page holds cells 01 to 09; the swipe back must bring "01" back.
		Swipe(800f, 500f, 400f);
		Assert.True(Player.RunUntil(() => FirstCell() == "10", 30));
		Swipe(500f, 800f, 400f);
		Assert.True(Player.RunUntil(() => FirstCell() == "01", 30));
	}

	[Fact]
	public void APackBoughtInTheAlbumIsOpenedByASwipeAndBackReturnsToTheMap()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && PlayerDiamondManager.Instance.DiamondPriceList.Count > 0));
		// DecTokens by the current count brings tokens to zero, and 40 diamonds are added, so the
		// test expects 0 tokens and 4 packs once the sticker item is bought.
		g_SaveData.m_curPlayer.DecTokens(g_SaveData.m_curPlayer.GetTokens());
		PlayerDiamondManager.Instance.AddDiamond(40);
		UIManagerAlbum album = OpenAlbumFromTheMap();

		// SendMessage calls the album's handler by name with the button as its argument, as a
		// press of that button would.
		album.SendMessage("ButtonAlbumGetMore", GameObject.Find("ButtonBuy"));
		Object.FindObjectOfType<StoreItemSticker>().ButtonPress();
		Assert.Equal(0, g_SaveData.m_curPlayer.GetTokens());
		Assert.Equal(4, g_SaveData.m_curPlayer.GetStickerPacksToOpen());
		UIStoreManager.instance.ButtonStoreBack();
		Assert.Equal("x4", GameObject.Find("Counter").GetComponent<UILabel>().text);

		album.SendMessage("ButtonAlbumStickerPack", GameObject.Find("ButtonOpen"));
		Player.RunUntil(() => false, 5);
		// A short 40-pixel drag opens the pack: one of the four is used and each new sticker
		// appears as an object named by its three-digit number, e.g. 7 gives "007_Sticker".
		Swipe(400f, 440f, 300f);
		Assert.True(Player.RunUntil(() => GameObject.Find("AlbumPackShow") != null, 10));
		Assert.Equal(3, g_SaveData.m_curPlayer.GetStickerPacksToOpen());
		Assert.Equal(2, SyncGame.m_stickerPackOpenNewStickers.Count);
		foreach (int sticker in SyncGame.m_stickerPackOpenNewStickers)
			Assert.NotNull(GameObject.Find(sticker.ToString("D3") + "_Sticker"));

		album.SendMessage("ButtonAlbumPackShowOk", album.gameObject);
		album.SendMessage("ButtonAlbumLevelSelect");
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && UIManagerMain.Instance != null && UIManagerMain.Instance.m_state != GameState.Null));
		Assert.Equal(GameState.Map, UIManagerMain.Instance.m_state);
	}

	[Fact]
	public void ALevelsPackOnceOpenedIsNotGivenAgainByTheLevel()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		PlayerSaveData player = g_SaveData.m_curPlayer;
		// The first pack of level 0 is accepted and opened; a second one for the same level is
		// refused, so nothing is left to open.
		Assert.True(player.AddStickerPack(0));
		Assert.Equal(1, player.OpenStickerPack());
		Assert.False(player.AddStickerPack(0));
		Assert.Equal(0, player.GetStickerPacksToOpen());
	}

	[Fact]
	public void StickersDraggedOntoTheirCellsCompleteAPageThatGivesItsRewardAndStaysComplete()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu && PlayerDiamondManager.Instance != null));
		// Stickers 1 to 9 are the ones whose cells are StickerPicture01 to StickerPicture09 on the
		// first page.
		for (int s = 1; s <= 9; s++) g_SaveData.m_curPlayer.AddNewSticker(s);
		int tokens = g_SaveData.m_curPlayer.GetTokens(), xp = g_SaveData.m_curPlayer.GetXP();
		OpenAlbumFromTheMap();

		// a sticker dropped on another cell goes back to the list
		Program.Drag("001_Sticker", "StickerPicture02");
		Player.RunUntil(() => false, 5);
		Assert.False(g_SaveData.m_curPlayer.IsStickerOn(1));
		Assert.NotNull(GameObject.Find("001_Sticker"));

		for (int s = 1; s <= 9; s++)
		{
			// For s = 3 this drags "003_Sticker" onto "StickerPicture03".
			Program.Drag(s.ToString("D3") + "_Sticker", "StickerPicture" + s.ToString("D2"));
			Player.RunUntil(() => false, 5);
			Assert.True(g_SaveData.m_curPlayer.IsStickerOn(s));
		}
		Assert.Equal(1, g_SaveData.m_curPlayer.GetCompletePagesCount());
		// The expected XP counts m_xpSticker eight times for the nine stickers placed, plus
		// m_xpPageAlbum once for the finished page.
		Assert.Equal(xp + 8 * g_Globals.m_xpSticker + g_Globals.m_xpPageAlbum, g_SaveData.m_curPlayer.GetXP());
		Assert.Equal(tokens + g_Globals.m_diamondPageAlbum, g_SaveData.m_curPlayer.GetTokens());
		Assert.True(GameObject.Find("AlbumShowPicture").activeInHierarchy);

		// Restarting with keepData keeps the save, so the finished page and its tokens have to
		// come back from saved data rather than from memory.
		Engine.Quit();
		Player.Start(keepData: true);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		Assert.Equal(1, g_SaveData.m_curPlayer.GetCompletePagesCount());
		Assert.Equal(tokens + g_Globals.m_diamondPageAlbum, g_SaveData.m_curPlayer.GetTokens());
	}
}
