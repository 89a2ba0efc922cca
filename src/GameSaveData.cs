/*
 * Holds save state that is shared across players: ten suit lock states, mute flags, the language
 * index, the last announcement hash, lives with their regeneration timer, potions and the
 * promo-offer timer. Setters mark the object dirty through BaseSaveData, while the methods that
 * change lives call g_SaveData.Save directly so lives persist at once. UpdateLifeRegen compares
 * stored timestamps in seconds from g_Misc with the current time, grants one life per elapsed
 * 15-minute period and re-arms the timer. Serialize and Deserialize map fields to short dictionary
 * keys, and Deserialize starts from SetDefaults so missing keys keep their defaults.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Facebook.MiniJSON;



public class GameSaveData : BaseSaveData
{
	/// <summary>
	/// Indexed by suit index 0..9; SetDefaults always allocates ten entries, matching the
	/// hard-coded loops of 10 further down.
	/// </summary>
	private SuitState[] m_suitStates ;
	private bool m_soundMute ;
	private bool m_musicMute ;
	private int m_language ;
	private string m_lastAnnouncementMd5 ;
	/// <summary>
	/// Raw life count; readers go through GetLives, which clamps it to 0..MaxLives.
	/// </summary>
	private int m_lives;
	/// <summary>
	/// Timestamp in seconds when the next life is due; 0 means no regeneration timer is running.
	/// </summary>
	private int m_nextLifeTimestamp;
	/// <summary>
	/// Set whenever lives or the timer change so the next UpdateLifeRegen refreshes the
	/// full-regeneration notification; it is serialized, so the request survives a restart.
	/// </summary>
	private bool m_setFullOfLifesTimer;
	/// <summary>
	/// Pending potions, handed to the current player as tokens by ConvertPotionsOfLifeToTokens.
	/// </summary>
	private int m_potionsOfLife;
	/// <summary>
	/// 0 lets an offer show immediately once the level gate in CanShowOfferNow passes.
	/// </summary>
	private int m_nextOfferTimestamp;
	/// <summary>
	/// Selects the next entry of g_Globals.m_promoIAP; incremented each time an offer is closed.
	/// </summary>
	private int m_offerCounter;

	// Default constructor
	public GameSaveData() 
	{
		SetDefaults() ;
	}

	//#######################################################
	// Technical interface

	//#######################################################
	public bool IsSoundMute() { return m_soundMute; }
	public bool IsMusicMute() { return m_musicMute; }
	
	/// <summary>
	/// Clamped on read as well, so a deserialized index outside the language list maps to the
	/// nearest valid entry; with 3 languages a stored 5 reads as 2.
	/// </summary>
	public int GetLanguageIndex() { return Mathf.Clamp(m_language, 0, g_Globals.m_availableLanguages.Length - 1); }
	/// <summary>
	/// Compares against the raw stored value before clamping, so an out-of-range request is clamped
	/// and still marks the object dirty.
	/// </summary>
	public void SetLanguageIndex(int i) { if (i != m_language) { m_language = Mathf.Clamp(i, 0, g_Globals.m_availableLanguages.Length - 1); SetDirty(); } }
	public string GetLanguageName() { return g_Globals.m_availableLanguages[GetLanguageIndex()]; }
	/// <summary>
	/// Case-insensitive match; on success it also switches Localization.instance to the same index,
	/// and on no match it changes nothing and returns false.
	/// </summary>
	public bool SetLanguageName(string lang) { for (int i = 0; i < g_Globals.m_availableLanguages.Length; ++i) if (g_Globals.m_availableLanguages[i].ToLower() == lang.ToLower()) { SetLanguageIndex(i); Localization.instance.SetLanguages(i); return true; } return false; }

	//#######################################################
	public void SetSoundMute(bool state) { if (m_soundMute != state) { m_soundMute = state; SetDirty(); } }
	public void SetMusicMute(bool state) { if (m_musicMute != state) { m_musicMute = state; SetDirty(); } }

	//#######################################################
	public string GetLastAnnouncementMd5() { return m_lastAnnouncementMd5; }
	public void SetLastAnnouncementMd5(string md5) { if (m_lastAnnouncementMd5 != md5) { m_lastAnnouncementMd5 = md5; SetDirty(); } }

	//#######################################################
	public bool UseLife()
	{
		// Spending a life sets the notification flag and saves at once; the regeneration timer
		// itself is started by the next UpdateLifeRegen.
		if (m_lives > 0)
		{
			m_lives--;
			m_setFullOfLifesTimer = true;
			g_SaveData.Save();
			return true;
		}
		return false;
	}
	public void SetLives(int number)
	{
		m_lives = number;
		// Reaching the cap stops regeneration; below the cap the timer is left as is. Neither
		// marks dirty nor saves.
		if (m_lives >= g_Globals.MaxLives()) m_nextLifeTimestamp = 0;
	}
	public int GetLives()
	{
		// Clamped so a count above the cap, for example after MaxLives shrinks, never reads higher
		// than MaxLives.
		return Mathf.Clamp(m_lives, 0, g_Globals.MaxLives());
	}

	public void EnableOfferNow()
	{
		// Zero bypasses the timestamp check in CanShowOfferNow.
		m_nextOfferTimestamp = 0;
	}
	public bool CanShowOfferNow(out string offerName)
	{
		// Offers appear only once the current player's level 12 is unlocked.
		if (g_SaveData.m_curPlayer.GetLevel(12).IsUnlocked())
		{
			int now = g_Misc.GetTimestampNow();
			if (m_nextOfferTimestamp == 0 || now > m_nextOfferTimestamp)
			{
				// With fewer than 9 suits unlocked all promos rotate; otherwise index 0 is
				// skipped. With 4 promos and counter 5: the first branch gives 5 % 4 = 1, the
				// second 1 + 5 % 3 = 3.
				if (g_SaveData.m_game.CountUnlockedSuits() < 9)
				{
					offerName = g_Globals.m_promoIAP[m_offerCounter % g_Globals.m_promoIAP.Length];
				}
				else
				{
					offerName = g_Globals.m_promoIAP[1 + m_offerCounter % (g_Globals.m_promoIAP.Length - 1)];
				}
				return true;
			}
		}
		offerName = string.Empty;
		return false;
	}
	public void CloseOffer()
	{
		int now = g_Misc.GetTimestampNow();
		// Postpones the next offer by two days (172800 seconds) and advances the rotation.
		m_nextOfferTimestamp = now + 60 * 60 * 24 * 2;
		m_offerCounter++;
		SetDirty();
	}
	public void UpdateLifeRegen(bool inGame)
	{
		bool changed = false;

		int now = g_Misc.GetTimestampNow();
		// If player clocks back make sure the next life will never be more than 15 minutes (900 seconds) from now
		if (m_nextLifeTimestamp > now + 60 * 15)
		{
			m_nextLifeTimestamp = now + 60 * 15;
			m_setFullOfLifesTimer = true;
			changed = true;
		}
		// The timer has expired, so this grants one life plus one per further full 15-minute
		// period, capped at MaxLives. For example, due at 1000 with now at 2900 gives 1 + 1900 /
		// 900 = 3 lives.
		if (m_nextLifeTimestamp > 0 && m_nextLifeTimestamp <= now && GetLives() < g_Globals.MaxLives())
		{
			int lifesAdded = 1 + (now - m_nextLifeTimestamp) / (60 * 15);
			m_lives = Mathf.Clamp(m_lives + lifesAdded, 0, g_Globals.MaxLives());
			// Cleared so the next block restarts the timer from now if lives are still below the
			// cap; any partial period past the last full one is dropped, 100 seconds in the
			// example above.
			m_nextLifeTimestamp = 0;
			m_setFullOfLifesTimer = true;
			changed = true;
		}
		// Starts a fresh 15-minute timer whenever lives are below the cap and none is running, for
		// example right after UseLife.
		if (m_nextLifeTimestamp == 0 && GetLives() < g_Globals.MaxLives())
		{
			m_nextLifeTimestamp = now + 60 * 15;
			m_setFullOfLifesTimer = true;
			changed = true;
		}
		if (m_setFullOfLifesTimer)
		{
			m_setFullOfLifesTimer = false;
			if (GetLives() < g_Globals.MaxLives())
			{
				// Time until lives are full is the seconds left on the current timer plus 900 for
				// each further missing life; with a cap of 5, 2 lives and 300 s left gives 300 + 2
				// * 900 = 2100.
				SetFullLifeRegenNotification(Mathf.Max(0, m_nextLifeTimestamp - now) + Mathf.Max(0, g_Globals.MaxLives() - GetLives() - 1) * (60 * 15));
			}
			else
			{
				ResetFullLifeRegenNotification();
			}
			changed = true;
		}

		// Saves only when something changed, so repeated calls with nothing due do not write.
		if (changed) g_SaveData.Save();
	}
	public void RestoreAllLives()
	{
		// Also stops the timer; neither marks dirty nor saves.
		m_lives = g_Globals.MaxLives();
		m_nextLifeTimestamp = 0;
	}
	public void RestoreCurrentLife()
	{
		if (m_nextLifeTimestamp > 0)
		{
			// Makes a running timer due one second from now, so an UpdateLifeRegen after that
			// second grants the life; does nothing when no timer runs.
			m_nextLifeTimestamp = g_Misc.GetTimestampNow() + 1;
		}
	}
	public int GetNextLifeTotalSeconds()
	{
		// Zero when lives are full; otherwise the distance in seconds between now and
		// m_nextLifeTimestamp.
		return GetLives() < g_Globals.MaxLives() ? Mathf.Max(Mathf.Abs(g_Misc.GetTimestampNow() - m_nextLifeTimestamp), 0) : 0;
	}
	public bool GetNextLifeTime(out int mins, out int secs)
	{
		int seconds = GetNextLifeTotalSeconds();
		mins = seconds / 60;
		secs = seconds % 60;
		// True while a countdown is pending; for example, 125 seconds gives 2 mins and 5 secs.
		return (seconds > 0);
	}
	private void ResetFullLifeRegenNotification()
	{
	}
	private void SetFullLifeRegenNotification(int timerSeconds)
	{
		ResetFullLifeRegenNotification();
	}	

	public bool GiveOneLife()
	{
		// Checks the raw count; SetLives stops the timer if this reaches the cap, and the change
		// is saved immediately.
		if (m_lives < g_Globals.MaxLives())
		{
			SetLives(m_lives + 1);
			g_SaveData.Save();
			return true;
		}
		return false;
	}

	//#######################################################
	// Serialization interface
	//#######################################################
	public void SetDefaults()
	{
		// Suits 0..2 start unlocked and 3..9 start locked.
		m_suitStates = new SuitState[10];

        for (int i = 0; i < m_suitStates.Length; ++i)
			m_suitStates[i] = i > 2 ? SuitState.Locked : SuitState.Unlocked;

		m_soundMute = false;
		m_musicMute = false;
		bool foundLanguage = false;
		// Picks the first available language whose lowercase name appears inside the lowercase
		// system language name, else the first language; SetLanguageName also applies it, so
		// constructing a GameSaveData already touches Localization.instance.
		for (int i = 0; i < g_Globals.m_availableLanguages.Length; ++i)
			if (Application.systemLanguage.ToString().ToLower().Contains(g_Globals.m_availableLanguages[i].ToLower()))
			{
				SetLanguageName(g_Globals.m_availableLanguages[i]);
				foundLanguage = true;
				break;
			}
		if (!foundLanguage) SetLanguageName(g_Globals.m_availableLanguages[0]);
		m_lastAnnouncementMd5 = string.Empty;
		m_lives = g_Globals.MaxLives();
		m_nextLifeTimestamp = 0;
		m_setFullOfLifesTimer = false;
		m_potionsOfLife = 0;
		m_nextOfferTimestamp = 0;
		m_offerCounter = 0;
	}

	public override object Serialize() 
	{
		// Keys suit0..suit9 hold the enum values; every key written here must match the one read
		// in Deserialize.
		Dictionary<string, object> serialized = new Dictionary<string, object>();
		for (int i = 0; i < m_suitStates.Length; ++i)
			serialized.Add("suit" + i.ToString(), m_suitStates[i]);
		serialized.Add("soundMute", m_soundMute);
		serialized.Add("musicMute", m_musicMute);
		serialized.Add("language", m_language);
		serialized.Add("annHash", m_lastAnnouncementMd5);
		serialized.Add("tl", m_lives);
		serialized.Add("nlt", m_nextLifeTimestamp);
		serialized.Add("sflt", m_setFullOfLifesTimer);
		serialized.Add("pl", m_potionsOfLife);
		serialized.Add("not", m_nextOfferTimestamp);
		serialized.Add("oc", m_offerCounter);
		return serialized;
	}
	public override void Deserialize(Dictionary<string, object> data)
	{
		// Resets first so any key absent from data keeps its default; lives, timer and potions
		// fall back explicitly to those reset values.
		SetDefaults();
        for (int i = 0; i < m_suitStates.Length; ++i)
			m_suitStates[i] = SerializeHelper<SuitState>.TryDeserialize(data, "suit" + i.ToString(), i > 0 ? SuitState.Locked : SuitState.Unlocked);

		m_soundMute = SerializeHelper<bool>.TryDeserialize(data, "soundMute", false);
		m_musicMute = SerializeHelper<bool>.TryDeserialize(data, "musicMute", false);
		// Stored raw; GetLanguageIndex clamps it on read, and unlike SetDefaults this does not
		// reapply Localization.
		m_language = SerializeHelper<int>.TryDeserialize(data, "language", 0);
		m_lastAnnouncementMd5 = SerializeHelper<string>.TryDeserialize(data, "annHash", string.Empty);
		m_lives = SerializeHelper<int>.TryDeserialize(data, "tl", m_lives);
		m_nextLifeTimestamp = SerializeHelper<int>.TryDeserialize(data, "nlt", m_nextLifeTimestamp);
		m_setFullOfLifesTimer = SerializeHelper<bool>.TryDeserialize(data, "sflt", false);
		m_potionsOfLife = SerializeHelper<int>.TryDeserialize(data, "pl", m_potionsOfLife);
		m_nextOfferTimestamp = SerializeHelper<int>.TryDeserialize(data, "not", 0);
		m_offerCounter = SerializeHelper<int>.TryDeserialize(data, "oc", 0);
	}

	//#######################################################
	//#######################################################
	public bool ConvertPotionsOfLifeToTokens()
	{
		if (m_potionsOfLife > 0)
		{
			// Adds every pending potion as tokens to the current player and zeroes the count;
			// returns false when there are none.
			g_SaveData.m_curPlayer.AddTokens(m_potionsOfLife);
			m_potionsOfLife = 0;
			SetDirty();
			return true;
		}
		return false;
	}

	//#######################################################
	public SuitState	GetSuitState(char suit)							{ return GetSuitState(g_Globals.GetSuitIndex(suit)); }
	public SuitState	GetSuitState(int suitIndex)						{ return m_suitStates[suitIndex]; }

	public bool			SuitPurchase(char suit)							{ return SuitPurchase(g_Globals.GetSuitIndex(suit)); }
	/// <summary>
	/// A negative index is rejected; only a Locked suit changes, to UnlockedNew, so repeating a
	/// purchase returns false.
	/// </summary>
	public bool			SuitPurchase(int suitIndex)						{ if (suitIndex >= 0 && m_suitStates[suitIndex] == SuitState.Locked) { m_suitStates[suitIndex] = SuitState.UnlockedNew; SetDirty(); return true; } return false; }

	/// <summary>
	/// Maps indexes 0..9 to characters through g_Globals.m_gadgetChar and buys each through the
	/// char overload.
	/// </summary>
	public void			SuitPurchaseAll()								{ for (int i = 0; i < 10; ++i) { if (SuitPurchase(g_Globals.m_gadgetChar[i])) SetDirty(); } }

	public int			CountUnlockedSuits() 							{ int r = 0 ; for (int i = 0; i < 10; ++i) if (m_suitStates[i] != SuitState.Locked) r++; return r; }
	public bool			isAllSuitsUnlocked() 							{ for (int i = 0; i < 10; ++i) if (m_suitStates[i] == SuitState.Locked) return false; return true; }

	/// <summary>
	/// Clears the new marker the first time an UnlockedNew suit is played; locked suits and suits
	/// already played stay unchanged.
	/// </summary>
	public void			SuitPlayed(char suit)							{ int suitIndex = g_Globals.GetSuitIndex(suit); if (suitIndex >= 0 && m_suitStates[suitIndex] == SuitState.UnlockedNew) { m_suitStates[suitIndex] = SuitState.Unlocked; SetDirty(); } }



}
