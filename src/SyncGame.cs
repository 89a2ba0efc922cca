/*
 * Persistent singleton that talks to the game server through WWW coroutines. It uploads the
 * current player's save data a few seconds after it turns dirty, while the player is connected to
 * Facebook, and also runs sticker swaps, sticker-pack opening, announcements and the
 * server-address lookup. Most requests are registered in a shared pool whose timeouts Update
 * counts down; a timed-out entry runs its error callback and is removed, which its coroutine later
 * detects by not finding its id. Outcomes are reported through static flags and status fields that
 * other code polls. Successful replies are '='-prefixed lines carrying save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
public class SyncGame : MonoBehaviour
{
	/// <summary>
	/// Friend-swap progress polled by callers: Working blocks a second request, and Ok or Error is
	/// set when a reply line or a timeout is handled.
	/// </summary>
	public enum StickerSwapStatus
	{
		Null,
		Working,
		Ok,
		Error,
	}
	public delegate void WebReqErrorCallBack(int id);
	/// <summary>
	/// Pool entry pairing a request with its remaining seconds and timeout callback; the static
	/// counter is incremented on every construction, so each entry gets a new id.
	/// </summary>
	private class WebReq
	{
		public int m_id;
		public WWW m_req;
		public float m_timeOut;
		public WebReqErrorCallBack m_errorCallback;
		
		public WebReq(WWW req, float seconds, WebReqErrorCallBack errorCallback)
		{
			m_id = g_webReqPoolIdCounter;
			m_req = req;
			m_timeOut = seconds;
			m_errorCallback = errorCallback;
			++g_webReqPoolIdCounter;
		}
		
		private static int g_webReqPoolIdCounter = 0;
	}
	
	
	/// <summary>
	/// Passed as the key argument to AES.Decrypt for every server address.
	/// </summary>
	public const string m_info = "???????????";
	/// <summary>
	/// Timeout for pooled requests, and also the minimum gap between blocking TestConnectivity
	/// probes.
	/// </summary>
	private const float m_webRequestTimeOutSeconds = 10;
	
	public AudioClip m_syncDebugSound;
	public AudioClip m_masterServerDebugSound;
	
	
	private static bool m_playSyncDebugSound = false;
	private static bool m_playMasterServerSound = false;
	
	public static bool g_syncEnabled = true;
	/// <summary>
	/// True from the moment SyncPlayerData starts an upload until its reply or timeout is handled,
	/// so only one upload runs at a time.
	/// </summary>
	private static bool g_awaitingSync = false;
	public static bool g_syncError = false;
	
	/// <summary>
	/// Lets static methods start coroutines; assigned in Awake and again in Start.
	/// </summary>
	private static MonoBehaviour m_monoBehaviour = null;
	private static SyncGame m_instance = null;
	private static bool m_firstUpdate = true;
	private static Dictionary<int, WebReq> m_webReqPool = new Dictionary<int, WebReq>();
		
	/// <summary>
	/// Keeps only the first instance: a later copy destroys its own object immediately, so the
	/// statics keep referring to the survivor and the Facebook helper is woken only once.
	/// </summary>
	public void Awake()
	{
		if (m_instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			m_monoBehaviour = this;
			DontDestroyOnLoad(gameObject);
			m_instance = this;
			g_FacebookSync.Awake();
		}
	}
	
	void Start()
	{
		m_monoBehaviour = this;
	}
	
	/// <summary>
	/// Upload countdown: a negative value means idle, and zero or more counts down to an upload.
	/// </summary>
	private static float m_updateTimer = 0;
	
	
	void Update()
	{
		if (m_firstUpdate)
		{
			m_firstUpdate = false;
		}
		
		// Coroutines only raise these flags; the sounds play here, in debug builds only, and each
		// flag is cleared first so each sound plays once.
		if (Debug.isDebugBuild)
		{
			if (m_playSyncDebugSound)
			{
				m_playSyncDebugSound = false;
				if (m_syncDebugSound != null)
					AudioSource.PlayClipAtPoint(m_syncDebugSound, Vector3.zero);	
			}
			
			if (m_playMasterServerSound)
			{
				m_playMasterServerSound = false;
				if (m_masterServerDebugSound != null)
					AudioSource.PlayClipAtPoint(m_masterServerDebugSound, Vector3.zero);	
			}
		}
		
		// The pool is ticked before the early return, so timeouts still fire while no player is
		// loaded or the server address is empty.
		UpdateWebReqPool(Time.deltaTime);
		
		// No sync before user data is loaded
		if (g_SaveData.m_curPlayer == null || g_Globals.m_serverBaseURL == string.Empty)
		{
			return;
		}
		
		// Sync data with server
		float aux = Time.deltaTime;
		
		// Uploading needs the Facebook helper in RetrieveInfoServer or Ready and the player's own
		// Facebook link connected.
		bool isConnectedToFacebook = (g_FacebookSync.GetState() == FacebookState.RetrieveInfoServer || g_FacebookSync.GetState() == FacebookState.Ready) && g_SaveData.m_curPlayer.GetFacebook().IsConnected();

		if (isConnectedToFacebook && !g_awaitingSync)
		{
			if (!g_SaveData.m_curPlayer.m_wantsReset)
			{
				if (g_syncEnabled)
				{
					// With the timer at its initial 0, the first eligible frame uploads at once.
					// Afterwards it sits negative until the player turns dirty, then is armed at 4
					// s, or 0 s for an immediate sync. It counts down per frame and uploads on the
					// frame it drops below zero; armed at 4 with 60 fps frames, that is about 240
					// frames later.
					if (m_updateTimer >= 0)
					{
						m_updateTimer -= aux;
						if (m_updateTimer < 0)
						{
							SyncPlayerData(false);
						}
					}
					else if (g_SaveData.m_curPlayer.IsDirty())
					{
						m_updateTimer = g_SaveData.m_curPlayer.m_immediateSync ? 0.0f : 4.0f;
						g_SaveData.m_curPlayer.m_immediateSync = false;
					}
				}
			}
			else
			{
				// A pending reset bypasses the timer: the flag is cleared first and a reset upload
				// is sent on this frame.
				g_SaveData.m_curPlayer.m_wantsReset = false;
				SyncPlayerData(true);
			}
		}
		
		// Reached only past the early return, so the Facebook helper isn't updated until a player
		// is loaded and a server address is set.
		g_FacebookSync.Update();
	}
	
	
	private void OnApplicationQuit()
	{
	
	}
	
	
	private void OnApplicationPause(bool pauseStatus)
	{
		
	}
	
	
	/// <summary>
	/// Registers a request under a new id with the standard timeout; the caller keeps the id and
	/// later asks GetWebReq whether it is still pending.
	/// </summary>
	private static int NewWebReq(WWW req, WebReqErrorCallBack errorCallback)
	{
		lock (m_webReqPool)
		{
			WebReq webReq = new WebReq(req, m_webRequestTimeOutSeconds, errorCallback);
			m_webReqPool[webReq.m_id] = webReq;
			return webReq.m_id;
		}
	}
	
	
	/// <summary>
	/// A null result means the id is gone, which the coroutines treat as a timeout.
	/// </summary>
	private static WebReq GetWebReq(int id)
	{
		lock (m_webReqPool)
		{
			WebReq webReq;
			if (m_webReqPool.TryGetValue(id, out webReq))
				return webReq;
			else
				return null;
		}
	}
	
	
	private static void DelWebReq(int id)
	{
		lock (m_webReqPool)
		{
			m_webReqPool.Remove(id);
		}
	}
	
	
	/// <summary>
	/// Subtracts dt from every pending timeout. Entries at or below zero have their callback run
	/// while the lock is held, and are removed after the loop, because removing from a Dictionary
	/// during enumeration throws.
	/// </summary>
	private static void UpdateWebReqPool(float dt)
	{
		List<int> retoveList = new List<int>();
		
		lock (m_webReqPool)
		{
			foreach (KeyValuePair<int, WebReq> kvp in m_webReqPool)
			{
				kvp.Value.m_timeOut -= dt;
				if (kvp.Value.m_timeOut <= 0)
				{
					if (kvp.Value.m_errorCallback != null)
						kvp.Value.m_errorCallback(kvp.Value.m_id);
					
					retoveList.Add(kvp.Key);
				}
			}
			
			foreach (int webReqId in retoveList)
			{
				m_webReqPool.Remove(webReqId);
			}
		}
	}
	
	
	/// <summary>
	/// Starts an upload only when none is pending, a server address is set and the player is
	/// connected to Facebook. It raises g_awaitingSync and clears g_syncError before starting the
	/// coroutine, and returns whether a request began.
	/// </summary>
	private bool SyncPlayerData(bool isReset)
	{
		if (!g_awaitingSync && g_Globals.m_serverBaseURL != string.Empty)
		{
			PlayerSaveData psd = g_SaveData.m_curPlayer;
			
			if (psd.GetFacebook().IsConnected())
			{
				string json = Json.Serialize(psd.Serialize());
				string v, m;
				// DataToString supplies the two strings posted as form fields V and M.
				psd.DataToString(out v, out m, "<SAVE_GAME_PASS>");
				
				g_awaitingSync = true;
				g_syncError = false;
				StartCoroutine(CoSyncPlayerData(v, m, isReset));
				return true;
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Timeout path: releases the upload gate and flags an error; the coroutine then finds its id
	/// gone and exits too.
	/// </summary>
	public static void CallbackSyncPlayerDataError(int id)
	{
		Console.LogError("SyncPlayerData Time-out");
		g_awaitingSync = false;
		g_syncError = true;
	}
	
	
	private static IEnumerator CoSyncPlayerData(string v, string m, bool isReset)
	{
		yield return null;

		WWWForm form = new WWWForm();
		string url = g_Globals.m_serverBaseURL + "spd.php";
		
		form.AddField("V", v);
		form.AddField("M", m);
		
		if (isReset)
		{
			form.AddField("R", 1);
		}
		
		WWW req = new WWW(url, form);
		int webReqId = NewWebReq(req, CallbackSyncPlayerDataError);
		
		yield return req;
		
		// A missing id means UpdateWebReqPool already timed this request out and ran the callback;
		// the reply is ignored.
		if (GetWebReq(webReqId) == null)
		{
			Console.LogError("SyncPlayerData E00: Time-out");
			g_awaitingSync = false;
			g_syncError = true;
			yield break;
		}
		
		// Removing the id now keeps the pool from firing a timeout for a request that has already
		// finished.
		DelWebReq(webReqId);
		
		if (req.error != null && req.error != string.Empty)
		{
			Console.LogError("SyncPlayerData E01: " + req.error);
			g_awaitingSync = false;
			g_syncError = true;
			yield break;
		}
		
		// The split drops empty entries, so a body such as 'A<br />B\r\n' yields the two lines 'A'
		// and 'B'.
		string[] lines = req.text.Split(new string[] { "<br />", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

		foreach (string line in lines)
		{
			// A valid line is '=' followed by a Facebook id and save data separated by '|';
			// '=123|DATA' gives aux = ['123', 'DATA']. Any other shape logs an error and sets
			// g_syncError, but the remaining lines are still handled.
			if (line[0] == '=')
			{
				string[] aux = line.Substring(1).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
				
				if (aux.Length == 2)
				{
					PlayerSaveData psd = new PlayerSaveData();
					if (psd.LoadFromData(aux[1], "<SAVE_GAME_PASS>"))
					{
						// ResetDirty is called before the data is stored, so Update's dirty check
						// doesn't immediately re-upload what the server just sent.
						psd.ResetDirty();
						
							bool isCurPlayer = g_SaveData.SetPlayerDataByFbId(aux[0], psd);
							
							// When the stored data is the current player's and its server update
							// counter is 1, the local player's data is merged into it. The local
							// player is then reset and marked dirty.
							if (isCurPlayer && psd.GetServerUpdateCounter() == 1)
							{
								PlayerSaveData localPlayer = g_SaveData.GetLocalPlayer();
								psd.Merge(localPlayer);
								localPlayer.Reset();
								localPlayer.SetDirty();
								Console.Log("SyncPlayerData MERGED with local player!");
							}
						
						m_playSyncDebugSound = true;
					}
					else
					{
						Console.LogError("SyncPlayerData E02: " + line);
						g_syncError = true;
					}
				}
				else
				{
					Console.LogError("SyncPlayerData E03: " + line);
					g_syncError = true;
				}
			}
			else
			{
				Console.LogError("SyncPlayerData E04: " + req.text);
				g_syncError = true;
			}
		}
		
		// The gate is released and data saved after all lines, whether or not any line failed.
		g_awaitingSync = false;
		g_SaveData.Save();

		yield break;
	}
	
	public static StickerSwapStatus m_stickerSwapStatus = StickerSwapStatus.Null;

	/// <summary>
	/// Starts a swap only when no swap is Working, a server address is set, the player is connected
	/// and the friend's data is known. Each failed check logs R01, R02 or R03 and returns false
	/// without changing the status.
	/// </summary>
	public static bool RequestFriendSwapStricker(string friendFbId, int myStickerNum, int friendStickerNum)
	{
		if (m_stickerSwapStatus != StickerSwapStatus.Working && g_Globals.m_serverBaseURL != string.Empty)
		{
			PlayerSaveData myPsd = g_SaveData.m_curPlayer;
			
			if (myPsd.GetFacebook().IsConnected())
			{
				PlayerSaveData friendPsd = g_SaveData.GetPlayerDataByFbId(friendFbId);
				
				if (friendPsd != null)
				{
					m_stickerSwapStatus = StickerSwapStatus.Working;
					
					string json = Json.Serialize(myPsd.Serialize());
					string v, m;
					myPsd.DataToString(out v, out m, "<SAVE_GAME_PASS>");
					
					m_monoBehaviour.StartCoroutine(CoRequestFriendSwapStricker(v, m, friendFbId, myStickerNum, friendStickerNum));
					return true;
				}
				else
				{
					Console.LogError("SwapStrickerPack R03");
					return false;
				}
			}
			else
			{
				Console.LogError("SwapStrickerPack R02");
				return false;
			}
		}
		else
		{
			Console.LogError("SwapStrickerPack R01");
			return false;
		}
	}
	
	
	/// <summary>
	/// Only sets Error; the coroutine then sees its id missing and stops.
	/// </summary>
	public static void CallbackRequestFriendSwapStrickerError(int id)
	{
		Console.LogError("SwapStrickerPack Time-out");
		m_stickerSwapStatus = StickerSwapStatus.Error;
	}
	
	
	private static IEnumerator CoRequestFriendSwapStricker(string v, string m, string friendId, int myStickerNum, int friendStickerNum)
	{
		yield return null;

		WWWForm form = new WWWForm();
		string url = g_Globals.m_serverBaseURL + "ssp.php";
		
		// The MD5 input is friend sticker number, '$', friend id, then my sticker number: friend
		// sticker 7, id '42' and my sticker 3 give '7$423'.
		string hash = MD5Wrapper.Md5Sum(friendStickerNum.ToString() + "$" + friendId + myStickerNum.ToString());
		
		form.AddField("V", v);
		form.AddField("M", m);
		form.AddField("FI", friendId);
		form.AddField("MS", myStickerNum);
		form.AddField("FS", friendStickerNum);
		form.AddField("H", hash);

		WWW req = new WWW(url, form);
		int webReqId = NewWebReq(req, CallbackRequestFriendSwapStrickerError);
		
		yield return req;
		
		if (GetWebReq(webReqId) == null)
		{
			Console.LogError("SwapStrickerPack E00: Time-out");
			m_stickerSwapStatus = StickerSwapStatus.Error;
			yield break;
		}
		
		DelWebReq(webReqId);
		if (req.error != null && req.error != string.Empty)
		{
			Console.LogError("SwapStrickerPack E01: " + req.error);
			m_stickerSwapStatus = StickerSwapStatus.Error;
			yield break;
		}
		
		string[] lines = req.text.Split(new string[] { "<br />", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

		// Lines use the same '=id|data' form as the upload reply. Each line overwrites the status,
		// so an Ok line followed by a malformed one ends as Error.
		foreach (string line in lines)
		{
			if (line[0] == '=')
			{
				string[] aux = line.Substring(1).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
								
				if (aux.Length == 2)
				{
					PlayerSaveData psd = new PlayerSaveData();
					if (psd.LoadFromData(aux[1], "<SAVE_GAME_PASS>"))
					{
						psd.ResetDirty();
						
						g_SaveData.SetPlayerDataByFbId(aux[0], psd);
						
						Console.Log("SwapStrickerPack OK: " + line);
						m_stickerSwapStatus = StickerSwapStatus.Ok;
					}
					else
					{
						Console.LogError("SwapStrickerPack E02: " + line);
						m_stickerSwapStatus = StickerSwapStatus.Error;
					}
				}
				else
				{
					Console.LogError("SwapStrickerPack E03: " + line);
					m_stickerSwapStatus = StickerSwapStatus.Error;
				}
			}
			else
			{
				Console.LogError("SwapStrickerPack E04: " + req.text);
				m_stickerSwapStatus = StickerSwapStatus.Error;
			}
		}
		
		g_SaveData.Save();
		yield break;
	}
	
	
	
		
	/// <summary>
	/// The new-stickers list holds the numbers from the last successful open; it is cleared when a
	/// request starts and locked on every access in this class.
	/// </summary>
	public static StickerPackOpenStatus m_stickerPackOpenStatus = StickerPackOpenStatus.Null;
	public static List<int> m_stickerPackOpenNewStickers = new List<int>();
	
	/// <summary>
	/// Starts a pack open when none is Working and a server address is set; unlike the swap, it
	/// doesn't check the Facebook connection. The status is set to Working before the coroutine
	/// starts.
	/// </summary>
	public static bool RequestOpenStickerPack()
	{
		if (m_stickerPackOpenStatus != StickerPackOpenStatus.Working && g_Globals.m_serverBaseURL != string.Empty)
		{
			PlayerSaveData psd = g_SaveData.m_curPlayer;
			string json = Json.Serialize(psd.Serialize());
			string v, m;
			psd.DataToString(out v, out m, "<SAVE_GAME_PASS>");
			
			m_stickerPackOpenStatus = StickerPackOpenStatus.Working;
			lock (m_stickerPackOpenNewStickers)
			{
				m_stickerPackOpenNewStickers.Clear();
			}
			m_monoBehaviour.StartCoroutine(CoRequestOpenStickerPack(v, m));
			return true;
		}
		return false;
	}
	public static void CallbackRequestOpenStickerPackError(int id)
	{
		Console.LogError("OpenStickerPack Time-out");
		m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
	}
	private static IEnumerator CoRequestOpenStickerPack(string v, string m)
	{
		yield return null;

		WWWForm form = new WWWForm();
		string url = g_Globals.m_serverBaseURL + "osp.php";
		
		form.AddField("V", v);
		form.AddField("M", m);

		WWW req = new WWW(url, form);
		int webReqId = NewWebReq(req, CallbackRequestOpenStickerPackError);
		
		yield return req;
		
		if (GetWebReq(webReqId) == null)
		{
			Console.LogError("OpenStickerPack E00: Time-out");
			m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
			yield break;
		}
		
		DelWebReq(webReqId);
		if (req.error != null && req.error != string.Empty)
		{
			Console.LogError("OpenStickerPack E01: " + req.error);
			m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
			yield break;
		}
		
		string[] lines = req.text.Split(new string[] { "<br />", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

		// Exactly one line is accepted, and any other count logs E05. Its order is the reverse of
		// the other replies: aux[0] is the current player's save data and aux[1] a comma list, so
		// '=DATA|4,9,12' adds 4, 9 and 12.
		if (lines.Length == 1)
		{
			string line = lines[0];
	
			if (line[0] == '=')
			{
				string[] aux = line.Substring(1).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
								
				if (aux.Length == 2)
				{
					PlayerSaveData psd = new PlayerSaveData();
					if (psd.LoadFromData(aux[0], "<SAVE_GAME_PASS>"))
					{
						psd.ResetDirty();
						
						g_SaveData.SetCurPlayerData(psd);
						
						string[] newStickers = aux[1].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
						
						lock (m_stickerPackOpenNewStickers)
						{
							foreach (string s in newStickers)
							{
								// int.Parse throws on a non-numeric entry, which ends the
								// coroutine before the status becomes Ok.
								m_stickerPackOpenNewStickers.Add(int.Parse(s));
							}
						}

						Console.Log("OpenStickerPack OK: " + line);
						m_stickerPackOpenStatus = StickerPackOpenStatus.Ok;
					}
					else
					{
						Console.LogError("OpenStickerPack E02: " + line);
						m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
					}
				}
				else
				{
					Console.LogError("OpenStickerPack E03: " + line);
					m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
				}
			}
			else
			{
				Console.LogError("OpenStickerPack E04: " + req.text);
				m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
			}
		}
		else
		{
			Console.LogError("OpenStickerPack E05: " + req.text);
			m_stickerPackOpenStatus = StickerPackOpenStatus.Error;
		}
		
		g_SaveData.Save();
		yield break;
	}
	
	
	
	
	
	
	
	// Announcements tool
	public static IDictionary m_dataDialog = null;
	
	/// <summary>
	/// The announcement arrives later in m_dataDialog; the return value only says whether the
	/// request was started.
	/// </summary>
	public static bool GetNewsFromServer(string lang)
	{
		if (g_Globals.m_serverBaseURL != string.Empty)
		{
			m_monoBehaviour.StartCoroutine(RequestNewsFromServer(lang));
			return true;
		}
		return false;
	}
	
		
	private static IEnumerator RequestNewsFromServer(string lang)
	{
		yield return null;
		
		WWWForm form = new WWWForm();
		// The query sends language, escaped version and platform, run and play counts, album
		// percent truncated to an int, unlocked level, world and suit counts, and FB=1 or 0.
		string url = g_Globals.m_serverBaseURL +
			"ann.php?L=" + lang +
			"&GV=" + WWW.EscapeURL(g_Globals.m_gameVersion) +
			"&GP=" + WWW.EscapeURL(g_Globals.m_gamePlatform) +
			
			"&RC=" + g_SaveData.m_curPlayer.GetTotalRunsCount() +
			"&PC=" + g_SaveData.m_curPlayer.GetTotalPlaysCount() +
			"&AC=" + (int)g_SaveData.m_curPlayer.GetStickerAlbumCompletedPercent() +
			
			"&UL=" + g_SaveData.m_curPlayer.GetLevelsUnlockedCount() +
			"&UW=" + g_SaveData.m_curPlayer.GetWorldsUnlockedCount() +
			"&US=" + g_SaveData.m_game.CountUnlockedSuits() +
			
			"&FB=" + (g_SaveData.m_curPlayer.GetFacebook().IsConnected() ? 1 : 0);
		
		// This request isn't added to the pool, so no timeout applies to it.
		WWW req = new WWW(url);
		
		yield return req;
		
		if (req.error != null && req.error != string.Empty)
		{
			Console.LogError("NewsFromServer E00: " + req.error);
			yield break;
		}
		
		// Only a body whose MD5 differs from the last stored one is deserialized, so a repeated
		// announcement doesn't reach m_dataDialog again; a '{}' body leaves the stored hash
		// untouched.
		string hash = MD5Wrapper.Md5Sum(req.text);
		
		if (req.text != "{}" && g_SaveData.m_game.GetLastAnnouncementMd5() != hash)
		{
			g_SaveData.m_game.SetLastAnnouncementMd5(hash);
			m_dataDialog = (IDictionary)Json.Deserialize(req.text);
		}

		yield break;
	}

	
	// Master Server
	public static void GetAddressFromMasterServer(string lang)
	{
		// The lookup falls back to the stored address on timeout or error, so a base URL is set in
		// either case.
		m_monoBehaviour.StartCoroutine(RequestAddressFromMasterServer(lang));
	}

	
	/// <summary>
	/// Reuses the last encrypted address saved under PlayerPrefs key 'sba', or a built-in default
	/// when none is saved.
	/// </summary>
	public static void FallbackGetAddressFromMasterServer()
	{
		SetAddressFromMasterServer(PlayerPrefs.GetString("sba", "sx4eoNMF99ZE7ynWmxkH8r8bX/hUqSKlG9QTrivb1IY="));
	}

	
	/// <summary>
	/// Decrypts the data with m_info to set the base URL, then saves the encrypted form so the
	/// fallback can reuse it.
	/// </summary>
	public static bool SetAddressFromMasterServer(string data)
	{
		g_Globals.m_serverBaseURL = Common.Cryptography.AES.Decrypt(data, m_info);
		PlayerPrefs.SetString("sba", data);
		return true;
	}
	
	
	public static void CallbackRequestAddressFromMasterServerError(int id)
	{
		Console.LogError("AddressFromMasterServer Time-out");
		FallbackGetAddressFromMasterServer();
	}
	
	
	/// <summary>
	/// Asks ms.php for the address, sending language, version and platform; the reply body is
	/// passed to SetAddressFromMasterServer as encrypted data.
	/// </summary>
	private static IEnumerator RequestAddressFromMasterServer(string lang)
	{
		yield return null;
		
		WWWForm form = new WWWForm();
		string url = Common.Cryptography.AES.Decrypt("", m_info) + "ms.php?L=" + lang + "&GV=" + WWW.EscapeURL(g_Globals.m_gameVersion) + "&GP=" + WWW.EscapeURL(g_Globals.m_gamePlatform);
		WWW req = new WWW(url);
		int webReqId = NewWebReq(req, CallbackRequestAddressFromMasterServerError);
		
		yield return req;
		
		if (GetWebReq(webReqId) == null)
		{
			Console.LogError("AddressFromMasterServer E00: Time-out");
			FallbackGetAddressFromMasterServer();
			yield break;
		}
		
		DelWebReq(webReqId);
		if (req.error != null && req.error != string.Empty)
		{
			Console.LogError("AddressFromMasterServer E01: " + req.error);
			FallbackGetAddressFromMasterServer();
			yield break;
		}
		
		if (SetAddressFromMasterServer(req.text))
		{
			m_playMasterServerSound = true;
		}
		else
		{
			Console.LogError("AddressFromMasterServer E02: " + req.error);
			FallbackGetAddressFromMasterServer();
		}
		
		yield break;
	}

	// Tools
	private static float m_testConnectivityLastTime = -100;
	/// <summary>
	/// The last-test time starts at -100, so the first TestConnectivity call probes at once; until
	/// then, the status reads as connected.
	/// </summary>
	private static bool m_lastConnectivityStatus = true;
	
	/// <summary>
	/// Probes at most once per 10 s and otherwise returns the cached result. A probe blocks the
	/// calling thread, polling isDone until the reply arrives or 10 s pass, and counts as connected
	/// only if it finished with no error.
	/// </summary>
	public static bool TestConnectivity(string testUrl = "http://m.facebook.com/login.php")
	{
		if (Time.realtimeSinceStartup - m_testConnectivityLastTime > m_webRequestTimeOutSeconds)
		{
			m_testConnectivityLastTime = Time.realtimeSinceStartup;
			WWW req = new WWW(testUrl);
			while (!req.isDone && Time.realtimeSinceStartup - m_testConnectivityLastTime < m_webRequestTimeOutSeconds) { }
			m_lastConnectivityStatus = req.isDone && string.IsNullOrEmpty(req.error);
		}
		return m_lastConnectivityStatus;
	}
	
	
	/// <summary>
	/// Non-blocking variant: the callback gets true when the request ends without an error; no
	/// timeout pool is used.
	/// </summary>
	public static void TestConnectivityAsync(string testUrl, TestConnectivityAsyncCallback cb)
	{
		m_monoBehaviour.StartCoroutine(CoTestConnectivityAsync(testUrl, cb));
	}
	
	
	private static IEnumerator CoTestConnectivityAsync(string testUrl, TestConnectivityAsyncCallback cb)
	{
		yield return null;
		WWW req = new WWW(testUrl);
		yield return req;
		
		cb(string.IsNullOrEmpty(req.error));
	}
	
	/// <summary>
	/// Passes straight through to the Facebook helper's connect call, as the next method does for
	/// disconnect.
	/// </summary>
	private void OnCheatCodeConnectFB()
	{
		g_FacebookSync.ConnectToFB();
	}

	private void OnCheatCodeDisconnectFB()
	{
		g_FacebookSync.DisconnectFB();
	}
};
