/*
 * Runs the sticker album screen as a state machine over AlbumState. EnterAlbumState first has
 * LeaveAlbumState hide the old state's panels, then shows and enables the new state's panels.
 * UpdateAlbumState, called from Update, runs the current state's work each frame. The album shows
 * one page of nine stickers at a time, numbered 1 to 108 over twelve pages. UpdatePicture and
 * UpdateUserStickersList rebuild the page grid and the owned-sticker list from the player's save
 * data. Opening, buying and trading stickers each move through their own states, with results
 * coming back through SyncGame status fields or flags such as m_updateImgs and m_isBuyingPacks
 * that the per-frame update consumes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Button handlers below are reached by name: UIButtonMessage components get this object as their
/// target when the lists and grid are built, so renaming a handler breaks the button that calls it.
/// </summary>
public class UIManagerAlbum : UIManager
{
    /// <summary>
    /// Serves as the last page number, where ButtonAlbumNext and the next arrow stop at 12. It is
    /// also the base index of the four pack offers in PlayerDiamondManager's price list, entries 12
    /// to 15.
    /// </summary>
    private const int m_maxPictures = 12; // 108 stickers / 9 stickers per page
    /// <summary>
    /// Static so that the static PutStickerOn can raise it. The ViewAlbum branch of
    /// UpdateAlbumState clears it, plays the paste sound, rebuilds the page and list, and awards
    /// XP.
    /// </summary>
    public static bool m_updateImgs = false;

    private const string m_imgsPath = "Stickers/";
    /// <summary>
    /// State whose panels are shown and whose branch UpdateAlbumState runs each frame.
    /// </summary>
    private AlbumState m_state;
    private AlbumState m_lastState;

    /// <summary>
    /// 1-based number of the selected page, from 1 to m_maxPictures. The page-flip animation
    /// follows it, so the drawn page m_pageCurAnim can lag behind it for a few frames.
    /// </summary>
    private int m_selPicture = 1;
    /// <summary>
    /// Countdown in seconds before the page is shared, where a negative value means no share is
    /// pending. It is decremented only in the ViewPicture update and only while the player is
    /// connected.
    /// </summary>
    private float m_sharePictureOnConnect = -1f;
    /// <summary>
    /// Arming flags for the pack swipe and the page flick. Each is cleared once its gesture fires
    /// and set again only when a touch ends or is cancelled, so one drag triggers at most one
    /// action.
    /// </summary>
    private bool m_detectSwipe = true;
    public bool m_detectFlick = true;
    /// <summary>
    /// While zero or above, it counts down in ViewAlbum and hides the lives bar when it drops below
    /// zero. At -1 no countdown runs.
    /// </summary>
    private float m_buyingPacksTimer = -1f;

    /// <summary>
    /// Overlay whose UIPanel alpha Update fades toward 1 while m_isLoading is set and toward 0
    /// otherwise. Its child collider is enabled only while loading, so it blocks input during the
    /// fade to another scene.
    /// </summary>
    public GameObject m_loadingOverlay;
    private bool m_isLoading = false;
    /// <summary>
    /// Set together with m_isLoading by ButtonAlbumLevelSelect, and cleared when scene 1 is
    /// requested so the load happens once.
    /// </summary>
    private bool m_loadMainScene = false;

    //--------- SOUND CONFIGURATION

    [HideInInspector]
    public AudioSource m_srcSongAlbumLoop;
    /// <summary>
    /// The looping source built in Start plays m_songAlbum. The other clips are played one-shot
    /// through PlayClipAtPoint or SoundMan by state changes and gestures.
    /// </summary>
    public AudioClip m_songAlbum;
    public AudioClip m_sndPutStickerOn;
    public AudioClip m_sndStickerPick;
    public AudioClip m_sndOpenStickerPack;
    public AudioClip m_sndPageComplete;
    public AudioClip m_sndFlick;
    public AudioClip m_sndNewSticker;

    //--------- VARIABLES CONFIGURATION

    public Transform m_firstItemUserStickersList;
    /// <summary>
    /// Template for each owned-sticker entry added by UpdateUserStickersList; its localScale is
    /// copied onto every clone.
    /// </summary>
    public Transform m_stickerPiecePrefab;
    /// <summary>
    /// Parent of the page's sticker slots. UpdatePicture treats child i as sticker (page-1)*9+i+1
    /// and counts the page complete at nine pasted slots.
    /// </summary>
    public Transform m_pictureGridSticker;
    public Transform m_userStickersList;
    /// <summary>
    /// One thumbnail sheet per page. Sticker n uses m_stickerThumbs[(n-1)/9] with UV offset
    /// m_UVRects[(n-1)%9], so for n = 23 that is sheet 2, the third page, and rect 4.
    /// </summary>
    public Texture2D[] m_stickerThumbs;
    public UILabel m_pictureIllustrationNameLabel;
    public UILabel m_albumShowPictureLabel;
    public UITexture m_albumShowPictureTexture;

    /// <summary>
    /// Notification list and the prefabs FillNotificationsList clones into it. It adds one tab per
    /// swap offer, or the empty tab, then the invite tab and the ender. m_notificationsCounter
    /// shows the unread count computed in Update.
    /// </summary>
    public Transform m_notificationsList;
    public Transform m_notificationsTab;
    public Transform m_notificationsTabInvitePrefab;
    public Transform m_notificationsTabEnderPrefab;
    public Transform m_notificationsTabEmptyPrefab;
    public Transform m_notificationsCounter;

    /// <summary>
    /// Prefabs cloned by FillSwapStickerList: one tab per friend who can trade the selected
    /// sticker, then an ender.
    /// </summary>
    public Transform m_swapStickerTabPrefab;
    public Transform m_swapStickerTabEnderPrefab;
    public Transform m_swapStickerList;
    public Transform m_swapStickerPiecePrefab;

    public string m_openPackScreenMsg;

    /// <summary>
    /// Legacy Animation roots: the pack plays 'Open' and 'FlyAway', and the shown stickers play
    /// 'AnimShowPack'. Entering SwipePack resets both to their first frame.
    /// </summary>
    public Transform m_animOpenPack = null;
    public Transform m_animShowPack = null;

    /// <summary>
    /// The page-flip code in the ViewAlbum update slides these three horizontally, all with the
    /// same x offset.
    /// </summary>
    public Transform m_albumPage = null;
    public Transform m_albumPageBorder = null;
    public Transform m_albumPageBG = null;

    /// <summary>
    /// Each arrow is shown only when there is a page in its direction. After a flick ends, their
    /// pressed state is cleared with OnPress(false).
    /// </summary>
    public UIButton m_pageNextButton = null;
    public UIButton m_pagePrevButton = null;

    /// <summary>
    /// Set when tapping an owned sticker moves the selection to another page.
    /// </summary>
    private bool m_isPictureChanged = false;
    /// <summary>
    /// Written by UpdatePicture: true when all nine slots of the last built page are pasted. It
    /// decides whether a paste awards the large XP amount and whether tapping the page opens
    /// ViewPicture.
    /// </summary>
    private bool m_isPictureComplete = false;
    /// <summary>
    /// Tracks the notifications toggle. LeaveAlbumState(ViewNotifications) clears it, so it cannot
    /// stay set after another state takes over.
    /// </summary>
    private bool m_isNotificationsOpen = false;

    /// <summary>
    /// Facebook connection state at Start. Update reloads a scene once a connection comes up that
    /// was not there at Start.
    /// </summary>
    private bool m_wasConnectedtoFb = false;

    /// <summary>
    /// Offset pairs for the nine cells of a thumbnail sheet, indexed by (sticker-1)%9 and passed to
    /// StickerPiece.UpdateUV as x and y.
    /// </summary>
    public Vector2[] m_UVRects;
    /// <summary>
    /// Sticker the user asked to trade for. It is set from the tapped slot and read by
    /// FillSwapStickerList, the ShowSticker setup and LeaveAlbumState(ShowSticker).
    /// </summary>
    private int m_swapStickerSelNum = 0;

    //------------ PAGE FLIP ADJUST
    private int m_pageCurAnim;
    /// <summary>
    /// Page-flip state. m_pageCurAnim is the page currently drawn and m_pageTgtAnim the page to
    /// reach. m_pageStaAnim is the phase: -1 sliding out, 1 sliding in, 0 idle. m_pageDirAnim is
    /// the sign of the motion and m_pageEfxAnim the 0 to 1 progress within a phase.
    /// </summary>
    private int m_pageStaAnim;
    private float m_pageDirAnim;
    private float m_pageEfxAnim;
    private int m_pageTgtAnim;
    public static bool m_isDraggingSticker = false; // If true, then the pageflip is disabled
    // For pre-iPhone5 resolutions
    public float m_minY;
    /// <summary>
    /// World-space y band, reached through UICamera.currentCamera, inside which a horizontal drag
    /// counts as a page flick.
    /// </summary>
    public float m_maxY;

    //--------- Share picture using FB
    public string m_albumShareLink;
    public string m_albumShareImgLink;

    // BuyPack managment
    private bool m_isBuyingPacks = false;

    // Invite friends dialog managment
    private int m_invitedFriendsCount;

    /// <summary>
    /// Set by the first Awake; later instances leave it unchanged.
    /// </summary>
    public static UIManagerAlbum Instance;

    /// <summary>
    /// Handed to UIManagerMain.m_startState when leaving the album, so the main scene starts in
    /// this state.
    /// </summary>
    public static GameState albumBackState;

    public string m_inviteFriendsMsg;
    public string m_inviteFriendsTitle;

    //--------- NGUI built-in functions

    public override void Awake()
    {
        base.Awake();
        if (Instance == null)
            Instance = this;
    }


    // Use this for initialization
    public override void Start()
    {
        base.Start();

        // Turns off SyncGame's sync flag and multitouch while the album is shown.
        // ButtonAlbumLevelSelect turns multitouch back on before leaving.
        SyncGame.g_syncEnabled = false;

        Input.multiTouchEnabled = false;


        // Init screen audio source
        m_srcSongAlbumLoop = gameObject.AddComponent<AudioSource>();
        // The loop source is added at runtime and plays only when neither music nor sound is
        // muted.
        m_srcSongAlbumLoop.clip = m_songAlbum;
        m_srcSongAlbumLoop.loop = true;

        //	Play Album song
        if ((!g_SaveData.m_game.IsMusicMute()) && (!g_SaveData.m_game.IsSoundMute()))
        {
            m_srcSongAlbumLoop.Play();
        }

        // The overlay starts active. With m_isLoading false, Update fades its panel alpha down at
        // 2 per second and keeps its collider off.
        m_loadingOverlay.SetActive(true);

        // Passing true wires every grid slot's button to this object once; later calls pass false
        // and leave the targets as they are.
        UpdatePicture(m_selPicture, true);

        UpdateUserStickersList();

        // Must come before EnterAlbumState. With Null, LeaveAlbumState matches no case, and the
        // equality check in EnterAlbumState cannot skip ViewAlbum.
        m_state = AlbumState.Null;

        // Baselines compared later: the invite count in the ViewNotifications update, and the
        // Facebook connection in Update.
        m_invitedFriendsCount = g_SaveData.m_curPlayer.GetInvitedFriends();
        m_wasConnectedtoFb = g_FacebookSync.IsConnectedToFacebook();

        // Passes the number of complete pages to the achievements each time the album starts.
        g_SaveData.m_curPlayer.GetAchievements().NewByCompletePictures(g_SaveData.m_curPlayer.GetCompletePagesCount());

        EnterAlbumState(AlbumState.ViewAlbum);
    }

    void OnDestroy()
    {
    }

    #region Button Functions 

    // These functions are used to populate the User Stickers List container and to update Pictures
    public void UpdateUserStickersList()
    {
        // Delete children
        foreach (Transform child in m_userStickersList)
        {
            // Destroy takes effect at the end of the frame, so the old entries still count in
            // childCount until then.
            Destroy(child.gameObject);
        }

        // Rebuilds the owned-sticker list. Child 0 is a pack entry that shows either the
        // unopened-pack button with its count or the buy button. After it comes one entry per
        // sticker whose m_countOff is above zero, showing its number, its count only above 1, and
        // the paste glyph while that sticker is not on the page.
        bool bWithStickerPack = (g_SaveData.m_curPlayer.GetStickerPacksToOpen() > 0);

        // Create the first item
        Transform firstItemUserSticker = NGUITools.AddChild(m_userStickersList.gameObject, m_firstItemUserStickersList.gameObject).transform;
        // The 000_ prefix keeps this entry alphabetically ahead of the sticker entries, which are
        // named by three-digit number: sticker 7 becomes 007_Sticker. Refresh finds the entry by
        // this name.
        firstItemUserSticker.name = "000_FirstItem";
        firstItemUserSticker.localScale = m_firstItemUserStickersList.localScale;
        firstItemUserSticker.localPosition = m_firstItemUserStickersList.localPosition;

        Transform stickerPack = FindTransform("Pack", firstItemUserSticker);
        Transform stickerPackEmpty = FindTransform("EmptyPack", firstItemUserSticker);

        NGUITools.SetActive(stickerPack.gameObject, bWithStickerPack);
        NGUITools.SetActive(stickerPackEmpty.gameObject, !bWithStickerPack);

        // Init buttons
        FindTransform("ButtonOpen", stickerPack).GetComponent<UIButtonMessage>().target = gameObject;
        FindTransform("ButtonBuy", stickerPackEmpty).GetComponent<UIButtonMessage>().target = gameObject;

        // Set counters
        if (bWithStickerPack)
            FindTransform("Counter", firstItemUserSticker).GetComponent<UILabel>().text = "x" + g_SaveData.m_curPlayer.GetStickerPacksToOpen().ToString();

        StickerInfo[] userStickers = g_SaveData.m_curPlayer.GetStickersInfo();
        if (userStickers.Length > 0)
        {
            foreach (StickerInfo stickerInfo in userStickers)
            {

                if (stickerInfo.m_countOff > 0)
                {  //Add Item
                    Transform stickerPiece = NGUITools.AddChild(m_userStickersList.gameObject, m_stickerPiecePrefab.gameObject).transform;
                    StickerPiece stPie = stickerPiece.GetComponent<StickerPiece>();

                    stickerPiece.name = stickerInfo.m_num.ToString("D3") + "_Sticker";
                    stickerPiece.localScale = m_stickerPiecePrefab.localScale;
                    // Each sticker entry is pulled 10 units toward negative z from where AddChild
                    // placed it.
                    stickerPiece.localPosition = new Vector3(stickerPiece.localPosition.x, stickerPiece.localPosition.y, stickerPiece.localPosition.z - 10);

                    stPie.m_stickerNumberLabel.text = stickerInfo.m_num.ToString("D2");
                    stPie.m_stickerCounter.text = "x" + stickerInfo.m_countOff.ToString();
                    stPie.m_stickerPicture.mainTexture = m_stickerThumbs[(stickerInfo.m_num - 1) / 9];
                    stPie.m_stickerNumber = stickerInfo.m_num;
                    stPie.UpdateUV(m_UVRects[(stickerInfo.m_num - 1) % 9].x, m_UVRects[(stickerInfo.m_num - 1) % 9].y);
                    // The counter and its background appear only for two or more copies; a single
                    // copy shows no number.
                    NGUITools.SetActive(stPie.m_stickerCounterBG.gameObject, stickerInfo.m_countOff > 1);
                    NGUITools.SetActive(stPie.m_stickerCounter.gameObject, stickerInfo.m_countOff > 1);
                    NGUITools.SetActive(stPie.m_pasteGlyph.gameObject, !stickerInfo.m_isOn);
                    stPie.m_button.GetComponent<UIButtonMessage>().target = gameObject;
                }
            }
            // Asks the UIGrid to lay out the new children. When the player has no stickers this is
            // skipped and the pack entry keeps the template's position.
            m_userStickersList.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    /// <summary>
    /// Redraws the nine slots of page pictureNum. Each slot gets the page texture and its sticker
    /// number (page 3 covers 19 to 27), then shows the pasted sticker if it is on. Otherwise it
    /// shows a paste hint when the player holds a copy, a swap hint when some friend can trade it,
    /// or neither. The count of pasted slots sets m_isPictureComplete and the name label.
    /// </summary>
    public void UpdatePicture(int pictureNum, bool targetButton = false)
    {
        // The page texture is loaded by two-digit number: page 4 loads Stickers/Sticker04. All
        // nine slots share it, which is why ViewPicture can read it from slot 0.
        string path = "Stickers/Sticker" + pictureNum.ToString("D2");
        Texture2D tempTexture = Resources.Load(path, typeof(Texture2D)) as Texture2D;

        //Count stickers on to full complete picture
        int stickersCount = 0;

        for (int i = 0; i < m_pictureGridSticker.childCount; ++i)
        {
            Transform gridItem = m_pictureGridSticker.GetChild(i);

            StickerPicture gridItemComponent = gridItem.GetComponent<StickerPicture>();
            if (targetButton)
                gridItemComponent.m_button.GetComponent<UIButtonMessage>().target = gameObject;

            int stickerNum = (pictureNum - 1) * 9 + (i + 1);

            gridItemComponent.m_stickerTexture.mainTexture = tempTexture;
            gridItemComponent.m_stickerNumberLabel.text = stickerNum.ToString("D2");
            gridItemComponent.m_stickerNumber = stickerNum;

            if (g_SaveData.m_curPlayer.IsStickerOn(stickerNum))
            {
                ++stickersCount;
                NGUITools.SetActive(gridItemComponent.m_stickerPanel.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(gridItemComponent.m_stickerPanel.gameObject.gameObject, false);
                // GetStickerCount with true decides the paste hint. The friends who could swap are
                // looked up only when it returns zero.
                if (g_SaveData.m_curPlayer.GetStickerCount(stickerNum, true) > 0)
                {
                    NGUITools.SetActive(gridItemComponent.m_swapGlyph.gameObject, false);
                    NGUITools.SetActive(gridItemComponent.m_swapLabel.gameObject, false);
                    NGUITools.SetActive(gridItemComponent.m_pasteGlyph.gameObject, true);
                    NGUITools.SetActive(gridItemComponent.m_pasteLabel.gameObject, true);
                }
                else
                {
                    List<PlayerSaveData> availableFriends = g_SaveData.m_curPlayer.GetFriendsSwapSticker(stickerNum);
                    if (availableFriends.Count > 0)
                    {
                        NGUITools.SetActive(gridItemComponent.m_swapGlyph.gameObject, true);
                        NGUITools.SetActive(gridItemComponent.m_swapLabel.gameObject, true);
                        NGUITools.SetActive(gridItemComponent.m_pasteGlyph.gameObject, false);
                        NGUITools.SetActive(gridItemComponent.m_pasteLabel.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(gridItemComponent.m_swapGlyph.gameObject, false);
                        NGUITools.SetActive(gridItemComponent.m_swapLabel.gameObject, false);
                        NGUITools.SetActive(gridItemComponent.m_pasteGlyph.gameObject, false);
                        NGUITools.SetActive(gridItemComponent.m_pasteLabel.gameObject, false);
                    }
                }
            }
        }
        //Manager Complete Picture
        if (stickersCount == 9)
        {
            m_isPictureComplete = true;
            NGUITools.SetActive(m_pictureIllustrationNameLabel.gameObject, true);
            m_pictureIllustrationNameLabel.text = Localization.Localize("Album_Picture_" + m_selPicture + "_Text");
        }
        else
        {
            m_isPictureComplete = false;
            NGUITools.SetActive(m_pictureIllustrationNameLabel.gameObject, false);
        }
    }

    /// <summary>
    /// Rebuilds the notification list from the player's swap offers. An offer gets a tab only if
    /// its friend's data is found by Facebook id, and that offer is marked read, which drops it
    /// from the unread counter on the next Update. With an empty offer list, the empty tab is added
    /// instead. The invite tab and the ender are appended in every case.
    /// </summary>
    public void FillNotificationsList()
    {

        // Delete all current notifications
        foreach (Transform child in m_notificationsList)
        {
            Destroy(child.gameObject);
        }

        // Take all new stickers swap offers
        List<StickerSwap> stickerSwapOffers = g_SaveData.m_curPlayer.GetStickerSwapList();
        Transform albumNotification = FindTransform("AlbumNotifications", transform);
        if (stickerSwapOffers.Count > 0)
        {
            // Activates the list's parent only when there are offers; the empty case leaves it as
            // it was.
            NGUITools.SetActive(m_notificationsList.transform.parent.gameObject, true);
            foreach (StickerSwap ss in stickerSwapOffers)
            {
                PlayerSaveData pSD = g_SaveData.GetPlayerDataByFbId(ss.GetFriendFbId());
                if (pSD != null)
                {
                    ss.SetRead();
                    Transform notificationTab = NGUITools.AddChild(m_notificationsList.gameObject, m_notificationsTab.gameObject).transform;
                    notificationTab.name = "NotificationTab";
                    notificationTab.localScale = m_notificationsTab.localScale;
                    notificationTab.localPosition = new Vector3(notificationTab.localPosition.x, notificationTab.localPosition.y, -1);

                    // Format arguments are the friend's name, then the friend's sticker and the
                    // player's sticker, both as two digits.
                    FindTransform("Text", notificationTab).GetComponent<UILabel>().text =
                    string.Format(Localization.Localize("Album_Notifications_Msg"), pSD.GetFacebook().GetName(), ss.GetFriendStickerNum().ToString("D2"), ss.GetMyStickerNum().ToString("D2"));
                    notificationTab.GetComponent<UIFBPortrait>().m_psd = pSD;

                }
            }
        }
        else
        {
            Transform emptyTab = NGUITools.AddChild(m_notificationsList.gameObject, m_notificationsTabEmptyPrefab.gameObject).transform;
            // The names z_empty, zz_InviteFriends and zzzz_ender sort alphabetically after
            // NotificationTab, in that order.
            emptyTab.name = "z_empty";
            emptyTab.localScale = m_notificationsTabEmptyPrefab.localScale;
            emptyTab.localPosition = new Vector3(emptyTab.localPosition.x, emptyTab.localPosition.y, emptyTab.localPosition.z - 10);
        }

        // Add tab of invitar friends
        Transform inviteFriendsTab = NGUITools.AddChild(m_notificationsList.gameObject, m_notificationsTabInvitePrefab.gameObject).transform;
        inviteFriendsTab.name = "zz_InviteFriends";
        FindTransform("ButtonInviteFriend", inviteFriendsTab).GetComponent<UIButtonMessage>().target = gameObject;

        inviteFriendsTab.localScale = m_notificationsTabInvitePrefab.localScale;
        inviteFriendsTab.localPosition = new Vector3(inviteFriendsTab.localPosition.x, inviteFriendsTab.localPosition.y, inviteFriendsTab.localPosition.z - 10);
        // The sticker offer on the invite tab shows only while the player has invited fewer than
        // 10 friends.
        NGUITools.SetActive(FindTransform("StickerOffer", inviteFriendsTab).gameObject, (g_SaveData.m_curPlayer.GetInvitedFriends() < 10));

        //Ender
        Transform enderTab = NGUITools.AddChild(m_notificationsList.gameObject, m_notificationsTabEnderPrefab.gameObject).transform;
        enderTab.name = "zzzz_ender";
        enderTab.localScale = m_notificationsTabEnderPrefab.localScale;
        enderTab.localPosition = new Vector3(enderTab.localPosition.x, enderTab.localPosition.y, enderTab.localPosition.z - 10);
        // The ender repositions itself before the grid is told to reposition its children.
        enderTab.GetComponent<RepositionEnder>().repositionEnder();

        m_notificationsList.GetComponent<UIGrid>().repositionNow = true;

    }

    /// <summary>
    /// Rebuilds the trade list for m_swapStickerSelNum with one tab per friend from
    /// GetFriendsSwapSticker, each holding two pieces. Piece 0 is the wanted sticker with the
    /// friend's portrait. Piece 1 is the sticker the player would give, chosen by
    /// GetMyStickerNumForSwap, with the player's portrait. Both numbers are stored on the SwapTab
    /// for ButtonAlbumSwapTab. An empty friend list gives no tabs, but the ender is still added.
    /// </summary>
    public void FillSwapStickerList()
    {

        // Delete children
        foreach (Transform child in m_swapStickerList)
        {
            Destroy(child.gameObject);
        }

        // friends list
        List<PlayerSaveData> friends = g_SaveData.m_curPlayer.GetFriendsSwapSticker(m_swapStickerSelNum);
        foreach (PlayerSaveData friend in friends)
        {
            Transform swapTab = NGUITools.AddChild(m_swapStickerList.gameObject, m_swapStickerTabPrefab.gameObject).transform;

            SwapTab swapTabSc = swapTab.GetComponent<SwapTab>();

            swapTab.name = "SwapTab";
            swapTab.localScale = m_swapStickerTabPrefab.localScale;
            swapTab.localPosition = new Vector3(swapTab.localPosition.x, swapTab.localPosition.y, swapTab.localPosition.z - 10);

            swapTab.GetComponent<SwapTab>().m_friendId = friend.GetFacebook().GetId();
            swapTab.FindChild("Button").GetComponent<UIButtonMessage>().target = gameObject;

            // Expects the tab's grid to have at least two children, one per side of the trade.
            for (int i = 0; i < 2; ++i)
            {

                Transform swapPiece = swapTabSc.m_grid.transform.GetChild(i);
                StickerPiece stPie = swapPiece.GetComponent<StickerPiece>();

                int stickerNum = i == 0 ? m_swapStickerSelNum : g_SaveData.m_curPlayer.GetMyStickerNumForSwap(friend);

                if (i == 0)
                    swapTabSc.m_friendStickerNum = stickerNum;
                else
                    swapTabSc.m_myStickerNum = stickerNum;

                // Both pieces show the player's own count of that sticker from GetStickerCount
                // with true.
                int count = g_SaveData.m_curPlayer.GetStickerCount(stickerNum, true);

                stPie.m_stickerNumberLabel.text = stickerNum.ToString("D2");
                stPie.m_stickerCounter.text = "x" + count.ToString();
                stPie.m_stickerPicture.mainTexture = m_stickerThumbs[(stickerNum - 1) / 9];
                stPie.m_stickerNumber = m_swapStickerSelNum;
                stPie.UpdateUV(m_UVRects[(stickerNum - 1) % 9].x, m_UVRects[(stickerNum - 1) % 9].y);
                swapPiece.GetComponent<UIFBPortrait>().m_psd = i == 0 ? friend : g_SaveData.m_curPlayer;

                NGUITools.SetActive(stPie.m_stickerCounter.gameObject, count > 1);
                NGUITools.SetActive(stPie.m_stickerCounterBG.gameObject, count > 1);
                // Only the wanted sticker carries the paste glyph; both show a portrait.
                NGUITools.SetActive(stPie.m_pasteGlyph.gameObject, i == 0);
                NGUITools.SetActive(stPie.m_fbPortrait.gameObject, true);                
            }
        }

        //Ender
        Transform enderTab = NGUITools.AddChild(m_swapStickerList.gameObject, m_swapStickerTabEnderPrefab.gameObject).transform;
        enderTab.name = "zzzz_ender";
        enderTab.localScale = m_swapStickerTabEnderPrefab.localScale;
        enderTab.localPosition = new Vector3(enderTab.localPosition.x, enderTab.localPosition.y, enderTab.localPosition.z - 10);
        enderTab.GetComponent<RepositionEnder>().repositionEnder();
    }

    // TO MAKE THE CURSOR APPLY THE RIGHT TEXCOORDS FOR SPRITES.
    public void StickerNumToCoord(int stickerNum, out int x, out int y)
    {
        // Maps a sticker number to a column and row of a 3 by 3 sheet from stickerNum % 9. For 5,
        // num is 5, so x is 2 and y is 1. For 9, num is 0, so x and y are both 0.
        int num = stickerNum % 9;
        x = num % 3;
        y = num / 3;
    }

    /// <summary>
    /// Static entry point for pasting a slot's sticker. Only when the save data accepts the paste
    /// does the slot play its particles and show the pasted panel. The rest of the refresh is
    /// deferred through m_updateImgs to the ViewAlbum update.
    /// </summary>
    public static void PutStickerOn(StickerPicture sp)
    {
        // Put sticker on
        bool wasPutOn = g_SaveData.m_curPlayer.PutStickerOn(sp.m_stickerNumber);

        if (wasPutOn)
        {
            ((Component)sp.m_particles).renderer.enabled = true;
            sp.m_particles.Play();
            NGUITools.SetActive(sp.m_stickerPanel.gameObject, true);
            m_updateImgs = true;
        }
    }

    /// <summary>
    /// Binary search over the owned-sticker list by sticker number. It starts at index 1 because
    /// index 0 is the pack entry, and it relies on the later entries being in ascending sticker
    /// number. With stickers 3, 8 and 15 at indices 1 to 3, a search for 15 checks index 2 (8),
    /// sets low to 3 and matches at index 3. It returns null if the sticker is absent, or if only
    /// the pack entry exists, where high is 0.
    /// </summary>
    private Transform GetUserStickerTransform(int stickerNum)
    {
        // binary search
        int low = 1;
        int high = m_userStickersList.childCount - 1;
        Transform ret = null;

        while (low <= high)
        {
            int middle = (low + high) / 2;
            StickerPiece stickerTmp = m_userStickersList.GetChild(middle).GetComponent<StickerPiece>();

            if (stickerNum == stickerTmp.m_stickerNumber)
            {
                ret = stickerTmp.transform;
                return ret;
            }

            if (stickerNum < stickerTmp.m_stickerNumber)
            {
                high = middle - 1;
            }
            else
            {
                low = middle + 1;
            }
        }
        return null; //return Null if not found
    }
    #endregion


    // Update is called once per frame
    void Update()
    {
        // A Facebook connection that appears after Start reloads scene 11 once the connection is
        // ready, and skips the rest of this frame.
        if (g_FacebookSync.IsConnectedToFacebook() && !m_wasConnectedtoFb)
        {
            if (g_FacebookSync.IsConnectionReady())
            {
                Application.LoadLevel(11);
                return;
            }
        }

        // Early returns inside the state update end only that method, so the lives timer,
        // notification counter and overlay fade below still run every frame.
        UpdateAlbumState(Time.deltaTime);

        //Update Lifes timer;
        g_SaveData.m_game.UpdateLifeRegen(false);

        // Count New Notifications
        int newNotifications = 0;
        // Unread offers are recounted every frame, so marking offers read in FillNotificationsList
        // lowers the badge on the next frame.
        List<StickerSwap> stickersSwapList = g_SaveData.m_curPlayer.GetStickerSwapList();
        foreach (StickerSwap ss in stickersSwapList)
        {
            if (!ss.WasRead())
            {
                ++newNotifications;
            }
        }

        // Notification Explamation
        if (newNotifications > 0)
        {
            FindTransform("NotificationCounter", m_notificationsCounter).GetComponent<UILabel>().text = newNotifications.ToString();
            NGUITools.SetActive(m_notificationsCounter.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(m_notificationsCounter.gameObject, false);
        }


        //Loading Scene
        if (m_isLoading)
        {
            // While loading, the overlay collider is enabled and the panel alpha rises by 2 per
            // second, so a fade from 0 takes half a second. When it reaches 1, scene 1 is loaded
            // once, provided m_loadMainScene is set.
            Collider loadColl = m_loadingOverlay.GetComponentInChildren<Collider>();
            loadColl.enabled = true;

            UIPanel loadingLabel = m_loadingOverlay.GetComponentInChildren<UIPanel>();
            if (loadingLabel.alpha < 1.0f)
            {
                loadingLabel.alpha += Time.deltaTime * 2;
                if (loadingLabel.alpha >= 1.0f)
                {
                    loadingLabel.alpha = 1.0f;
                    if (m_loadMainScene)
                    {
                        m_loadMainScene = false;
                        Application.LoadLevel(1);
                    }
                }
            }
        }
        else
        {
            // Otherwise the collider is off and the alpha falls at the same rate, clamped at 0.
            Collider loadColl = m_loadingOverlay.GetComponentInChildren<Collider>();
            loadColl.enabled = false;
            UIPanel loadingLabel = m_loadingOverlay.GetComponentInChildren<UIPanel>();
            if (loadingLabel.alpha > 0.0f)
            {
                loadingLabel.alpha -= Time.deltaTime * 2;
                if (loadingLabel.alpha < 0.0f)
                {
                    loadingLabel.alpha = 0.0f;
                }
            }
        }
    }
    #region State Managment

    /// <summary>
    /// Switches states. It returns at once if already in newState. Otherwise LeaveAlbumState runs
    /// while m_state still holds the old state, then the new state's panels are shown, enabled and
    /// set up. A setup may itself call EnterAlbumState, as ViewAlbum does when the tutorial balloon
    /// is pending, which leaves ViewAlbum straight away.
    /// </summary>
    private void EnterAlbumState(AlbumState newState)
    {
        if (m_state == newState)
            return;

        AlbumState lastState = m_state;
        LeaveAlbumState(m_state);
        m_state = newState;


        switch (m_state)
        {
            case AlbumState.ViewAlbum:
                SetVisibility("Album", true);

                Transform album = FindTransform("Album", transform);
                UIManager.SetEnabledButtons(album, true);

                // Resets the flip so the drawn page equals the selection and no slide is running.
                m_pageCurAnim = m_selPicture;
                m_pageStaAnim = 0;
                m_pageDirAnim = 0;
                m_pageEfxAnim = 0;
                m_pageTgtAnim = m_pageCurAnim;

                // When the main screen's balloon flag is set, ViewAlbum hands over to
                // FirstTutorial at once.
                if (UIManagerMain.m_showAlbumBalloon)
                {
                    EnterAlbumState(AlbumState.FirstTutorial);
                }
                break;
            case AlbumState.FirstTutorial:
                SetVisibility("Album, AlbumTutorial", true);

                album = FindTransform("Album", transform);
                UIManager.SetEnabledButtons(album, true);

                // Child 0 is the pack entry built by UpdateUserStickersList. It is moved to z -600
                // and its pack tween restarted; LeaveAlbumState restores z -10 and stops the
                // tween.
                Transform infoBox = m_userStickersList.GetChild(0);
                infoBox.localPosition = new Vector3(infoBox.localPosition.x, infoBox.localPosition.y, -600);
                TweenScale tweenScale = FindTransform("Pack", infoBox).GetComponent<TweenScale>();
                tweenScale.enabled = true;
                tweenScale.BroadcastMessage("Reset");
                tweenScale.BroadcastMessage("Play", true);
                break;
            case AlbumState.ViewNotifications:
                SetVisibility("Album, AlbumNotifications", true);

                Transform albumNotifications = FindTransform("AlbumNotifications", transform);
                UIManager.SetEnabledButtons(albumNotifications, true);

                // The notification list is built only when the save data shows a Facebook
                // connection. Otherwise the unconnected panel stays up until the ViewNotifications
                // update sees the connection become ready.
                if (g_SaveData.m_curPlayer.GetFacebook().IsConnected())
                {
                    NGUITools.SetActive(FindTransform("FBConnected", transform).gameObject, true);
                    NGUITools.SetActive(FindTransform("FBUnconnected", transform).gameObject, false);

                    FillNotificationsList();
                }
                else
                {
                    NGUITools.SetActive(FindTransform("FBConnected", transform).gameObject, false);
                    NGUITools.SetActive(FindTransform("FBUnconnected", transform).gameObject, true);
                }
                break;
            case AlbumState.ViewPicture:
                SetVisibility("Album, AlbumShowPicture", true);
                Transform showPicture = FindTransform("AlbumShowPicture", transform);
                UIManager.SetEnabledButtons(showPicture, true);

                // All slots share the page texture, so slot 0's texture is used for the full-size
                // view.
                Transform child = m_pictureGridSticker.GetChild(0);
                StickerPicture sp = child.GetComponent<StickerPicture>();

                m_albumShowPictureTexture.mainTexture = sp.m_stickerTexture.mainTexture;
                m_albumShowPictureLabel.text = m_pictureIllustrationNameLabel.text;
                // The album's name label is hidden while the picture is shown; LeaveAlbumState
                // turns it back on.
                NGUITools.SetActive(m_pictureIllustrationNameLabel.gameObject, false);

                AudioSource.PlayClipAtPoint(m_sndPageComplete, Vector3.zero);
                break;
            case AlbumState.SwipePack:
                SetVisibility("Album, AlbumPackSwipe, AlbumPackOpen", true);

                Transform albumPackSwipe = FindTransform("AlbumPackSwipe", transform);
                UIManager.SetEnabledButtons(albumPackSwipe, true);

                string title = string.Empty;
                if (g_SaveData.m_curPlayer.GetStickerPacksToOpen() > 1)
                {
                    // With more than one pack waiting, the plural title gets the pack count as its
                    // format argument.
                    title = string.Format(Localization.Localize("Album_PackSwipe_Title_Plural"), g_SaveData.m_curPlayer.GetStickerPacksToOpen());
                }
                else
                {
                    title = Localization.Localize("Album_PackSwipe_Title");
                }

                // During the first-time balloon the OK button is hidden, so the pack has to be
                // swiped open.
                if (UIManagerMain.m_showAlbumBalloon)
                {
                    NGUITools.SetActive(FindTransform("ButtonOk", albumPackSwipe).gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(FindTransform("ButtonOk", albumPackSwipe).gameObject, true);
                }

                FindTransform("LabelTitle", albumPackSwipe).GetComponent<UILabel>().text = title;

                //Reset animations
                m_animOpenPack.animation.Rewind();
                // Rewind, Play, Sample and Stop apply the first frame of each animation's default
                // clip and leave it stopped, so the pack starts closed.
                m_animOpenPack.animation.Play();
                m_animOpenPack.animation.Sample();
                m_animOpenPack.animation.Stop();

                m_animShowPack.animation.Rewind();
                m_animShowPack.animation.Play();
                m_animShowPack.animation.Sample();
                m_animShowPack.animation.Stop();

                break;
            case AlbumState.OpenPack:
                SetVisibility("Album, AlbumPackOpen", true);

                Transform albumPackOpen = FindTransform("AlbumPackOpen", transform);
                UIManager.SetEnabledButtons(albumPackOpen, true);

                // Plays the opening. The pack's contents were already chosen by
                // OpenStickerPackWhenOffLine before this state was entered.
                m_animOpenPack.animation.Play("Open");
                break;
            case AlbumState.ShowPack:
                SetVisibility("Album, AlbumPackOpen, AlbumPackShow", true);

                Transform albumPackShow = FindTransform("AlbumPackShow", transform);
                UIManager.SetEnabledButtons(albumPackShow, true);

                bool newStickerSnd = false;

                // Fills Sticker_01, Sticker_02 and so on, one per entry in
                // SyncGame.m_stickerPackOpenNewStickers. The numbers shown here are not
                // zero-padded.
                for (int i = 0; i < SyncGame.m_stickerPackOpenNewStickers.Count; ++i)
                {
                    StickerPiece stickerPiece = FindTransform("Sticker_0" + (1 + i), albumPackShow).GetChild(0).GetComponent<StickerPiece>();
                    int stickerNum = SyncGame.m_stickerPackOpenNewStickers[i];
                    int count = g_SaveData.m_curPlayer.GetStickerCount(stickerNum, true);

                    stickerPiece.m_stickerNumberLabel.text = stickerNum.ToString();
                    stickerPiece.m_stickerCounter.text = "x" + count.ToString();
                    stickerPiece.m_stickerPicture.mainTexture = m_stickerThumbs[(stickerNum - 1) / 9];
                    stickerPiece.UpdateUV(m_UVRects[(stickerNum - 1) % 9].x, m_UVRects[(stickerNum - 1) % 9].y);
                    bool b = !g_SaveData.m_curPlayer.IsStickerOn(stickerNum);
                    NGUITools.SetActive(stickerPiece.m_pasteGlyph.gameObject, b);
                    // The new-sticker sound plays once if any drawn sticker is not yet pasted and
                    // GetStickerCount with false returns 1 for it.
                    if (b && g_SaveData.m_curPlayer.GetStickerCount(stickerNum, false) == 1)
                        newStickerSnd = true;
                    NGUITools.SetActive(stickerPiece.m_stickerCounter.gameObject, count > 1);
                    NGUITools.SetActive(stickerPiece.m_stickerCounterBG.gameObject, count > 1);
                }

                if (newStickerSnd)
                    AudioSource.PlayClipAtPoint(m_sndNewSticker, Vector3.zero);

                // Seeing a pack clears the tutorial balloon, so later ViewAlbum entries skip
                // FirstTutorial.
                if (UIManagerMain.m_showAlbumBalloon)
                    UIManagerMain.m_showAlbumBalloon = false;

                // Page and list are rebuilt so their hints and counts include the new stickers.
                UpdatePicture(m_selPicture);

                UpdateUserStickersList();

                m_animShowPack.animation.Play("AnimShowPack");
                break;
            case AlbumState.BuyPack:
                SetVisibility("Album, AlbumPopupBuy", true);

                Transform albumPackPopupBuy = FindTransform("AlbumPopupBuy", transform);

                // The lives bar stays visible while the popup is open; LeaveAlbumState hides it.
                SetVisibleLivesBar(true);

                // Four buttons, ButtonPurchase0 to ButtonPurchase3, show the diamond price of
                // price-list entries 12 to 15, the same entries the four purchase handlers buy.
                for (int i = 0; i <= 3; i++)
                {
                    Transform goBtnBuyPowerUp = FindTransform("ButtonPurchase" + i, albumPackPopupBuy);
                    Transform TextPrice = FindTransform("TextPrice", goBtnBuyPowerUp);
                    Transform Sprite = FindTransform("Sprite", goBtnBuyPowerUp);

                    DiamondCommodityMessage diamondCM = PlayerDiamondManager.Instance.DiamondPriceList[m_maxPictures + i];
                    UILabel temp = TextPrice.GetComponent<UILabel>();
                    temp.text = diamondCM.DiamondNumber.ToString();
                    temp.lineWidth = 300;
                    TextPrice.localPosition = new Vector3(245, TextPrice.localPosition.y, TextPrice.localPosition.z); ;
                    TextPrice.localScale = new Vector3(80, 80, TextPrice.localScale.z); ;
                }
                UIManager.SetEnabledButtons(albumPackPopupBuy, true);

                break;
            case AlbumState.TradeSticker:
                //Show tradeSticker popup
                SetVisibility("Album, AlbumSwap", true);
                Transform albumSwap = FindTransform("AlbumSwap", transform);
                UIManager.SetEnabledButtons(albumSwap, true);

                Transform albumTopBar = FindTransform("AlbumTopBar", transform);

                // Builds the friend tabs for m_swapStickerSelNum, which ButtonAlbumStickerScreen
                // sets before entering this state.
                FillSwapStickerList();
                break;
            case AlbumState.ShowSticker:
                SetVisibility("Album, AlbumSwapShow", true);
                Transform albumSwapShow = FindTransform("AlbumSwapShow", transform);
                UIManager.SetEnabledButtons(albumSwapShow, true);

                // Shows the sticker just received by trade, with its count and paste glyph, then
                // rebuilds the page and list to include it.
                StickerPiece stPie = FindTransform("Sticker_01", albumSwapShow).GetChild(0).GetComponent<StickerPiece>();
                int stickerCount = g_SaveData.m_curPlayer.GetStickerCount(m_swapStickerSelNum, true);
                NGUITools.SetActive(stPie.m_stickerCounter.gameObject, stickerCount > 1);
                NGUITools.SetActive(stPie.m_stickerCounterBG.gameObject, stickerCount > 1);
                stPie.m_stickerNumberLabel.text = m_swapStickerSelNum.ToString();
                stPie.m_stickerCounter.text = "x" + stickerCount.ToString();
                stPie.m_stickerPicture.mainTexture = m_stickerThumbs[(m_swapStickerSelNum - 1) / 9];
                stPie.UpdateUV(m_UVRects[(m_swapStickerSelNum - 1) % 9].x, m_UVRects[(m_swapStickerSelNum - 1) % 9].y);
                NGUITools.SetActive(stPie.m_pasteGlyph.gameObject, !g_SaveData.m_curPlayer.IsStickerOn(m_swapStickerSelNum));

                UpdatePicture(m_selPicture);

                UpdateUserStickersList();
                break;
        }
    }

    //---------------------------------------------------------------
    //------------------------------------------------------------ SDK
    //---------------------------------------------------------------

    void OnEnable()
    {
        // Registers Refresh with the store so a purchase there updates the pack entry. OnDisable
        // removes it with a new delegate, which compares equal because it has the same target and
        // method.
        UIStoreManager.instance.registerObjCall(new UIStoreManager.Call(Refresh));
    }

    void OnDisable()
    {
        UIStoreManager.instance.deRegisterObjCall(new UIStoreManager.Call(Refresh));
    }

    /// <summary>
    /// Lighter than UpdateUserStickersList: it updates only the pack entry's two panels and its
    /// counter, finding the entry by the name 000_FirstItem.
    /// </summary>
    private void Refresh()
    {
        bool bWithStickerPack = (g_SaveData.m_curPlayer.GetStickerPacksToOpen() > 0);

        Transform firstItemUserSticker = FindTransform("000_FirstItem", null);
        Transform stickerPack = FindTransform("Pack", firstItemUserSticker);
        Transform stickerPackEmpty = FindTransform("EmptyPack", firstItemUserSticker);

        NGUITools.SetActive(stickerPack.gameObject, bWithStickerPack);
        NGUITools.SetActive(stickerPackEmpty.gameObject, !bWithStickerPack);

        // Set counters
        if (bWithStickerPack)
            FindTransform("Counter", firstItemUserSticker).GetComponent<UILabel>().text = "x" + g_SaveData.m_curPlayer.GetStickerPacksToOpen().ToString();
    }
    //---------------------------------------------------------------
    //------------------------------------------------------------ SDK
    //---------------------------------------------------------------      

    private void LeaveAlbumState(AlbumState nextState)
    {

        // Switches on m_state, which EnterAlbumState has not replaced yet, so the setup of the
        // state being left is undone.
        switch (m_state)
        {
            case AlbumState.ViewAlbum:
                SetVisibility("Album", false);
                Transform album = FindTransform("Album", transform);
                UIManager.SetEnabledButtons(album, false);
                break;
            case AlbumState.FirstTutorial:
                SetVisibility("Album, AlbumTutorial", false);

                album = FindTransform("Album", transform);
                UIManager.SetEnabledButtons(album, false);


                Transform infoBox = m_userStickersList.GetChild(0);
                // Puts the pack entry back at z -10 and stops the tween started for the tutorial.
                infoBox.localPosition = new Vector3(infoBox.localPosition.x, infoBox.localPosition.y, -10);
                TweenScale tweenScale = FindTransform("Pack", infoBox).GetComponent<TweenScale>();
                tweenScale.BroadcastMessage("Reset");
                tweenScale.enabled = false;
                break;
            case AlbumState.ViewNotifications:
                SetVisibility("Album, AlbumNotifications", false);
                Transform albumNotifications = FindTransform("AlbumNotifications", transform);
                UIManager.SetEnabledButtons(albumNotifications, false);
                m_isNotificationsOpen = false;
                break;
            case AlbumState.ViewPicture:
                SetVisibility("Album, AlbumShowPicture", false);

                Transform showPicture = FindTransform("AlbumShowPicture", transform);
                UIManager.SetEnabledButtons(showPicture, false);

                // Restores the name label hidden on entering ViewPicture.
                NGUITools.SetActive(m_pictureIllustrationNameLabel.gameObject, true);
                break;
            case AlbumState.SwipePack:
                SetVisibility("Album, AlbumPackSwipe, AlbumPackOpen", false);

                Transform albumPackSwipe = FindTransform("AlbumPackSwipe", transform);
                UIManager.SetEnabledButtons(albumPackSwipe, false);
                break;
            case AlbumState.OpenPack:
                SetVisibility("Album, AlbumPackOpen", false);

                Transform albumOpenPack = FindTransform("AlbumPackOpen", transform);
                UIManager.SetEnabledButtons(albumOpenPack, false);
                break;
            case AlbumState.ShowPack:
                SetVisibility("Album, AlbumPackOpen, AlbumPackShow", false);

                Transform albumPackShow = FindTransform("AlbumPackShow", transform);
                UIManager.SetEnabledButtons(albumPackShow, false);
                break;
            case AlbumState.BuyPack:
                SetVisibility("Album, AlbumPopupBuy", false);

                Transform albumPackPopupBuy = FindTransform("AlbumPopupBuy", transform);

                // Hides the lives bar shown while the buy popup was open.
                SetVisibleLivesBar(false);
                UIManager.SetEnabledButtons(albumPackPopupBuy, false);

                break;
            case AlbumState.TradeSticker:
                SetVisibility("Album, AlbumSwap", false);
                Transform albumSwap = FindTransform("AlbumSwap", transform);
                UIManager.SetEnabledButtons(albumSwap, false);
                Transform albumTopBar = FindTransform("AlbumTopBar", transform);
                break;
            case AlbumState.ShowSticker:
                SetVisibility("Album, AlbumSwapShow", false);
                Transform albumSwapShow = FindTransform("AlbumSwapShow", transform);
                UIManager.SetEnabledButtons(albumSwapShow, false);

                // Centers the owned-sticker list on the sticker shown after a trade, if the binary
                // search finds it.
                Transform centeredTransform = null;
                if ((centeredTransform = GetUserStickerTransform(m_swapStickerSelNum)) != null)
                {
                    m_userStickersList.GetComponent<UICenterOnChild>().CenterOn(centeredTransform);
                }
                break;
        }
    }


    /**
     * This function manages the panel mode
     * And manages the load next screen function
     */
    private void UpdateAlbumState(float dt)
    {
        // Per-frame work of the current state. Most states treat Escape on Android or in the
        // Windows editor as back. ViewAlbum also handles the lives-bar timer, pending paste
        // refreshes, flick gestures and the page slide.
        switch (m_state)
        {
            case AlbumState.ViewAlbum:
                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // In ViewAlbum, Escape leaves the album only while the store is closed.
                    if (Input.GetKeyDown(KeyCode.Escape) && (UIStoreManager.isUIStoreOpened == false))
                    {
                        ButtonAlbumLevelSelect();
                        return;
                    }
                }

                //manage display of life's bar
                if (m_buyingPacksTimer >= 0)
                {
                    m_buyingPacksTimer -= dt;
                    if (m_buyingPacksTimer < 0)
                    {
                        SetVisibleLivesBar(false);
                    }
                }
                // Update Picture if needed
                if (m_updateImgs)
                {
                    // Cleared first so the refresh runs once per raised flag. Completing the page
                    // gives 10000 XP and opens ViewPicture; any other paste gives 1000.
                    m_updateImgs = false;
                    AudioSource.PlayClipAtPoint(m_sndPutStickerOn, Vector3.zero);
                    UpdateUserStickersList();
                    UpdatePicture(m_selPicture);

                    if (m_isPictureComplete)
                    {
                        m_expBarNotification.GiveXP(10000, m_isExpBarNotificationVisible, 50);
                        EnterAlbumState(AlbumState.ViewPicture);
                    }
                    else m_expBarNotification.GiveXP(1000, m_isExpBarNotificationVisible, 0);
                }

                // Flicks are ignored while a sticker is being dragged, so the drag cannot turn the
                // page.
                if (!m_isDraggingSticker)
                {
                    foreach (Touch tt in Input.touches)
                    {
                        if (m_detectFlick)
                        {
                            if (tt.phase == TouchPhase.Moved)
                            {
                                // Only the touch's y is checked, in world space, against the band;
                                // deltaPosition.x stays in screen pixels. A move of more than 10
                                // pixels to the right selects the previous page, and more than 10
                                // to the left the next.
                                Vector3 ttt = UICamera.currentCamera.ScreenToWorldPoint(tt.position);

                                if (ttt.y < m_maxY && ttt.y > m_minY)
                                {
                                    if (tt.deltaPosition.x > 10)
                                    {
                                        if (ButtonAlbumPrev())
                                        {
                                            SoundMan.Play(m_sndFlick, transform.position);
                                        }
                                        // Disarms and has NGUI ignore touches for two frames even
                                        // at the first or last page, where the page does not
                                        // change and no sound plays.
                                        m_detectFlick = false;
                                        GetComponent<UICamera>().ignoreTouchFrames = 2;
                                    }
                                    else if (tt.deltaPosition.x < -10)
                                    {
                                        if (ButtonAlbumNext())
                                        {
                                            SoundMan.Play(m_sndFlick, transform.position);
                                        }
                                        m_detectFlick = false;
                                        GetComponent<UICamera>().ignoreTouchFrames = 2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // While disarmed, a touch that ends or is cancelled re-arms detection
                            // and releases both arrows. Otherwise NGUI keeps ignoring the touch,
                            // so lifting the finger after a flick is not taken as a tap.
                            if (tt.phase == TouchPhase.Ended || tt.phase == TouchPhase.Canceled)
                            {
                                m_detectFlick = true;
                                m_pageNextButton.OnPress(false);
                                m_pagePrevButton.OnPress(false);
                            }
                            else
                            {
                                GetComponent<UICamera>().ignoreTouchFrames = 2;
                            }
                        }
                    }
                }
                //------------- SET EFFECT
                // Set Target Page
                m_pageTgtAnim = m_selPicture;
                // Detect Start Animation
                if (m_pageStaAnim != 0)
                {
                    //--- Animation Efx Cube
                    m_pageEfxAnim += dt * 6.0f;
                    // Each half of the slide advances m_pageEfxAnim by 6 per second, about a sixth
                    // of a second. The target is reread from m_selPicture every frame, so a flick
                    // during the slide changes which page is loaded at the midpoint. After the out
                    // half (phase -1), the drawn page switches and UpdatePicture redraws it; after
                    // the in half (phase 1), the slide ends.
                    if (m_pageEfxAnim >= 1)
                    {
                        m_pageEfxAnim = 0;
                        if (m_pageStaAnim < 0)
                        {
                            // End Anim ( 2 part )
                            m_pageStaAnim = 1;
                            // Change Level
                            m_pageCurAnim = m_pageTgtAnim;
                            // Update Level
                            UpdatePicture(m_pageCurAnim);
                        }


                        else
                        {
                            // End Anim
                            m_pageStaAnim = 0;
                        }

                    }

                }
                else
                {
                    // Compare diff for animation
                    if (m_pageCurAnim != m_pageTgtAnim)
                    {
                        // Start Animation ( Set Direction )
                        m_pageStaAnim = -1;
                        // A new slide starts only when idle. The direction is +1 toward a higher
                        // page and -1 toward a lower one.
                        m_pageDirAnim = m_pageCurAnim < m_pageTgtAnim ? 1 : -1;
                    }
                }
                // Update Position
                m_albumPage.transform.position = new Vector3(m_pageDirAnim * (m_pageStaAnim > 0 ? ((1 - m_pageEfxAnim * m_pageEfxAnim) * 1.5f) :
                                                                ((m_pageStaAnim < 0 ? (-m_pageEfxAnim * m_pageEfxAnim * 1.5f) : 0))),
                                                                m_albumPage.transform.position.y, m_albumPage.transform.position.z);

                // Page, border and background get the same x. Phase -1 gives -dir*1.5*e², phase 1
                // gives dir*1.5*(1-e²), and idle gives 0. Going to the next page (dir 1), x runs
                // from 0 to -1.5, the page is swapped, then x runs from +1.5 back to 0, in world
                // units.
                m_albumPageBorder.transform.position = new Vector3(m_pageDirAnim * (m_pageStaAnim > 0 ? ((1 - m_pageEfxAnim * m_pageEfxAnim) * 1.5f) :
                                                                ((m_pageStaAnim < 0 ? (-m_pageEfxAnim * m_pageEfxAnim * 1.5f) : 0))),
                                                                m_albumPageBorder.transform.position.y, m_albumPageBorder.transform.position.z);

                m_albumPageBG.transform.position = new Vector3(m_pageDirAnim * (m_pageStaAnim > 0 ? ((1 - m_pageEfxAnim * m_pageEfxAnim) * 1.5f) :
                                                                ((m_pageStaAnim < 0 ? (-m_pageEfxAnim * m_pageEfxAnim * 1.5f) : 0))),
                                                                 m_albumPageBG.transform.position.y, m_albumPageBG.transform.position.z);

                // Set arrows visibility
                NGUITools.SetActive(m_pageNextButton.gameObject, m_selPicture < m_maxPictures);
                // The next arrow shows below page 12 and the previous arrow above page 1.
                NGUITools.SetActive(m_pagePrevButton.gameObject, m_selPicture > 1);
                break;
            case AlbumState.ViewNotifications:
                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        ButtonAlbumNotification();
                        return;
                    }
                }

                // When the player is connected, m_needConnectFBRankings is set and the sync
                // reports ready, the unconnected panel is swapped for the list. This happens once
                // per setting of that flag.
                if (g_SaveData.m_curPlayer.GetFacebook().IsConnected())
                {
                    if ((m_needConnectFBRankings == true) && g_FacebookSync.IsConnectionReady())
                    {
                        m_needConnectFBRankings = false;
                        NGUITools.SetActive(FindTransform("FBConnected", transform).gameObject, true);
                        NGUITools.SetActive(FindTransform("FBUnconnected", transform).gameObject, false);

                        FillNotificationsList();
                    }
                }


                // A rise in invited friends since the last check updates the stored count and
                // rebuilds the sticker list.
                if (g_SaveData.m_curPlayer.GetFacebook().IsConnected() && (m_invitedFriendsCount < g_SaveData.m_curPlayer.GetInvitedFriends()))
                {
                    m_invitedFriendsCount = g_SaveData.m_curPlayer.GetInvitedFriends();
                    //Reposition activeInviterFriendStickersItem
                    UpdateUserStickersList();

                }


                break;
            case AlbumState.ViewPicture:
                if (Application.platform == RuntimePlatform.Android ||
                   Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        EnterAlbumState(AlbumState.ViewAlbum);
                        return;
                    }
                }

                //Activate sending to Facebook
                if ((g_SaveData.m_curPlayer.GetFacebook().IsConnected()) && g_FacebookSync.IsConnectedToFacebook() && (!g_FacebookSync.IsTryingToConnect()))
                {

                    // A pending share counts down only while connected and not mid-connection, and
                    // fires once it drops below zero.
                    if (m_sharePictureOnConnect >= 0.0f)
                    {
                        m_sharePictureOnConnect -= Time.deltaTime;
                        if (m_sharePictureOnConnect < 0f)
                        {
                            ButtonAlbumFBShare();
                        }
                    }
                }
                break;
            case AlbumState.SwipePack:

                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        EnterAlbumState(AlbumState.ViewAlbum);
                        return;
                    }
                }
                //Detecting "Swipe" interaction


                foreach (Touch tt in Input.touches)
                {
                    // Works like the flick: a rightward move of more than 10 pixels disarms. Only
                    // a touch that then ends opens the pack; a cancelled touch just re-arms.
                    if (m_detectSwipe)
                    {
                        if (tt.phase == TouchPhase.Moved)
                        {
                            if (tt.deltaPosition.x > 10)
                            {
                                m_detectSwipe = false;
                                GetComponent<UICamera>().ignoreTouchFrames = 2;
                            }
                        }
                    }
                    else
                    {
                        if (tt.phase == TouchPhase.Ended || tt.phase == TouchPhase.Canceled)
                        {
                            m_detectSwipe = true;
                            if (tt.phase == TouchPhase.Ended)
                            {
                                AudioSource.PlayClipAtPoint(m_sndOpenStickerPack, Vector3.zero);
                                // Chooses the stickers and sets the status to Ok before OpenPack
                                // is entered, so OpenPack moves on to ShowPack on the next frame.
                                OpenStickerPackWhenOffLine();
                                EnterAlbumState(AlbumState.OpenPack);
                            }
                        }
                        else
                        {
                            GetComponent<UICamera>().ignoreTouchFrames = 2;
                        }
                    }
                }
                break;
            case AlbumState.OpenPack:

                //Sync Responses
                //-------------------------------------- Stickers_PackOpen
                if (SyncGame.m_stickerPackOpenStatus == StickerPackOpenStatus.Ok)
                {
                    // The status is reset to Null before acting, so each result is handled once.
                    // An error shows the error dialog, and the state stays OpenPack until that
                    // dialog is closed, which returns to the album.
                    SyncGame.m_stickerPackOpenStatus = StickerPackOpenStatus.Null;
                    m_animOpenPack.animation.Play("FlyAway");
                    EnterAlbumState(AlbumState.ShowPack);
                }
                else if (SyncGame.m_stickerPackOpenStatus == StickerPackOpenStatus.Error)
                {
                    UIManager.SetEnabledButtons(FindTransform("AlbumDialogError", transform), true);
                    SetVisibility("AlbumDialogError", true);
                    SyncGame.m_stickerPackOpenStatus = StickerPackOpenStatus.Null;
                }
                break;
            case AlbumState.ShowPack:

                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        EnterAlbumState(AlbumState.ViewAlbum);
                        return;
                    }
                }
                break;
            case AlbumState.BuyPack:

                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        EnterAlbumState(AlbumState.ViewAlbum);
                        return;
                    }
                }

                // After SDKBuyCallBack the screen is in BuyPack with this flag set, whether it
                // entered BuyPack then or was already there (EnterAlbumState returns early). The
                // next update clears the flag, rebuilds the list and returns to the album.
                if (m_isBuyingPacks)
                {
                    m_isBuyingPacks = false;
                    UpdateUserStickersList();
                    EnterAlbumState(AlbumState.ViewAlbum);
                }

                break;
            case AlbumState.TradeSticker:

                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        EnterAlbumState(AlbumState.ViewAlbum);
                        return;
                    }
                }

                //Sync Responses
                //-------------------------------------- Stickers_Swap
                if (SyncGame.m_stickerSwapStatus == SyncGame.StickerSwapStatus.Ok)
                {
                    // Handled like the pack status: Ok goes to ShowSticker, Error shows the
                    // dialog, and both reset the status to Null.
                    SyncGame.m_stickerSwapStatus = SyncGame.StickerSwapStatus.Null;
                    EnterAlbumState(AlbumState.ShowSticker);
                }
                else if (SyncGame.m_stickerSwapStatus == SyncGame.StickerSwapStatus.Error)
                {
                    UIManager.SetEnabledButtons(FindTransform("AlbumDialogError", transform), true);
                    SetVisibility("AlbumDialogError", true);
                    SyncGame.m_stickerSwapStatus = SyncGame.StickerSwapStatus.Null;

                }
                break;
        }
    }
    #endregion

    #region INPUT
    /// <summary>
    /// Returns whether the page changed, which decides whether the flick sound plays; the slide
    /// then follows through m_pageTgtAnim.
    /// </summary>
    bool ButtonAlbumPrev()
    {
        if (m_selPicture > 1)
        {
            m_selPicture--;
            return true;
        }
        return false;
    }
    bool ButtonAlbumNext()
    {
        if (m_selPicture < m_maxPictures)
        {
            m_selPicture++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the notifications first if they are open, since toggling them enters ViewAlbum. It
    /// centers the list on the pack entry unless the balloon is showing, then enters SwipePack.
    /// </summary>
    private void ButtonAlbumStickerPack(GameObject sender)
    {
        if (m_isNotificationsOpen)
        {
            ButtonAlbumNotification();
        }

        if (!UIManagerMain.m_showAlbumBalloon)
            m_userStickersList.GetComponent<UICenterOnChild>().CenterOn(sender.transform.parent.parent);

        EnterAlbumState(AlbumState.SwipePack);
    }

    private void ButtonAlbumGetMore(GameObject sender)
    {
        // Centers the list on the pack entry, then opens the store on the sticker tab. Refresh
        // updates the entry when the store calls it back.
        m_userStickersList.GetComponent<UICenterOnChild>().CenterOn(sender.transform.parent.parent);
        UIStoreManager.instance.Show(StoreType.Sticker);
    }



    /// <summary>
    /// Selects the page of the tapped sticker, (n-1)/9+1, so sticker 23 gives page 3. The flip
    /// starts on the next ViewAlbum update, because m_pageTgtAnim follows m_selPicture.
    /// </summary>
    private void ButtonAlbumStickerOpened(GameObject sender)
    {

        //Get sticker number first
        int pictureNum = (NGUITools.FindInParents<StickerPiece>(sender).m_stickerNumber - 1) / 9 + 1;
        if (m_selPicture != pictureNum)
        {
            m_selPicture = pictureNum;
            m_isPictureChanged = true;
        }

        m_userStickersList.GetComponent<UICenterOnChild>().CenterOn(sender.transform.parent.parent);
    }

    private void ButtonAlbumNotification()
    {
        // Each press flips between the notifications panel and the plain album.
        m_isNotificationsOpen = !m_isNotificationsOpen;

        if (m_isNotificationsOpen)
        {
            EnterAlbumState(AlbumState.ViewNotifications);
        }
        else
        {
            EnterAlbumState(AlbumState.ViewAlbum);
        }
    }

    /// <summary>
    /// Handles back from the album. From TradeSticker it returns to the album. Otherwise it stores
    /// the main scene's start state, restores multitouch and starts the fade that loads scene 1.
    /// </summary>
    private void ButtonAlbumLevelSelect()
    {
        if (m_state == AlbumState.TradeSticker)
        {
            EnterAlbumState(AlbumState.ViewAlbum);
        }
        else
        {
            UIManagerMain.m_startState = albumBackState;
            Input.multiTouchEnabled = true;
            m_isLoading = true;
            m_loadMainScene = true;
        }
    }

    /// <summary>
    /// Handles a tap on a page slot. On a complete page it opens the full picture. On a slot with
    /// the swap hint it starts a trade for that sticker. Otherwise, if the player holds that
    /// sticker, the list is centered on it, with the flick sound only when the centered entry
    /// changes. The check childCount &gt; 1 skips the search when only the pack entry exists.
    /// </summary>
    private void ButtonAlbumStickerScreen(GameObject sender)
    {
        if (m_isPictureComplete)
        {
            EnterAlbumState(AlbumState.ViewPicture);
        }
        else
        {
            StickerPicture sp = NGUITools.FindInParents<StickerPicture>(sender);
            if (sp.m_swapGlyph.gameObject.activeSelf)
            {
                AudioSource.PlayClipAtPoint(m_sndStickerPick, Vector3.zero);
                m_swapStickerSelNum = sp.m_stickerNumber;
                EnterAlbumState(AlbumState.TradeSticker);
            }
            else
            {
                if (m_userStickersList.childCount > 1)
                {
                    Transform centeredTransform = null;
                    if ((centeredTransform = GetUserStickerTransform(sp.m_stickerNumber)) != null)
                    {
                        if (m_userStickersList.GetComponent<UICenterOnChild>().centeredObject != centeredTransform)
                            AudioSource.PlayClipAtPoint(m_sndFlick, Vector3.zero);
                        m_userStickersList.GetComponent<UICenterOnChild>().CenterOn(centeredTransform);
                    }
                }
            }
        }
    }

    private void ButtonClosePopupBuyCoins(GameObject sender)
    {
        EnterAlbumState(AlbumState.ViewAlbum);
    }

    /// <summary>
    /// The four purchase buttons map to price-list entries 12, 13, 14 and 15.
    /// </summary>
    private void ButtonAlbumPurchasePack04(GameObject sender)
    {
        BuyAlbumPurchase(m_maxPictures);
    }

    private void ButtonAlbumPurchasePack08(GameObject sender)
    {
        BuyAlbumPurchase(m_maxPictures + 1);
    }

    private void ButtonAlbumPurchasePack16(GameObject sender)
    {
        BuyAlbumPurchase(m_maxPictures + 2);
    }

    private void ButtonAlbumPurchasePack32(GameObject sender)
    {
        BuyAlbumPurchase(m_maxPictures + 3);
    }

    /// <summary>
    /// Spends the entry's diamond price. On success the purchase is logged, recorded through the
    /// external SDK, and the entry's Key is passed to SDKBuyCallBack, which grants the packs. If
    /// DiamondBuy fails, the inherited ButtonMapPurchaseTokens is called instead.
    /// </summary>
    private void BuyAlbumPurchase(int index)
    {
        if (g_SaveData.m_curPlayer.DiamondBuy(PlayerDiamondManager.Instance.DiamondPriceList[index].DiamondNumber))
        {
            m_isBuyingPacks = true;
            DiamondCommodityMessage pd = PlayerDiamondManager.Instance.DiamondPriceList[index];
            Debug.LogError("Buy: " + pd.Name + "_" + pd.Present + "_" + pd.DiamondNumber);
            ExternalSDKTools.getInstance().ZhiyishuRecord("buy", pd.Name, "0", pd.Present, pd.DiamondNumber);
            SDKBuyCallBack(PlayerDiamondManager.Instance.DiamondPriceList[index].Key);
        }
        else
        {
            ButtonMapPurchaseTokens();
        }
    }

    /// <summary>
    /// Grants Present packs for the price-list entry whose Key matches. List.Find returns the first
    /// match, or null, in which case nothing is granted. It then enters BuyPack and sets
    /// m_isBuyingPacks, so the next BuyPack update rebuilds the list and returns to ViewAlbum.
    /// </summary>
    public void SDKBuyCallBack(string strProduct)
    {
        Debug.Log("strProduct : " + strProduct);
        DiamondCommodityMessage pd = PlayerDiamondManager.Instance.DiamondPriceList.Find(g => g.Key == strProduct);
        if (pd != null)
        {
            g_SaveData.m_curPlayer.BuyStickerPack(pd.Present);
        }

        EnterAlbumState(AlbumState.BuyPack);
        m_isBuyingPacks = true;

    }

    private void ButtonAlbumNotificationTab(GameObject sender)
    {
        Console.Log(sender.name + " pressed;");
    }

    private void ButtonAlbumFBConnect()
    {
        // Tests connectivity to the Facebook login page before connecting, and shows the localized
        // connection error if the test fails.
        if (!SyncGame.TestConnectivity("http://m.facebook.com/login.php"))
        {
            ShowDialogError(Localization.Localize("Error_Connection_Title"), Localization.Localize("Error_Connection_Text"));
        }
        else
        {
            g_FacebookSync.ConnectToFB();
        }
    }

    private void ButtonAlbumTabInviteFriends()
    {
        // Invites only when connected both in the save data and in the sync; otherwise it tries to
        // connect.
        if (!g_SaveData.m_curPlayer.GetFacebook().IsConnected() || !g_FacebookSync.IsConnectedToFacebook())
        {
            ButtonAlbumFBConnect();
        }
        else
        {

            g_FacebookSync.InviteFriend(Localization.Localize("InviteFriendsDialog_Title"), Localization.Localize("InviteFriendsDialog_Message"));

        }
    }

    private void ButtonCloseAlbumShowPicture(GameObject sender)
    {
        ButtonShowPictureClose();
    }

    private void ButtonAlbumFBShare()
    {
        string statusMessage = Localization.Localize("ShareScoreDialog_Name") + " " + Localization.Localize("Album_SwapShow_Title") + " " + Localization.Localize("Album_Picture_" + m_selPicture + "_Text");
        // Shares the page name with the page image path. Adding 100 and removing the first digit
        // gives two digits: page 7 becomes 107, then 07, so the path is Stickers/Sticker07, as in
        // UpdatePicture.
        ShareManager.OpenShareWithImagePath(statusMessage, "Stickers/Sticker" + (m_selPicture + 100).ToString().Remove(0, 1));
    }

    private void ButtonShowPictureClose()
    {
        EnterAlbumState(AlbumState.ViewAlbum);
    }

    private void ButtonAlbumPackOpenLater(GameObject sender)
    {
        // Closing the swipe screen returns to the tutorial while the balloon is set, and to the
        // album otherwise.
        if (UIManagerMain.m_showAlbumBalloon)
        {
            EnterAlbumState(AlbumState.FirstTutorial);
        }
        else EnterAlbumState(AlbumState.ViewAlbum);
    }

    private void ButtonAlbumCloseDialogError()
    {
        // Hides the error dialog raised by OpenPack or TradeSticker, clears the balloon and
        // returns to the album.
        UIManager.SetEnabledButtons(FindTransform("AlbumDialogError", transform), false);
        SetVisibility("AlbumDialogError", false);
        if (UIManagerMain.m_showAlbumBalloon)
            UIManagerMain.m_showAlbumBalloon = false;
        EnterAlbumState(AlbumState.ViewAlbum);
    }

    private void ButtonAlbumPackShowOk(GameObject sender)
    {
        EnterAlbumState(AlbumState.ViewAlbum);
    }

    private void ButtonAlbumSwapReturn(GameObject sender)
    {
        EnterAlbumState(AlbumState.ViewAlbum);
    }

    private void ButtonAlbumSwapTab(GameObject sender)
    {
        // Sends the trade request with the numbers stored on the tab. The TradeSticker update
        // watches SyncGame.m_stickerSwapStatus for the answer.
        SwapTab st = NGUITools.FindInParents<SwapTab>(sender);

        SyncGame.RequestFriendSwapStricker(st.m_friendId, st.m_myStickerNum, st.m_friendStickerNum);
    }
    #endregion

    #region CHEATCODES

    // This funciton is used to debug a sticker picture
    public void OnCheatCodePageFill()
    {
        // Page p covers stickers 9p-8 to 9p, so page 2 is 10 to 18. Each unpasted sticker is added
        // if the player has none, then pasted; the page is redrawn and the save written.
        int endPic = m_selPicture * 9;
        int iniPic = endPic - 9 + 1;
        for (int i = iniPic; i <= endPic; ++i)
        {
            if (!g_SaveData.m_curPlayer.IsStickerOn(i))
            {
                if (g_SaveData.m_curPlayer.GetStickerCount(i, true) == 0)
                    g_SaveData.m_curPlayer.AddNewSticker(i);
                g_SaveData.m_curPlayer.PutStickerOn(i);
            }
        }

        UpdatePicture(m_selPicture);

        g_SaveData.Save();
    }

    // Clear all stickers in picture page
    public void OnCheatCodePageClear()
    {
        // Uses the same range as the fill: each pasted sticker is taken off, then the page is
        // redrawn and the save written.
        int endPic = m_selPicture * 9;
        int iniPic = endPic - 9 + 1;
        for (int i = iniPic; i <= endPic; ++i)
        {
            if (g_SaveData.m_curPlayer.IsStickerOn(i))
            {
                g_SaveData.m_curPlayer.PutStickerOff(i);
            }
        }

        UpdatePicture(m_selPicture);

        g_SaveData.Save();
    }
    #endregion CHEATCODES

    /// <summary>
    /// Opens a pack locally. It clears the shared list and draws two sticker numbers from 1 to 108,
    /// using +1 because Random.Range's integer upper bound is exclusive. Each number goes into the
    /// list and into the player's stickers. It then opens one pack in the save data, marks it dirty
    /// and reports Ok. The draws are independent, so both can be the same number.
    /// </summary>
    private void OpenStickerPackWhenOffLine()
    {

        int stickersInPack = 2;
        int maxStickerPackNumber = 108;

        SyncGame.m_stickerPackOpenNewStickers.Clear();

        for (int i = 0; i < stickersInPack; ++i)
        {
            int id = UnityEngine.Random.Range(1, maxStickerPackNumber + 1);

            // To simulate the server procedure
            SyncGame.m_stickerPackOpenNewStickers.Add(id);

            // Save sticker data
            g_SaveData.m_curPlayer.AddNewSticker(id);


        }

        int amount = g_SaveData.m_curPlayer.OpenStickerPack();

        g_SaveData.m_curPlayer.SetDirty();

        // Server Ok
        SyncGame.m_stickerPackOpenStatus = StickerPackOpenStatus.Ok;

    }
}
