/*
 * Static state machine for the social login: result callbacks set flags (user info, friend list,
 * login error), Update polls them and moves between states through EnterState, which runs each
 * state's entry action. The friends callback selects or creates the current player from the
 * received id and name and records installed friends. Entering RetrieveInfoServer enables syncing;
 * Update then moves to Ready once the current player is no longer dirty, or back to
 * AwaitingConnection on a sync error. Awake acts only once per process.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // Required for using "Dictionary" key-value pair objects
using Facebook.MiniJSON;

//=============================================================
//=============================================================
public static class g_FacebookSync
{
	//-----------------------------------------
	// Server module
	//-----------------------------------------
	private static FacebookState m_state = FacebookState.Null;
	public static FacebookState GetState()					{ return m_state; }

	/// <summary>
	/// Set by the callbacks and read by Update; the login-error flag is cleared again in
	/// AwaitingConnection after being logged.
	/// </summary>
	private static bool m_gotUserInfo = false;
	private static bool m_gotUserFriends = false;
	private static bool m_tryingToConnect = false;
	private static bool m_gotFBLoginError = false;

	/// <summary>
	/// Filled by CallbackOnGetUserInfo; while the id is empty the friends callback reports a login
	/// error.
	/// </summary>
	private static string m_lastFbUserId = string.Empty;
	private static string m_lastFbUserName = string.Empty;

	
	//-----------------------------------------
	public static bool IsConnectedToFacebook()
	{
		return false;
	}

	public static bool IsConnectionReady()
	{
		return m_state == FacebookState.Ready;
	}

	public static bool IsConnectionError()
	{
		return m_gotFBLoginError;
	}

	public static bool IsTryingToConnect()
	{
		return m_tryingToConnect;
	}
	//-----------------------------------------
	public static bool ConnectToFB()
	{
		if (!IsConnectedToFacebook())
		{
			return true;
		}

		return false;
	}
	
	public static void DisconnectFB()
	{
		m_tryingToConnect = false;
		// Clears the connecting flag before the state change so IsTryingToConnect reports idle.
		EnterState(FacebookState.AwaitingConnection);
	}

	//-----------------------------------------
	private static void LeaveState(FacebookState newState)
	{
	}

	//-----------------------------------------
	private static void EnterState(FacebookState newState)
	{
		// Called before m_state is assigned, so m_state still holds the previous state during it.
		LeaveState(newState);

		m_state = newState;
		switch (m_state)
		{
		    case FacebookState.AwaitingConnection:
                break;	
            case FacebookState.RetrievingInfoMyself:          
			    break;	
            case FacebookState.RetrievingInfoFriends:
				// Entry here re-enters AwaitingConnection recursively, so m_state does not remain
				// in this state after EnterState returns.
				m_tryingToConnect = false;
				EnterState(FacebookState.AwaitingConnection);
			    break;
		    case FacebookState.RetrieveInfoServer:
				// Turns on the sync module and asks the current player to sync immediately; Update
				// then waits for the player's dirty flag to clear.
				SyncGame.g_syncEnabled = true;
			    g_SaveData.m_curPlayer.m_immediateSync = true;
			    break;		    
		    case FacebookState.Ready:
			    g_SaveData.m_curPlayer.SetDirty();
			    break;				
		}
	}
	
	//-----------------------------------------
	public static void Update()
	{
		if (IsConnectedToFacebook())
		{
			if (IsConnectionReady() || IsConnectionError())
				m_tryingToConnect = false;
		}

		switch (m_state)
		{
		    case FacebookState.AwaitingConnection:
			    // A login error while waiting is logged once and cleared so it is not reported
			    // again.
			    if (m_gotFBLoginError)
			    {
				    Console.LogError("FBLOGIN ERROR");
				    m_tryingToConnect = false;
				    m_gotFBLoginError = false;
			    }
			    break;
		    case FacebookState.RetrievingInfoMyself:
			    if (m_gotUserInfo)
			    {
				    EnterState(FacebookState.RetrievingInfoFriends);
			    }
			    break;
		    case FacebookState.RetrievingInfoFriends:
			    if (m_gotUserFriends)
			    {
				    EnterState(FacebookState.RetrieveInfoServer);
        }
        break;
		    case FacebookState.RetrieveInfoServer:
			    // A clean current player moves to Ready; a dirty one returns to AwaitingConnection
			    // only if SyncGame reports an error, and otherwise the state is kept for the next
			    // Update.
			    if (!g_SaveData.m_curPlayer.IsDirty())
				    EnterState(FacebookState.Ready);
			    else
			    if (SyncGame.g_syncError)
			    {
				    m_tryingToConnect = false;
				    EnterState(FacebookState.AwaitingConnection);
			    }
			    break;
		    case FacebookState.Ready:
                break;			
		}       
	}
	
	//-----------------------------------------
	private static void CallbackOnGetUserInfo(FBResult result)
	{
		// A null result or any error text only sets the login-error flag, which Update handles in
		// AwaitingConnection.
		if (result == null || !string.IsNullOrEmpty(result.Error))
		{
			m_gotFBLoginError = true;
			return;
		}

		Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
		// Reads id and name from the response's top-level object; a missing key throws
		// KeyNotFoundException from the dictionary indexer.
		m_lastFbUserId = dict["id"].ToString();
		m_lastFbUserName = dict["name"].ToString();

		m_gotUserInfo = true;
	}

	//-----------------------------------------
	private static void CallbackOnGetUserFriends(FBResult result)
	{  
		if (result == null || !string.IsNullOrEmpty(result.Error))
		{
			m_gotFBLoginError = true;
			return;
		}

		if (m_lastFbUserId == string.Empty)
		{
			m_gotFBLoginError = true;
			return;
		}

		// The player is selected before friends are added, so friends land on the profile for this
		// id.
		g_SaveData.SelectCurPlayerByFbId(m_lastFbUserId, m_lastFbUserName);

		var dict = Json.Deserialize(result.Text) as IDictionary;
		var dictData = dict ["data"] as IList;

		// Find all installed friends
		foreach (IDictionary friend in dictData)
		{
			// Only entries carrying an installed key are added; that key's value is not inspected.
			if (friend.Contains("installed"))
			{
				string fid = (string)friend["id"];
				g_SaveData.m_curPlayer.AddFriend(fid);
			}
		}

		m_gotUserFriends = true;
	}
	
	//#######################################################
	// Underline calls for monobehaviour
	//#######################################################
	private static bool m_firstStart = true;

	//-----------------------------------------
	public static void Awake()
	{
		// Guarded by a static flag, so later calls do nothing.
		if (!m_firstStart) return;
		m_firstStart = false;

		m_state = FacebookState.Null;
		
		EnterState(FacebookState.AwaitingConnection);
	}
	
	//-----------------------------------------
	private static void OnHideUnity (bool isGameShown)
	{
	}
	

	//-----------------------------------------
	private static void OnInitComplete()
	{ 
		m_tryingToConnect = false;
	}
	
	//-----------------------------------------
	private static void appRequestCallback(FBResult result)
	{
		if (result == null) { return; } 
		var dict = Json.Deserialize(result.Text) as IDictionary;
		// On success, adds the number of recipients listed under to as invited friends; an error
		// mentioning not logged in calls ConnectToFB instead.
		if (string.IsNullOrEmpty(result.Error) &&  dict != null && dict["error"] == null) 
		{
			var toList = dict["to"] as IList;
			if (toList != null) g_SaveData.m_curPlayer.AddInvitedFriends(toList.Count);
		} else if (dict != null && (dict["error"] != null) && (dict["error"].ToString().Contains("not logged in")) )
		{
			ConnectToFB();
		}
	}

	//-----------------------------------------
	private static void appShareCallback(FBResult result)
	{
		if (result == null) { return; } 
		var dict = Json.Deserialize(result.Text) as IDictionary;
		if (string.IsNullOrEmpty(result.Error) &&  dict != null && dict["error"] == null) 
		{
		} else if (dict != null && (dict["error"] != null) && (dict["error"].ToString().Contains("not logged in")) )
		{
			ConnectToFB();
		}
	}

	private static string RemoveStringTags (string text)
	{
		// Strips only the &nbsp; entity and leaves other markup in place.
		return text.Replace("&nbsp;",string.Empty);
	}

	public static void InviteFriend(string title, string msg)
	{
	}


	public static void Share(string name, string link, string caption, string description, string picture)
	{
	}

}
