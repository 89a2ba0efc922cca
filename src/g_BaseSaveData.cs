/*
 * BaseSaveData supplies the dirty flag and the storage pipeline shared by save objects: Serialize
 * output is turned into JSON, encrypted with AES using a password built from a constant prefix and
 * the PlayerPrefs key, and stored with an MD5 of the plaintext. Loading decrypts, checks the MD5,
 * parses and passes the dictionary to Deserialize. g_SaveData holds the global GameSaveData, the
 * list of PlayerSaveData and the current player, and stores them under Game and Player_i together
 * with NumPlayers and PlayerIndex. Load rebuilds everything from defaults and ends with at least
 * one player selected.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using Facebook.MiniJSON;



public class BaseSaveData
{
	//-----------------------------------------------------
	bool m_isDirty = false;


	//#######################################################
	// Base interface
	//#######################################################
	public					BaseSaveData() {}

	public virtual bool		IsDirty() 				{ return m_isDirty; }
	public virtual void		ResetDirty()			{ m_isDirty  = false; }					
	
	public void				SetDirty()				{ m_isDirty = true; }
	
	//-----------------------------------------------------
	//-----------------------------------------------------
	public virtual object	Serialize()				{ return null; }
	public virtual void		Deserialize(Dictionary<string, object> data) { }

	/// <summary>
	/// The MD5 is taken over the plaintext JSON, so a load compares it after decryption; a wrong
	/// password or an edited value yields a mismatch.
	/// </summary>
	public void				DataToString(out string v, out string m, string p)		{ string s = Json.Serialize(Serialize()); v = Common.Cryptography.AES.Encrypt(s, p); m = MD5Wrapper.Md5Sum(s); }
	/// <summary>
	/// Returns true only when the decrypted text hashes to the stored MD5.
	/// </summary>
	public bool				StringToData(string v, string m, out string s, string p){ s = Common.Cryptography.AES.Decrypt(v, p); return m == MD5Wrapper.Md5Sum(s); }
	/// <summary>
	/// Overload without a hash check, which reports success whenever decryption returns;
	/// LoadFromData uses it.
	/// </summary>
	public bool 			StringToData(string v, out string s, string p) { s = Common.Cryptography.AES.Decrypt(v, p); return true; }
	
	/// <summary>
	/// Writes the ciphertext under key_V and the hash under key_M; PlayerPrefs.Save is left to
	/// g_SaveData.Save.
	/// </summary>
	public void				SaveToPlayerPrefs(string key)	{ string v, m; DataToString(out v, out m, "<SAVE_GAME_PASS>" + key); PlayerPrefs.SetString(key + "_V", v); PlayerPrefs.SetString(key + "_M", m); }

	/// <summary>
	/// Missing entries read as empty strings; Deserialize runs only when the hash matches and the
	/// JSON top level is an object, and otherwise current values stay and false is returned.
	/// </summary>
	public bool				LoadFromPlayerPrefs(string key)	{ string s; if (StringToData(PlayerPrefs.GetString(key + "_V", string.Empty), PlayerPrefs.GetString(key + "_M", string.Empty), out s, "<SAVE_GAME_PASS>" + key)) { object l = Json.Deserialize(s) as Dictionary<string, object>; if (l != null && l is Dictionary<string, object>) { Deserialize(l as Dictionary<string, object>); return true; } } return false; }
	public bool				LoadFromData(string v, string p)	{ string s; if (StringToData(v, out s, p)) { object l = Json.Deserialize(s) as Dictionary<string, object>; if (l != null && l is Dictionary<string, object>) { Deserialize(l as Dictionary<string, object>); return true; } } return false; }
}


public static class g_SaveData
{
	public	const	string m_info = "SAVE_GAME_PASS";

	public	static	GameSaveData 			m_game;		// This is genereal game save data, not player specific
	public  static 	List<PlayerSaveData>	m_allPlayers; 
	public	static	PlayerSaveData			m_curPlayer;
	//-----------------------------------------------------
	
	
	//#######################################################
	// Interface
	//#######################################################
	static g_SaveData() { SetDefaults(); }
	
	public static void SetDefaults()
	{
		m_game = new GameSaveData();
		m_allPlayers = new List<PlayerSaveData>();
		m_curPlayer = null;
	}

	public static void ResetSave()
	{
		SetDefaults();
		// SetDefaults has just emptied the list, so this always creates one fresh player and
		// selects it.
		if (m_allPlayers.Count == 0) m_allPlayers.Add(new PlayerSaveData());
		if (m_curPlayer == null) m_curPlayer = m_allPlayers[0];
	}

	public static void Save()
	{
		// Saving game
		m_game.SaveToPlayerPrefs("Game");
		// Stays -1 when no listed player has the current player's key.
		int curIndex = -1;

		// Saving players
		PlayerPrefs.SetInt("NumPlayers", m_allPlayers.Count);
		for (int i = 0; i < m_allPlayers.Count; i++)
		{
			PlayerSaveData data = m_allPlayers[i];

			data.SaveToPlayerPrefs("Player_" + i);
			// Matches by player key rather than by reference, so a replaced object with the same
			// key still counts; with a non-empty list, m_curPlayer must not be null here.
			if (m_curPlayer.GetPlayerKey() == data.GetPlayerKey()) curIndex = i;
		}
		PlayerPrefs.SetInt("PlayerIndex", curIndex);
		// Flushes all PlayerPrefs writes, including the Game entry, in one call.
		PlayerPrefs.Save();
	}

	public static bool Load()
	{
		// Loading game
		bool ok = true;
		// Discards in-memory state first; a missing or failed Game entry keeps the fresh defaults
		// and does not affect the returned ok.
		SetDefaults();
		m_game.LoadFromPlayerPrefs("Game");

		// Loading players
		int numPlayers = PlayerPrefs.GetInt("NumPlayers", 0);
		// -1 when never saved, so no slot matches and the first loaded player is selected below.
		int playerIndex = PlayerPrefs.GetInt("PlayerIndex", -1);
		for (int i = 0; i < numPlayers; i++)
		{
			PlayerSaveData data = new PlayerSaveData();
			if (data.LoadFromPlayerPrefs("Player_" + i))
			{
				m_allPlayers.Add(data);
				// i is the saved slot index, so the loaded object itself becomes current even when
				// an earlier player failed to load and was skipped.
				if (i == playerIndex) m_curPlayer = data;
			} else
			{
                Console.LogError("Load player error: " + i);
                ok = false;
			}
		}

		// No players or no current player selected
		if (m_allPlayers.Count == 0) m_allPlayers.Add(new PlayerSaveData());
		if (m_curPlayer == null) m_curPlayer = m_allPlayers[0];
		m_curPlayer.SetDirty();

		return ok;
	}

	public static PlayerSaveData GetPlayerDataByFbId(string fbId)
	{
		foreach (PlayerSaveData psd in m_allPlayers)
		{
			// The first match wins; returns null when no player has that id.
			if (psd.GetFacebook().GetId() == fbId)
			{
				return psd;
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the entry with a matching id and returns true only when that entry was the current
	/// player, which then becomes psd; an unmatched id is appended and false is returned.
	/// </summary>
	public static bool SetPlayerDataByFbId(string fbId, PlayerSaveData psd)
	{
		for (int pi = 0; pi < m_allPlayers.Count; ++pi)
			if (m_allPlayers[pi].GetFacebook().GetId() == fbId)
			{
				// Update cur playser
				if (m_allPlayers[pi].GetPlayerKey() == m_curPlayer.GetPlayerKey())
				{
					m_allPlayers[pi] = psd;
					m_curPlayer = m_allPlayers[pi];
					return true;
				}
				// Just update in allplayers and do not touch cur player
				m_allPlayers[pi] = psd;
				return false;
			}
		// Add new one, do not touch cur player
		m_allPlayers.Add(psd);
		return false;
	}
	
	public static void SetCurPlayerData(PlayerSaveData psd)
	{
		m_curPlayer = psd;
		for (int pi = 0; pi < m_allPlayers.Count; ++pi)
			if (m_allPlayers[pi].GetPlayerKey() == m_curPlayer.GetPlayerKey()) m_allPlayers[pi] = m_curPlayer;
	}
	
	public static PlayerSaveData GetLocalPlayer()
	{
		foreach (PlayerSaveData psd in m_allPlayers)
		{
			if (psd.IsLocalPlayer()) return psd;
		}
		// Creates and appends a player when no local one exists, so this never returns null.
		PlayerSaveData newPSD = new PlayerSaveData();
		m_allPlayers.Add(newPSD);
		return newPSD;		
	}

	public static void SetLocalPlayer()
	{
		m_curPlayer = GetLocalPlayer();
	}

	public static void SelectCurPlayerByFbId(string fbId, string name)
	{
		PlayerSaveData psd = GetPlayerDataByFbId(fbId);
		if (psd != null)
		{
			psd.GetFacebook().SetName(name);
			m_curPlayer = psd;
		}
		else
		{
			// For an unknown id the new player is selected first and then appended by
			// SetPlayerDataByFbId, which returns false since no entry has that id.
			m_curPlayer = new PlayerSaveData(fbId, name);
			SetPlayerDataByFbId(fbId, m_curPlayer);
		}
	}


}
