// The scene table's part for the album (scene 11) and for what the album reaches in the boot scene:
// the store's pages and tabs, and the tips that a purchase or a level pops up.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The album's UI: its camera as NGUI sets a UI camera (orthographic, half the screen's height
	/// one unit, the root scaled so that a widget's unit is a pixel) with the UICamera that delivers its
	/// touches, the panels that it shows by name, the page of nine cells, the scrolled list of the
	/// player's stickers, and the prefabs of the list's items.</summary>
	static void Album(GameObject root)
	{
		var album = root.GetComponent<UIManagerAlbum>();
		Transform ui = UICameraRoot(root);
		Dialogs(ui);
		foreach (string panel in new[] { "AlbumTutorial", "AlbumPackOpen", "AlbumSwap", "AlbumTopBar", "AlbumDialogError" }) Node(ui, panel, false);
		Transform notifications = Node(ui, "AlbumNotifications", false);
		Node(notifications, "FBConnected");
		Node(notifications, "FBUnconnected");
		Transform swipe = Node(ui, "AlbumPackSwipe", false);
		Node(swipe, "ButtonOk", true, typeof(UIButton));
		Node(swipe, "LabelTitle", true, typeof(UILabel));
		Transform show = Node(ui, "AlbumPackShow", false);
		Node(Node(show, "Sticker_01"), "StickerPiece", true, typeof(StickerPiece));
		Node(Node(show, "Sticker_02"), "StickerPiece", true, typeof(StickerPiece));
		Node(Node(Node(ui, "AlbumSwapShow", false), "Sticker_01"), "StickerPiece", true, typeof(StickerPiece));
		Transform buy = Node(ui, "AlbumPopupBuy", false);
		for (int i = 0; i <= 3; i++)
		{
			Transform button = Node(buy, "ButtonPurchase" + i, true, typeof(UIButton));
			Node(button, "TextPrice", true, typeof(UILabel));
			Node(button, "Sprite", true, typeof(UISprite));
		}
		Transform picture = Node(ui, "AlbumShowPicture", false);
		album.m_albumShowPictureTexture = Node(picture, "Picture", true, typeof(UITexture)).GetComponent<UITexture>();
		album.m_albumShowPictureLabel = Node(picture, "LabelName", true, typeof(UILabel)).GetComponent<UILabel>();

		// the album: behind all, the screen's background takes a drop that misses the cells
		Transform view = Node(ui, "Album", false);
		Node(view, "Background", true, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1f);
		view.Find("Background").localPosition = new Vector3(0f, 0f, 100f);
		album.m_albumPage = Node(view, "Page");
		album.m_albumPage.localPosition = new Vector3(0f, 60f, 0f);
		album.m_pictureIllustrationNameLabel = Node(album.m_albumPage, "LabelName", true, typeof(UILabel)).GetComponent<UILabel>();
		album.m_pictureGridSticker = Node(album.m_albumPage, "Grid", true, typeof(UIGrid));
		album.m_pictureGridSticker.localPosition = new Vector3(-150f, 150f, 0f);
		AlbumGrid(album.m_pictureGridSticker, 3, 150f);
		for (int i = 1; i <= g_Globals.m_albumStickersPerPage; i++)
		{
			Transform cell = Node(album.m_pictureGridSticker, "StickerPicture" + i.ToString("D2"), true, typeof(StickerPicture));
			cell.GetComponent<StickerPicture>().m_button = AlbumButton(Node(cell, "Button", true, typeof(BoxCollider), typeof(UIButtonMessage)), "ButtonAlbumStickerScreen", 140f);
		}
		// a flick turns the page over its cells (pixels -160 to 280 from the screen's middle), above the list; or an arrow beside the page
		album.m_minY = -160f * ui.localScale.y;
		album.m_maxY = 280f * ui.localScale.y;
		album.m_pageNextButton = PageArrow(view, "ButtonPageNext", "ButtonAlbumNext", 320f, root);
		album.m_pagePrevButton = PageArrow(view, "ButtonPagePrev", "ButtonAlbumPrev", -320f, root);
		Transform stickers = Node(view, "Stickers", true, typeof(UIDraggablePanel));
		stickers.localPosition = new Vector3(-560f, -270f, 0f);
		album.m_userStickersList = Node(stickers, "List", true, typeof(UIGrid), typeof(UICenterOnChild));
		AlbumGrid(album.m_userStickersList, 0, 120f).sorted = true;

		// the list's first item: the packs to open, or the button that buys more
		album.m_firstItemUserStickersList = Prefab("FirstItem", 0);
		Transform pack = Child(album.m_firstItemUserStickersList, "Pack", typeof(TweenScale));
		AlbumButton(Child(pack, "ButtonOpen", typeof(BoxCollider), typeof(UIButtonMessage)), "ButtonAlbumStickerPack", 110f);
		Child(pack, "Counter", typeof(UILabel));
		AlbumButton(Child(Child(album.m_firstItemUserStickersList, "EmptyPack"), "ButtonBuy", typeof(BoxCollider), typeof(UIButtonMessage)), "ButtonAlbumGetMore", 110f);
		// a sticker of the list: its button is picked up and dragged onto its cell
		album.m_stickerPiecePrefab = Prefab("StickerPiece", 0, typeof(StickerPiece));
		Transform drag = Child(Child(album.m_stickerPiecePrefab, "Sticker"), "Button", typeof(BoxCollider), typeof(UIButtonMessage), typeof(DragAndDropSticker));
		drag.GetComponent<DragAndDropSticker>().m_target = album.m_stickerPiecePrefab;
		album.m_stickerPiecePrefab.GetComponent<StickerPiece>().m_button = AlbumButton(drag, "ButtonAlbumStickerOpened", 110f);

		// a thumb per page, and the corners of its nine cells, row by row from the top
		album.m_stickerThumbs = Textures(g_Globals.m_albumPages);
		album.m_UVRects = Enumerable.Range(0, 9).Select(i => new Vector2(i % 3 / 3f, (2 - i / 3) / 3f)).ToArray();
	}

	static UIGrid AlbumGrid(Transform t, int perLine, float cell)
	{
		var grid = t.GetComponent<UIGrid>();
		grid.maxPerLine = perLine;
		grid.cellWidth = grid.cellHeight = cell;
		return grid;
	}

	static UIButton PageArrow(Transform view, string name, string message, float x, GameObject album)
	{
		Transform arrow = Node(view, name, true, typeof(UIButton), typeof(BoxCollider), typeof(UIButtonMessage));
		arrow.localPosition = new Vector3(x, 60f, 0f);
		AlbumButton(arrow, message, 110f).GetComponent<UIButtonMessage>().target = album;
		return arrow.GetComponent<UIButton>();
	}

	/// <summary>A square button of NGUI: its collider and the message that a tap sends (the code sets the target).</summary>
	static GameObject AlbumButton(Transform t, string message, float size)
	{
		GameObject go = t.gameObject;
		go.GetComponent<BoxCollider>().size = new Vector3(size, size, 1f);
		go.GetComponent<UIButtonMessage>().functionName = message;
		return go;
	}

	/// <summary>The store (in the boot scene, kept for the run by UIStoreManager): its panel with a page
	/// and a tab per StoreType (a tab named by the type's two digits, as ButtonStoreTab reads it), the
	/// sticker packs on their page (the price list's entries from 12, as the album reads them), and the
	/// tips, one prefab per TipType, that a purchase or a level pops up wherever the player is.</summary>
	static void Store(UIStoreManager store)
	{
		store.storePanel = Node(store.transform, "StorePanel", false, typeof(StorePanel)).gameObject;
		string[] types = Enum.GetNames(typeof(StoreType));
		store.m_pages = types.Select(t => Node(store.storePanel.transform, "Page" + t).gameObject).ToArray();
		store.m_Tabs = types.Select((t, i) => Node(store.storePanel.transform, "Tab" + i.ToString("D2")).gameObject).ToArray();
		for (int i = 0; i < 4; i++)
			Node(store.m_pages[(int)StoreType.Sticker].transform, "ItemSticker" + i, true, typeof(StoreItemSticker)).GetComponent<StoreItemSticker>().index = 12 + i;
		StoreItems(store);

		var tips = Node(store.transform, "TipsPanelUI", true, typeof(TipsPanelUI)).GetComponent<TipsPanelUI>();
		tips.prefabs = new[] { Prefab("TipSuit", 0, typeof(TipSuitControl)), Prefab("TipDiamond", 0, typeof(TipDiamondControl)),
			Prefab("TipCost", 0, typeof(TipCostControl)), Prefab("TipSticker", 0, typeof(TipStickerControl)) };
		tips.prefabs[(int)TipType.tipSuit].GetComponent<TipSuitControl>().textures = Textures(g_Globals.m_maxSuits);
		tips.prefabs[(int)TipType.tipCost].GetComponent<TipCostControl>().textures = Textures(g_Globals.m_maxSuits);
	}
}
