/*
 * Holds one player's saved progress: 8 worlds, 64 levels, the Facebook link and friend ids,
 * sticker packs and the sticker album, achievements, 10 suit slots, the token balance, XP, player
 * level and play counters. Serialize flattens this into a dictionary with string keys. Deserialize
 * first restores defaults and then reads back any keys that are present. Merge combines this copy
 * with another: child objects merge themselves, the sticker album is replaced only by a larger
 * one, and plain counters keep the larger value. Dirty tracking combines this object's own flag
 * with the flags of its children. Deserialize and the suit and token purchase methods call into
 * g_SaveData.m_game, PlayerDiamondManager and the store UI, so those must exist before these
 * methods run.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// Derives from BaseSaveData, which supplies the dirty flag that SetDirty, base.IsDirty and
/// base.ResetDirty use.
/// </summary>
public class PlayerSaveData : BaseSaveData
{
    //每次升级懂的经验加36000
    const int m_xpMinValue = 36000;
    //每次升级货加的经验差值需要小于这个数
    const int m_xpMaxGap = 100000;
    //每次升级加的曲线因子（倍乘方式）
    const double m_xpExpCurve = 1.0233;
    //最大几级
    const int m_maxPlayerLevel = 9999;

    //等级信息
    private WorldSaveData[] m_worlds;
    /// <summary>
    /// Filled with 64 entries by SetDefaults and indexed directly by GetLevel; GetAllPacksWorld
    /// treats each world as 8 consecutive levels.
    /// </summary>
    private LevelSaveData[] m_levels;

    //fb连接信息
    private FacebookSaveData m_facebook;
    //粉色存档里加的与我相关的朋友集合
    private List<string> m_friends;

    /// <summary>
    /// A positive entry is an unopened pack and a negative entry is an opened one, because
    /// OpenStickerPack negates it. Level packs use levelIndex + 1, and purchased packs use ids from
    /// 500 upward.
    /// </summary>
    private List<int> m_stickerPacks;
    /// <summary>
    /// Stickers placed in the album, kept in ascending order by PutStickerOn.
    /// </summary>
    private List<int> m_stickersOn;
    /// <summary>
    /// Loose stickers, duplicates allowed, kept in ascending order by AddNewSticker.
    /// </summary>
    private List<int> m_stickersOff;
    /// <summary>
    /// Only the first 20 entries are written by Serialize and read back by Deserialize.
    /// </summary>
    private List<StickerSwap> m_stickerSwaps;

    private Achievements m_achievements;

    /// <summary>
    /// One entry per suit index 0..9, set up by SetDefaults.
    /// </summary>
    private SuitType[] m_suitTypes;


    /// <summary>
    /// Backing field for m_tokens; every write goes through that property so it can be logged.
    /// </summary>
    private int m_tokens2;
    private int m_xp;
    /// <summary>
    /// Not derived from m_xp automatically: IncPlayerLevel raises it by one step only while
    /// ConvertXPToPlayerLevel allows it.
    /// </summary>
    private int m_playerLevel;
    //打开的箱子数量
    private int m_openedChests;
    //击杀数量
    private int m_killedEnemies;
    //邀请的人数
    private int m_invitedFriends;
    private int m_lastPlayedLevelIndex;
    private int m_serverUpdateCounter;
    private int m_totalPlaysCount;
    private int m_totalRunsCount;
    private int m_endlessRecord;

    /// <summary>
    /// Bit mask in which bit i set means suit i is selected; SuitSelect keeps it up to date.
    /// </summary>
    private uint m_selectedSuits;
    /// <summary>
    /// Pending token amount. Whenever Deserialize or Merge sees a nonzero value, it replaces the
    /// token balance and is then reset to 0.
    /// </summary>
    private int m_playerDiamondNumber;


    /// <summary>
    /// Token price of each suit index for buyStoreSuit, so the index must be 0..9.
    /// </summary>
    int[] suitsPrice = new int[] { 0, 10, 10, 50, 30, 40, 40, 40, 30, 30 };


    /// <summary>
    /// Wraps m_tokens2 so each assignment, including those made by += and -=, writes a log line.
    /// </summary>
    private int m_tokens
    {
        set { UnityEngine.Debug.Log("m_tokens2 : " + value); m_tokens2 = value; }
        get { return m_tokens2; }
    }




    public PlayerSaveData()
    {
        SetDefaults();
    }

    /// <summary>
    /// Runs SetDefaults first so that m_facebook exists before its id and name are set.
    /// </summary>
    public PlayerSaveData(string fbId, string name)
    {
        SetDefaults();
        m_facebook.SetId(fbId);
        m_facebook.SetName(name);
    }

    /// <summary>
    /// Stops at the first dirty part. It checks, in order, its own flag, the worlds, the levels,
    /// Facebook, the swaps and the achievements. Friend and sticker list changes show up only
    /// through the SetDirty calls made by the methods that edit them.
    /// </summary>
    public override bool IsDirty()
    {
        if (base.IsDirty())
        {
            return true;
        }

        foreach (WorldSaveData world in m_worlds)
        {
            if (world.IsDirty())
            {
                return true;
            }
        }

        foreach (LevelSaveData level in m_levels)
        {
            if (level.IsDirty())
            {
                return true;
            }
        }

        if (m_facebook.IsDirty())
        {
            return true;
        }

        foreach (StickerSwap ss in m_stickerSwaps)
        {
            if (ss.IsDirty())
            {
                return true;
            }
        }

        if (m_achievements.IsDirty())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the own flag and every child's flag, in the same set of parts that IsDirty inspects.
    /// </summary>
    public override void ResetDirty()
    {
        base.ResetDirty();

        foreach (WorldSaveData world in m_worlds)
        {
            world.ResetDirty();
        }

        foreach (LevelSaveData level in m_levels)
        {
            level.ResetDirty();
        }

        m_facebook.ResetDirty();

        foreach (StickerSwap ss in m_stickerSwaps)
        {
            ss.ResetDirty();
        }

        m_achievements.ResetDirty();
    }

    /// <summary>
    /// Rebuilds all progress but puts the old Facebook object back, so GetPlayerKey still names the
    /// same player. It then clears dirty flags and raises m_wantsReset for other code to act on.
    /// </summary>
    public void Reset()
    {
        FacebookSaveData temp = m_facebook;
        SetDefaults();
        m_facebook = temp;
        ResetDirty();
        m_wantsReset = true;
    }

    /// <summary>
    /// Allocates new arrays, lists and child objects rather than clearing the old ones, so any
    /// references handed out earlier no longer point into this player's data.
    /// </summary>
    public void SetDefaults()
    {
        m_worlds = new WorldSaveData[8];
        for (int w = 0; w < m_worlds.Length; w++)
        {
            m_worlds[w] = new WorldSaveData();
        }

        m_levels = new LevelSaveData[64];
        for (int l = 0; l < m_levels.Length; l++)
        {
            m_levels[l] = new LevelSaveData();
        }
        // A new player starts with the first world and its first level open.
        m_worlds[0].SetOld(true);
        // Sets the first level's SetOld flag as well, alongside the first world's.
        m_levels[0].SetOld(true);

        m_facebook = new FacebookSaveData();
        m_friends = new List<string>();

        m_stickerPacks = new List<int>();
        m_stickersOn = new List<int>();
        m_stickersOff = new List<int>();
        m_stickerSwaps = new List<StickerSwap>();

        m_achievements = new Achievements();

        // Suits 0, 1 and 2 start as Normal; suits 3 to 9 start as Locked.
        m_suitTypes = new SuitType[10];
        for (int s = 0; s < m_suitTypes.Length; s++)
        {
            m_suitTypes[s] = s > 2 ? SuitType.Locked : SuitType.Normal;
        }

        // Copies m_playerDiamondNumber before it is zeroed further down, so a pending amount left
        // by Merge becomes the balance on Reset. Moving this below the zeroing would drop that
        // amount.
        m_tokens = m_playerDiamondNumber;
        m_xp = 0;
        m_playerLevel = 0;
        m_openedChests = 0;
        m_killedEnemies = 0;
        m_invitedFriends = 0;
        m_lastPlayedLevelIndex = 0;
        m_serverUpdateCounter = 0;
        m_totalPlaysCount = 0;
        m_totalRunsCount = 0;
        m_endlessRecord = 0;

        m_selectedSuits = 0;

        m_playerDiamondNumber = 0;
    }

    /// <summary>
    /// Merges worlds and levels index by index up to the shorter array. Sticker packs are joined by
    /// absolute id. The whole album is taken from other only when other holds more stickers. Tokens
    /// and counters keep the larger value.
    /// </summary>
    public void Merge(PlayerSaveData other)
    {
        //merge worlds
        for (int w = 0; w < Mathf.Min(m_worlds.Length, other.m_worlds.Length); w++)
        {
            m_worlds[w].Merge(other.m_worlds[w]);
        }

        //merge levels
        for (int l = 0; l < Mathf.Min(m_levels.Length, other.m_levels.Length); l++)
        {
            m_levels[l].Merge(other.m_levels[l]);
        }

        //merge sticker packs
        for (int sNew = 0; sNew < other.m_stickerPacks.Count; sNew++)
        {
            // Packs are matched by absolute id, so an opened pack (-12) and an unopened one (12)
            // count as the same pack.
            bool merged = false;
            for (int sThis = 0; sThis < m_stickerPacks.Count; sThis++)
                if (Mathf.Abs(m_stickerPacks[sThis]) == Mathf.Abs(other.m_stickerPacks[sNew]))
                {
                    // Min prefers the negative, opened state: this 12 and other -12 give -12, so a
                    // pack opened on either side stays opened.
                    m_stickerPacks[sThis] = Mathf.Min(m_stickerPacks[sThis], other.m_stickerPacks[sNew]);
                    merged = true;
                    break;
                }

            if (!merged)
            {
                // Ids not yet known are appended with their sign unchanged, so an opened pack
                // stays opened.
                m_stickerPacks.Add(other.m_stickerPacks[sNew]);
            }
        }

        //merge stickers ons/offs
        if (other.m_stickersOn.Count + other.m_stickersOff.Count > m_stickersOn.Count + m_stickersOff.Count ||
            (other.m_stickersOn.Count + other.m_stickersOff.Count == m_stickersOn.Count + m_stickersOff.Count &&
            other.m_stickersOn.Count > m_stickersOn.Count)
            )                                                       //обновляем альбом только если на сервере больше стикеров
        {
            // Replacement happens when other has more stickers in total, or the same total with
            // more of them in the album. For example, this copy with 5 on and 3 off against other
            // with 4 on and 5 off gives 9 > 8, so other's lists win.
            m_stickersOn.Clear();
            foreach (int num in other.m_stickersOn)
                m_stickersOn.Add(num);

            m_stickersOff.Clear();
            foreach (int num in other.m_stickersOff)
                m_stickersOff.Add(num);

            // Trims any sticker number held loose more than 3000 times after taking other's lists.
            StickersLimitMaxRepeat();

            //swaps
            m_stickerSwaps.Clear();
            // Swaps are replaced together with the album and rebuilt as new StickerSwap objects
            // from other's, so the two players do not share swap objects.
            foreach (StickerSwap ss in other.m_stickerSwaps)
                m_stickerSwaps.Add(new StickerSwap(ss));
        }

        m_achievements.Merge(other.m_achievements);
        // A pending diamond amount on this side overrides the balance; only when none is pending
        // does the larger of the two balances win.
        if (m_playerDiamondNumber != 0)
        {
            m_tokens = m_playerDiamondNumber;
            m_playerDiamondNumber = 0;
        }
        else
        {
            m_tokens = Mathf.Max(m_tokens, other.m_tokens);
        }

        m_xp = Mathf.Max(m_xp, other.m_xp);
        m_playerLevel = Mathf.Max(m_playerLevel, other.m_playerLevel);
        m_openedChests = Mathf.Max(m_openedChests, other.m_openedChests);
        m_killedEnemies = Mathf.Max(m_killedEnemies, other.m_killedEnemies);
        m_invitedFriends = Mathf.Max(m_invitedFriends, other.m_invitedFriends);
        m_lastPlayedLevelIndex = Mathf.Max(m_lastPlayedLevelIndex, other.m_lastPlayedLevelIndex);
        m_serverUpdateCounter = Mathf.Max(m_serverUpdateCounter, other.m_serverUpdateCounter);
        m_totalPlaysCount = Mathf.Max(m_totalPlaysCount, other.m_totalPlaysCount);
        m_totalRunsCount = Mathf.Max(m_totalRunsCount, other.m_totalRunsCount);
        m_endlessRecord = Mathf.Max(m_endlessRecord, other.m_endlessRecord);
        // Because the branch above zeroed this side's value, this normally takes other's pending
        // amount, which a later Merge or Reset then applies.
        m_playerDiamondNumber = Mathf.Max(m_playerDiamondNumber, other.m_playerDiamondNumber);
    }

    /// <summary>
    /// Builds a fresh dictionary on every call. Worlds and levels still in the Clean state are left
    /// out, and Deserialize then leaves those entries at their defaults. Lists are written as new
    /// List copies, so later edits here do not change the returned data.
    /// </summary>
    public override object Serialize()
    {
        Dictionary<string, object> dataBase = new Dictionary<string, object>();

        for (int w = 0; w < m_worlds.Length; w++)
        {
            // Both sides are cast to int, so the comparison is on the numeric enum value.
            if ((int)m_worlds[w].GetState() != (int)CompletionState.Clean)
            {
                dataBase["world" + w] = m_worlds[w].Serialize();
            }
        }

        for (int l = 0; l < m_levels.Length; l++)
        {
            if ((int)m_levels[l].GetState() != (int)CompletionState.Clean)
            {
                dataBase["level" + l] = m_levels[l].Serialize();
            }
        }

        //facebook
        dataBase["fb"] = m_facebook.Serialize();
        dataBase["friends"] = new List<string>(m_friends);

        //stickers
        dataBase["stickerPacks"] = new List<int>(m_stickerPacks);
        dataBase["stickersOn"] = new List<int>(m_stickersOn);
        dataBase["stickersOff"] = new List<int>(m_stickersOff);

        // Deserialize reads exactly the keys swap0 to swap19, so the two limits must stay equal.
        int numSwaps = Math.Min(m_stickerSwaps.Count, 20);   //max send 20 swaps to server
        for (int i = 0; i < numSwaps; i++)
        {
            dataBase["swap" + i] = m_stickerSwaps[i].Serialize();
        }

        dataBase["ach"] = m_achievements.Serialize();

        for (int s = 0; s < m_suitTypes.Length; s++)
        {
            // Written as int; Deserialize casts it back to SuitType.
            dataBase["suit" + s] = (int)m_suitTypes[s];
        }

        dataBase["tk"] = m_tokens;
        dataBase["xp"] = m_xp;
        dataBase["pl"] = m_playerLevel;
        dataBase["oc"] = m_openedChests;
        dataBase["ke"] = m_killedEnemies;
        dataBase["if"] = m_invitedFriends;
        dataBase["lpli"] = m_lastPlayedLevelIndex;
        dataBase["sc"] = m_serverUpdateCounter;
        dataBase["tpc"] = m_totalPlaysCount;
        dataBase["trc"] = m_totalRunsCount;
        dataBase["er"] = m_endlessRecord;

        // Stored as uint, and Deserialize reads it back as uint.
        dataBase["ss"] = m_selectedSuits;

        dataBase["DiamondNumber"] = m_playerDiamondNumber;

        return dataBase;
    }

    /// <summary>
    /// Starts from SetDefaults, so any key missing from data leaves its default value. List entries
    /// are converted with ToString and int.Parse, so a non-numeric entry makes int.Parse throw.
    /// </summary>
    public override void Deserialize(Dictionary<string, object> data)
    {
        SetDefaults();

        //worlds and levels
        for (int w = 0; w < m_worlds.Length; w++)
        {
            object objWorld;
            if (data.TryGetValue("world" + w, out objWorld))
            {
                // The as cast yields null when the value is not a Dictionary<string, object>; that
                // null is passed on to the child's Deserialize.
                m_worlds[w].Deserialize(objWorld as Dictionary<string, object>);
            }
        }

        for (int l = 0; l < m_levels.Length; l++)
        {
            object objLevel;
            if (data.TryGetValue("level" + l, out objLevel))
            {
                m_levels[l].Deserialize(objLevel as Dictionary<string, object>);
            }
        }

        //fb and stickers
        object objFB;
        if (data.TryGetValue("fb", out objFB))
        {
            m_facebook.Deserialize(objFB as Dictionary<string, object>);
        }

        object objFriends;
        // Only a List<object> is read. Values of any other type are ignored, leaving the list
        // empty.
        if (data.TryGetValue("friends", out objFriends) && objFriends is List<object>)
        {
            foreach (object f in objFriends as List<object>)
            {
                m_friends.Add(f.ToString());
            }
        }

        object objStickerPacks;
        if (data.TryGetValue("stickerPacks", out objStickerPacks) && objStickerPacks is List<object>)
        {
            foreach (object p in objStickerPacks as List<object>)
            {
                m_stickerPacks.Add(int.Parse(p.ToString()));
            }
        }

        object objStickersOn;
        if (data.TryGetValue("stickersOn", out objStickersOn) && objStickersOn is List<object>)
        {
            foreach (object so in objStickersOn as List<object>)
            {
                m_stickersOn.Add(int.Parse(so.ToString()));
            }
        }

        object objStickersOff;
        if (data.TryGetValue("stickersOff", out objStickersOff) && objStickersOff is List<object>)
        {
            foreach (object so in objStickersOff as List<object>)
            {
                m_stickersOff.Add(int.Parse(so.ToString()));
            }
        }

        // Trims any loose duplicates above 3000 before the counts are used.
        StickersLimitMaxRepeat();

        // Gaps are allowed: a missing swapN key is skipped, and later keys are still read.
        for (int i = 0; i < 20; i++) //max send 20 swaps to server
        {
            object objSwap;
            if (data.TryGetValue("swap" + i, out objSwap))
            {
                StickerSwap ss = new StickerSwap();
                ss.Deserialize(objSwap as Dictionary<string, object>);
                m_stickerSwaps.Add(ss);
            }
        }

        //other
        object objAch;
        if (data.TryGetValue("ach", out objAch))
        {
            m_achievements.Deserialize(objAch as Dictionary<string, object>);
        }

        // When data has no suitN key, the default comes from the game's current suit state: Locked
        // gives 0, and UnlockedNew or Unlocked give 1. Any other state leaves 0. This requires
        // g_SaveData.m_game to be set before Deserialize runs.
        for (int s = 0; s < m_suitTypes.Length; s++)
        {
            UnityEngine.Debug.Log("g_SaveData.m_game.GetSuitState(s) : " + g_SaveData.m_game.GetSuitState(s));

            int num = 0;
            switch (g_SaveData.m_game.GetSuitState(s))
            {
                case SuitState.Locked:
                    num = 0;
                    break;
                case SuitState.UnlockedNew:
                    num = 1;
                    break;
                case SuitState.Unlocked:
                    num = 1;
                    break;
            }

            m_suitTypes[s] = (SuitType)SerializeHelper<int>.TryDeserialize(data, "suit" + s, num);
        }

        m_playerDiamondNumber = SerializeHelper<int>.TryDeserialize(data, "DiamondNumber", 0);

        // When DiamondNumber is nonzero, the saved tk value is not read at all.
        if (m_playerDiamondNumber != 0)//如果第一次从服务器下载数据就进行数据的转移就直接用服务器的金额
        {
            m_tokens = m_playerDiamondNumber;
            m_playerDiamondNumber = 0;
        }
        else
            //如果不是第一次下数据就用存档的金额
            m_tokens = SerializeHelper<int>.TryDeserialize(data, "tk", 0);


        m_xp = SerializeHelper<int>.TryDeserialize(data, "xp", 0);
        m_playerLevel = SerializeHelper<int>.TryDeserialize(data, "pl", 0);
        m_openedChests = SerializeHelper<int>.TryDeserialize(data, "oc", 0);
        m_killedEnemies = SerializeHelper<int>.TryDeserialize(data, "ke", 0);
        m_invitedFriends = SerializeHelper<int>.TryDeserialize(data, "if", 0);
        m_lastPlayedLevelIndex = SerializeHelper<int>.TryDeserialize(data, "lpli", 0);
        m_serverUpdateCounter = SerializeHelper<int>.TryDeserialize(data, "sc", 0);
        m_totalPlaysCount = SerializeHelper<int>.TryDeserialize(data, "tpc", 0);
        m_totalRunsCount = SerializeHelper<int>.TryDeserialize(data, "trc", 0);
        m_endlessRecord = SerializeHelper<int>.TryDeserialize(data, "er", 0);

        UnityEngine.Debug.Log("读取存档时的m_endlessRecord ： " + m_endlessRecord);

        m_selectedSuits = SerializeHelper<uint>.TryDeserialize(data, "ss", 0);
    }

    /// <summary>
    /// Connected players get "FB" followed by their Facebook id, and everyone else shares the key
    /// "Local".
    /// </summary>
    public string GetPlayerKey()
    {
        return (m_facebook.IsConnected() ? "FB" + m_facebook.GetId() : "Local");
    }

    public bool IsLocalPlayer()
    {
        return !m_facebook.IsConnected();
    }

    public WorldSaveData GetWorld(int worldIndex)
    {
        return m_worlds[worldIndex];
    }

    /// <summary>
    /// Index -1 returns a new LevelSaveData that is not stored, so changes to it are lost. Indexes
    /// of 64 or more are logged and then make the array access throw.
    /// </summary>
    public LevelSaveData GetLevel(int levelIndex)
    {
        if (levelIndex >= m_levels.Length)
        {
            UnityEngine.Debug.Log("levelIndex : " + levelIndex);
            UnityEngine.Debug.Log("m_levels : " + m_levels.Length);
        }
        return (levelIndex != -1 ? m_levels[levelIndex] : new LevelSaveData());
    }

    public int GetTotalPoints()
    {
        int points = 0;

        for (int l = 0; l < m_levels.Length; l++)
        {
            points += m_levels[l].GetHighScore();
        }

        return points;
    }

    /// <summary>
    /// Counts the three stars of each of the 64 levels, skipping special stars. GetTotalGoldStars
    /// counts exactly the special ones, so the two results add up to all stars held.
    /// </summary>
    public int GetTotalStars()
    {
        int stars = 0;
        for (int level = 0; level < m_levels.Length; ++level)
        {
            for (int star = 0; star < 3; ++star)
            {
                if (m_levels[level].HasStar(star) && !m_levels[level].IsSpecialStar(level, star))
                {
                    ++stars;
                }
            }
        }

        return stars;
    }

    public int GetTotalGoldStars()
    {
        int stars = 0;
        for (int level = 0; level < m_levels.Length; ++level)
        {
            for (int star = 0; star < 3; ++star)
            {
                if (m_levels[level].HasStar(star) && m_levels[level].IsSpecialStar(level, star))
                {
                    ++stars;
                }
            }
        }

        return stars;
    }

    /// <summary>
    /// No range check: a negative argument lowers the balance, and the balance is allowed to go
    /// below zero.
    /// </summary>
    public void AddTokens(int tokens)
    {
        m_tokens += tokens;
        SetDirty();
    }

    /// <summary>
    /// When the balance is smaller than tokens, nothing is subtracted but the object is still
    /// marked dirty, and the caller is not told. The buying methods below check the balance before
    /// calling.
    /// </summary>
    public void DecTokens(int tokens)
    {
        UnityEngine.Debug.Log("tokens : " + tokens);
        if (m_tokens >= tokens)
        {
            m_tokens -= tokens;
        }
        SetDirty();
    }

    public int GetTokens()
    {
        return m_tokens;
    }

    #region 复活

    /// <summary>
    /// The cost is the first ResurrectionCost entry, raised to at least 1. A successful payment is
    /// saved at once through g_SaveData.Save.
    /// </summary>
    public bool UseTokensForContinue()
    {
        int cost = Mathf.Max(1, PlayerDiamondManager.Instance.ResurrectionCost[0]);

        if (m_tokens >= cost)
        {
            m_tokens -= cost;
            g_SaveData.Save();
            return true;
        }
        return false;
    }
    #endregion

    //hearts

    public bool UseTokensForRestore()
    {
        // The cost is ResetHeartsCost, raised to at least 1. Lives are restored and the purchase
        // is recorded before the save.
        int cost = Mathf.Max(1, PlayerDiamondManager.Instance.ResetHeartsCost);
        if (m_tokens >= cost)
        {
            m_tokens -= cost;
            g_SaveData.m_game.RestoreAllLives();
            ExternalSDKTools.getInstance().ZhiyishuRecord("buy", "RestoreAllLives", "0", g_Globals.MaxLives(), cost);
            g_SaveData.Save();
            return true;
        }
        return false;
    }

    public void AddXP(int xp)
    {
        m_xp += xp;
        SetDirty();
    }

    public int GetXP()
    {
        return m_xp;
    }

    /// <summary>
    /// Raises the level by a single step per call, so a caller that wants to catch up several
    /// levels after a large XP gain must call it until it returns false.
    /// </summary>
    public bool IncPlayerLevel()
    {
        if (PlayerLevelUpAvail())
        {
            m_playerLevel++;
            SetDirty();
            return true;
        }
        return false;
    }

    public int GetPlayerLevel()
    {
        return m_playerLevel;
    }

    /// <summary>
    /// True only below level 9999 and while the level derived from current XP is higher than the
    /// stored level.
    /// </summary>
    public bool PlayerLevelUpAvail()
    {
        return (GetPlayerLevel() < m_maxPlayerLevel && GetPlayerLevel() < ConvertXPToPlayerLevel(GetXP()));
    }

    static float m_lastPlayerLevelGetAmountResult = 0f;
    /// <summary>
    /// Returns progress from the current level to the next as a fraction from 0 to 1. At level 1
    /// the bounds are 36000 and 72838, so xp 54419 gives 18419 / 36838 = 0.5. At the maximum level
    /// it returns 1.
    /// </summary>
    public float GetAmountToNextPlayerLevelUp()
    { //ОСТАЛОСЬ ДО ПРОКАЧКИ
        m_lastPlayerLevelGetAmountValue = m_xp;

        float result = 1.0f;
        if (m_playerLevel < m_maxPlayerLevel)
        {
            int prevXP = ConvertPlayerLevelToXP(m_playerLevel);
            int nextXP = ConvertPlayerLevelToXP(m_playerLevel + 1);
            result = Mathf.Clamp((float)(m_xp - prevXP) / (float)(nextXP - prevXP), 0.0f, 1.0f);
        }

        m_lastPlayerLevelGetAmountResult = result;
        return result;
    }

    /// <summary>
    /// Total XP needed to reach a level. Each level costs 1.0233 times the cost of the previous
    /// one, starting at 36000 and capped at 100000. Level 1 needs 36000 and level 2 needs
    /// floor(36000 + 36838.8) = 72838. From about level 46 on, each level adds a flat 100000.
    /// Levels above 9999 are treated as 9999.
    /// </summary>
    private int ConvertPlayerLevelToXP(int playerLevel)
    {
        if (playerLevel > 0)
        {
            if (playerLevel > m_maxPlayerLevel)
                playerLevel = m_maxPlayerLevel;

            //？？？计算总经验公式
            double passedLevelXP = m_xpMinValue;
            double xp = passedLevelXP;
            for (int p = 0; p < playerLevel - 1; p++)
            {
                passedLevelXP *= m_xpExpCurve;
                if (passedLevelXP > m_xpMaxGap)
                    passedLevelXP = m_xpMaxGap;
                xp = xp + passedLevelXP;
            }
            return (int)System.Math.Floor(xp);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Inverse of ConvertPlayerLevelToXP. It subtracts each level's cost while the remaining XP is
    /// strictly greater than that cost. So xp 36000 gives level 0 and xp 36001 gives level 1: a
    /// level is reached only once its total is exceeded. The loop stops at 9999.
    /// </summary>
    private int ConvertXPToPlayerLevel(int xp)
    {
        // Returns the stored result when xp equals the value from the previous call, which skips
        // the loop.
        if (m_lastXPToPlayerLevelValue == xp)
        {
            return m_lastXPToPlayerLevelResult;
        }
        m_lastXPToPlayerLevelValue = xp;


        double s = xp;   //冲洗计算一下经验

        //每级增加的经验数量（每次升级加36000经验）
        double d = m_xpMinValue;

        int r = 0;

        //计算开始
        while (s > d)
        {
            s -= d;
            d = d * m_xpExpCurve;
            if (d > m_xpMaxGap)
            {
                d = m_xpMaxGap;
            }
            r = r + 1;
            if (r == m_maxPlayerLevel)
            {
                break;
            }
        }

        m_lastXPToPlayerLevelResult = r;
        return r;
    }

    /// <summary>
    /// These fields are static, so the cache is shared by all PlayerSaveData instances. It is keyed
    /// only on the xp value, which alone decides the result.
    /// </summary>
    private static int m_lastXPToPlayerLevelValue = -1;
    private static int m_lastXPToPlayerLevelResult = -1;

    private static int m_lastPlayerLevelGetAmountValue = -1;


    //chest

    public void AddOpenedChests(int oc)
    {
        m_openedChests += oc;
        SetDirty();
    }

    public int GetOpenedChests()
    {
        return m_openedChests;
    }


    //enemies

    public void AddKilledEnemy()
    {
        m_killedEnemies++;
        SetDirty();
        // Passes the new running total to the achievements, so each kill can unlock a kill-count
        // achievement.
        m_achievements.NewByKilledEnemies(m_killedEnemies);
    }

    public int GetKilledEnemies()
    {
        return m_killedEnemies;
    }


    //friends

    public void AddInvitedFriends(int newInvitedFriends)
    {
        // Only the first 10 invites give sticker packs. With 8 already invited and 5 new, min(10,
        // 13) = 10 gives 2 packs, and the counter still grows to 13.
        int prevInvited = Mathf.Min(10, m_invitedFriends + newInvitedFriends);
        int newInvited = prevInvited - m_invitedFriends;
        if (newInvited > 0)
        {
            BuyStickerPack(newInvited);
        }

        m_invitedFriends += newInvitedFriends;
    }

    public int GetInvitedFriends()
    {
        return m_invitedFriends;
    }


    //levels and worlds

    public int GetSuitPlayedLevelsCount(char suit, SuitType suitType = SuitType.Normal)
    {
        int count = 0;
        foreach (LevelSaveData level in m_levels)
        {
            if (level.CheckSuitPlayed(suit, suitType))
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Unlocks every level and then every world, without marking this object dirty itself.
    /// </summary>
    public void UnlockAllLevels()
    {
        foreach (LevelSaveData level in m_levels)
        {
            level.Unlock(true);
        }

        foreach (WorldSaveData world in m_worlds)
        {
            world.Unlock();
        }
    }


    //fb

    public FacebookSaveData GetFacebook()
    {
        return m_facebook;
    }


    //achievements

    public Achievements GetAchievements()
    {
        return m_achievements;
    }


    //suits

    public SuitType GetSuitType(char suit)
    {
        return GetSuitType(g_Globals.GetSuitIndex(suit));
    }

    /// <summary>
    /// No bounds check: GetSuitIndex must return 0..9 here.
    /// </summary>
    public SuitType GetSuitType(int suitIndex)
    {
        return m_suitTypes[suitIndex];
    }

    public bool SuitTestIfCanUnlock(char suit)
    {
        return SuitTestIfCanUnlock(g_Globals.GetSuitIndex(suit));
    }
    /// <summary>
    /// A negative index is treated as unknown and returns false, so no lookup is made.
    /// </summary>
    public bool SuitTestIfCanUnlock(int suitIndex)
    {
        if (suitIndex >= 0 && m_suitTypes[suitIndex] == SuitType.Locked)
        {
            return true;
        }

        return false;
    }

    public bool SuitUnlock(char suit)
    {
        return SuitUnlock(g_Globals.GetSuitIndex(suit));
    }
    /// <summary>
    /// Tells the game about the purchase first, then marks the suit Normal. No tokens are taken
    /// here.
    /// </summary>
    public bool SuitUnlock(int suitIndex)
    {
        if (SuitTestIfCanUnlock(suitIndex))
        {
            g_SaveData.m_game.SuitPurchase(suitIndex);
            m_suitTypes[suitIndex] = SuitType.Normal;
            SetDirty();
            return true;
        }

        return false;
    }
    #region 钻石购买装备
    /// <summary>
    /// Checks the balance first, so DecTokens always subtracts here.
    /// </summary>
    public bool DiamondBuy(int buySuitCost)
    {
        if (m_tokens >= buySuitCost)
        {
            DecTokens(buySuitCost);
            SetDirty();
            return true;
        }
        return false;
    }
    #endregion
    #region 测试装备是否能升级
    public bool SuitTestIfCanUpgrade(char suit)
    {
        return SuitTestIfCanUpgrade(g_Globals.GetSuitIndex(suit));
    }
    /// <summary>
    /// Needs a non-negative index and enough tokens for UpgradeSuitCost. The suit must also be
    /// Normal in this save or not Locked in the game state. The current type is not otherwise
    /// checked.
    /// </summary>
    public bool SuitTestIfCanUpgrade(int suitIndex)
    {
        if (suitIndex >= 0)
        {
            if (m_suitTypes[suitIndex] == SuitType.Normal || (int)g_SaveData.m_game.GetSuitState(suitIndex) != (int)SuitState.Locked)
            {
                if (m_tokens >= PlayerDiamondManager.Instance.UpgradeSuitCost)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
    #region 装备升级
    public bool SuitUpgrade(char suit)
    {
        return SuitUpgrade(g_Globals.GetSuitIndex(suit));
    }
    public bool SuitUpgrade(int suitIndex, string message = "")
    {
        // The message "fromChristmasGift" skips the ability check. Any non-empty message skips the
        // charge, and only an empty message pays UpgradeSuitCost and records the purchase.
        if (SuitTestIfCanUpgrade(suitIndex) || message == "fromChristmasGift")
        {
            if (message != string.Empty)
            {
            }
            else
            {
                DecTokens(PlayerDiamondManager.Instance.UpgradeSuitCost);
                UnityEngine.Debug.LogError("Upgrade_ " + g_Globals.m_gadgetIAP[suitIndex] + "_" + PlayerDiamondManager.Instance.UpgradeSuitCost);
                ExternalSDKTools.getInstance().ZhiyishuRecord("Buy", "Upgrade_" + g_Globals.m_gadgetIAP[suitIndex], "0", 1, PlayerDiamondManager.Instance.UpgradeSuitCost);

            }
            m_suitTypes[suitIndex] = SuitType.Super;
            SetDirty();
            return true;
        }
        return false;
    }
    #endregion

    #region 用钻石买装备
    /// <summary>
    /// Charges the suit's listed price and records it, but does not change m_suitTypes. When the
    /// balance is short, it opens the diamond store and returns false.
    /// </summary>
    public bool buyStoreSuit(int suitIndex)
    {
        if (m_tokens >= suitsPrice[suitIndex])
        {
            DecTokens(suitsPrice[suitIndex]);
            ExternalSDKTools.getInstance().ZhiyishuRecord("Buy", "Suit_" + g_Globals.m_gadgetIAP[suitIndex],
                "0", 1, suitsPrice[suitIndex]);
            SetDirty();
            return true;
        }

        UIStoreManager.instance.Show(StoreType.Diamond);
        return false;
    }
    /// <summary>
    /// Checks only the token balance, not the current suit type, then makes the suit Super. When
    /// the balance is short, it opens the diamond store.
    /// </summary>
    public bool NowSuitUpgrade(int suitIndex)
    {
        if (m_tokens >= PlayerDiamondManager.Instance.UpgradeSuitCost)
        {
            DecTokens(PlayerDiamondManager.Instance.UpgradeSuitCost);
            UnityEngine.Debug.LogError("Upgrade_ " + g_Globals.m_gadgetIAP[suitIndex] + "_" + PlayerDiamondManager.Instance.UpgradeSuitCost);

            ExternalSDKTools.getInstance().ZhiyishuRecord("Buy", "Upgrade_" + g_Globals.m_gadgetIAP[suitIndex],
                "0", 1, PlayerDiamondManager.Instance.UpgradeSuitCost);

            m_suitTypes[suitIndex] = SuitType.Super;
            SetDirty();
            return true;
        }

        UIStoreManager.instance.Show(StoreType.Diamond);
        return false;
    }
    #endregion

    public int CountUpgradedSuits()
    {
        int count = 0;
        for (int s = 0; s < 10; ++s)
        {
            // Only Super suits count here.
            if (m_suitTypes[s] == SuitType.Super)
            {
                ++count;
            }
        }

        return count;
    }


    //stickers

    //без этого могут "затеряться" повторяющиеся стикеры на сервере (при compareDirty)
    private void StickersLimitMaxRepeat()
    {
        for (int i = m_stickersOff.Count - 1; i >= 0; --i)
        {
            int c = GetStickerCount(m_stickersOff[i], true);
            if (c > 3000)     //чтобы гарантированно не переполň int32 (на 3345 упало меню стикеров)  64 * 52 < 3345 < 64 × 53 < 3450
            {
                m_stickersOff.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Inserts before the first entry that is at least stickerNum, which keeps the loose list in
    /// ascending order; adding 5 to [2, 5, 9] gives [2, 5, 5, 9].
    /// </summary>
    public void AddNewSticker(int stickerNum)
    {
        int atIndex = -1;
        for (int i = 0; i < m_stickersOff.Count; ++i)
        {
            if (stickerNum <= m_stickersOff[i])
            {
                atIndex = i;
                break;
            }
        }

        if (atIndex >= 0)
        {
            m_stickersOff.Insert(atIndex, stickerNum);
        }
        else
        {
            m_stickersOff.Add(stickerNum);
        }

        StickersLimitMaxRepeat();
        SetDirty();
    }

    public bool IsStickerOn(int stickerNum)
    {
        for (int i = 0; i < m_stickersOn.Count; ++i)
        {
            if (m_stickersOn[i] == stickerNum)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Treats the album as 12 pages of 9 stickers: page p holds numbers p*9+1 to p*9+9, so numbers
    /// 1 to 108 are covered. A page counts only when all 9 are on.
    /// </summary>
    public int GetCompletePagesCount()
    {
        int completePages = 0;
        for (int p = 0; p < 12; ++p)
        {
            int firstStickerNum = p * 9;
            int onStickers = 0;
            for (int s = 1; s <= 9; ++s)
            {
                if (IsStickerOn(firstStickerNum + s))
                {
                    ++onStickers;
                }
            }

            if (onStickers == 9)
            {
                ++completePages;
            }
        }

        return completePages;
    }

    /// <summary>
    /// Fails when the sticker is already on or no loose copy exists. Otherwise it moves one loose
    /// copy into the sorted album list and reports the new number of complete pages to
    /// achievements.
    /// </summary>
    public bool PutStickerOn(int stickerNum)
    {
        if (IsStickerOn(stickerNum))
        {
            return false;
        }

        for (int i = 0; i < m_stickersOff.Count; ++i)
        {
            if (m_stickersOff[i] == stickerNum)
            {
                m_stickersOff.RemoveAt(i);

                int atIndex = -1;
                for (int j = 0; j < m_stickersOn.Count; ++j)
                {
                    if (stickerNum <= m_stickersOn[j])
                    {
                        atIndex = j;
                        break;
                    }
                }

                if (atIndex >= 0)
                {
                    m_stickersOn.Insert(atIndex, stickerNum);
                }
                else
                {
                    m_stickersOn.Add(stickerNum);
                }

                m_achievements.NewByCompletePictures(GetCompletePagesCount());
                SetDirty();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the album copy back to the loose list through AddNewSticker, which keeps that list
    /// sorted and trims it.
    /// </summary>
    public bool PutStickerOff(int stickerNum)
    {
        if (!IsStickerOn(stickerNum))
        {
            return false;
        }

        for (int i = 0; i < m_stickersOn.Count; ++i)
        {
            if (m_stickersOn[i] == stickerNum)
            {
                m_stickersOn.RemoveAt(i);
                AddNewSticker(stickerNum);

                SetDirty();
                return true;
            }
        }

        return false;
    }

    public bool HasPacksButNeverUsedAlbum()
    {
        return (GetStickerPacksToOpen() > 0 && m_stickersOn.Count + m_stickersOff.Count == 0);
    }

    /// <summary>
    /// With onlyOff true, only loose copies are counted; otherwise album copies are included as
    /// well.
    /// </summary>
    public int GetStickerCount(int stickerNum, bool onlyOff)
    {
        int count = 0;
        if (!onlyOff)
        {
            for (int i = 0; i < m_stickersOn.Count; ++i)
            {
                if (m_stickersOn[i] == stickerNum)
                {
                    ++count;
                }
            }
        }

        for (int i = 0; i < m_stickersOff.Count; ++i)
        {
            if (m_stickersOff[i] == stickerNum)
            {
                ++count;
            }
        }

        return count;
    }

    public StickerInfo[] GetStickersInfo()
    {
        // Builds 109 entries, for numbers 0 to 108. OrderBy is stable, so stickers not on the
        // album come first and each group keeps ascending number order.
        StickerInfo[] stickersInfo = new StickerInfo[109];
        for (int i = 0; i < 109; ++i)
        {
            stickersInfo[i] = new StickerInfo(i, GetStickerCount(i, true), IsStickerOn(i));
        }

        stickersInfo = stickersInfo.OrderBy(StickerInfo => StickerInfo.m_isOn).ToArray();

        return stickersInfo;
    }

    /// <summary>
    /// Counts entries that are zero or greater as unopened packs.
    /// </summary>
    public int GetStickerPacksToOpen()
    {
        int packs = 0;
        foreach (int pack in m_stickerPacks)
        {
            if (pack >= 0)
            {
                ++packs;
            }
        }

        return packs;
    }

    /// <summary>
    /// Returns one more than the largest absolute pack id, but never less than 500. Packs {3, -501}
    /// give 502, and an empty list gives 500.
    /// </summary>
    private int GetNextPurchasedStickerPackId()
    {
        int maxId = 500;
        foreach (int packId in m_stickerPacks)
        {
            maxId = Mathf.Max(maxId, Mathf.Abs(packId) + 1);
        }
        return maxId;
    }

    public bool BuyStickerPack(int numPacks)
    {
        if (numPacks > 0)
        {

            // The id is worked out again on each pass, so buying 3 packs on an empty list adds
            // 500, 501 and 502.
            for (; numPacks > 0; numPacks--)
            {
                m_stickerPacks.Add(GetNextPurchasedStickerPackId());
            }
            SetDirty();
            return true;
        }
        return false;
    }

    public void AddStickerPackChallenge(int index)
    {
        // The index is stored exactly as given, with no duplicate check.
        m_stickerPacks.Add(index);
    }

    /// <summary>
    /// Uses levelIndex + 1 as the pack id, so level 0 gives pack 1. It refuses an id already
    /// present, whether that pack was opened or not.
    /// </summary>
    public bool AddStickerPack(int levelIndex)        //always unique pack (because of swaps)
    {
        int packIndex = levelIndex + 1;
        for (int i = 0; i < m_stickerPacks.Count; ++i)
        {
            if (packIndex == Mathf.Abs(m_stickerPacks[i]))
            {
                return false;
            }
        }

        m_stickerPacks.Add(packIndex);
        SetDirty();
        return true;
    }

    /// <summary>
    /// Returns the first unopened pack id in list order and marks it opened, or -1 when none is
    /// left.
    /// </summary>
    public int OpenStickerPack()
    {
        for (int i = 0; i < m_stickerPacks.Count; ++i)
        {
            // The pack is negated, not removed, so Merge keeps it opened and its id stays taken.
            if (m_stickerPacks[i] > 0)
            {
                int firstPackIndex = m_stickerPacks[i];
                m_stickerPacks[i] = -firstPackIndex;
                SetDirty();
                return firstPackIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// numWorld counts from 1: world 1 covers levels 0 to 7. The levels come from
    /// g_SaveData.m_curPlayer, not from this object.
    /// </summary>
    public void GetAllPacksWorld(int numWorld)
    {
        UnityEngine.Debug.Log(numWorld);
        for (int i = 0; i < 8; i++)
        {
            LevelSaveData levelSaveData = g_SaveData.m_curPlayer.GetLevel((numWorld - 1) * 8 + i);
            levelSaveData.TakeStickersPack();
        }
    }


    //stickerswaps

    public List<PlayerSaveData> GetFriendsSwapSticker(int stickerNum)
    {
        List<PlayerSaveData> swappers = new List<PlayerSaveData>();

        foreach (string friendId in m_friends)
        {
            PlayerSaveData friend = g_SaveData.GetPlayerDataByFbId(friendId);
            if (friend != null && friend.GetStickerCount(stickerNum, true) > 0 && GetMyStickerNumForSwap(friend) != -1)
            {
                swappers.Add(friend);
            }
        }

        return swappers;
    }

    /// <summary>
    /// A sticker counts as spare when it is on the album with at least one loose copy, or off the
    /// album with at least two loose copies, so one copy is always kept. Stickers the friend lacks
    /// completely are preferred. The choice is random, and -1 means there is nothing to offer.
    /// </summary>
    public int GetMyStickerNumForSwap(PlayerSaveData friend)
    {
        int stickerForSwap = -1;

        //у меня на руках, а у него нету. обязательно!   сортировано по яркости
        List<StickerInfo> stickersOne = new List<StickerInfo>();
        //у меня на руках, и у него тоже
        List<StickerInfo> stickersMany = new List<StickerInfo>();

        StickerInfo[] stickers = GetStickersInfo();
        foreach (StickerInfo si in stickers)
        {
            if ((si.m_isOn && si.m_countOff >= 1) || (!si.m_isOn && si.m_countOff >= 2))
            {
                if (friend.GetStickerCount(si.m_num, false) == 0)
                {
                    stickersOne.Add(si);
                }
                else
                {
                    stickersMany.Add(si);
                }
            }
        }

        if (stickersOne.Count > 0)
        {
            stickerForSwap = stickersOne[UnityEngine.Random.Range(0, stickersOne.Count)].m_num;
        }
        else
        {
            if (stickersMany.Count > 0)
            {
                stickerForSwap = stickersMany[UnityEngine.Random.Range(0, stickersMany.Count)].m_num;
            }
        }

        return stickerForSwap;
    }

    public List<StickerSwap> GetStickerSwapList()
    {
        return m_stickerSwaps;
    }

    /// <summary>
    /// Divides by 108 album slots and caps the ratio at 1 before converting it to a percentage.
    /// </summary>
    public float GetStickerAlbumCompletedPercent()
    {
        return Mathf.Min((float)m_stickersOn.Count / 108f, 1f) * 100;
    }


    //fb It's me!!

    public List<string> GetFriends()
    {
        return m_friends;
    }

    /// <summary>
    /// Ignores an id already in the list and returns false, so each friend appears once.
    /// </summary>
    public bool AddFriend(string friendId)
    {
        foreach (string id in m_friends)
        {
            if (id == friendId)
            {
                return false;
            }
        }

        m_friends.Add(friendId);
        SetDirty();
        return true;
    }


    //other

    public void SetLastPlayedLevelIndex(int levelIndex)
    {
        if (m_lastPlayedLevelIndex != levelIndex)
        {
            m_lastPlayedLevelIndex = levelIndex;
            SetDirty();
        }
    }

    public int GetLevelsUnlockedCount()
    {
        int levelsCount = 0;

        foreach (LevelSaveData level in m_levels)
        {
            if (level.IsUnlocked())
            {
                ++levelsCount;
            }
        }

        return levelsCount;
    }

    public int GetWorldsUnlockedCount()
    {
        int worldsCount = 0;

        foreach (WorldSaveData world in m_worlds)
        {
            if (world.IsUnlocked())
            {
                ++worldsCount;
            }
        }

        return worldsCount;
    }

    public int GetServerUpdateCounter()
    {
        return m_serverUpdateCounter;
    }

    public int GetTotalPlaysCount()
    {
        return m_totalPlaysCount;
    }

    public void IncTotalPlaysCount()
    {
        m_totalPlaysCount++;
        SetDirty();
    }

    public int GetTotalRunsCount()
    {
        return m_totalRunsCount;
    }

    public void IncTotalRunsCount()
    {
        m_totalRunsCount++;
        SetDirty();
    }

    public int GetEndlessRecord()
    {
        return m_endlessRecord;
    }

    /// <summary>
    /// Stores the distance only when it beats the current record, so the record never decreases
    /// through this method.
    /// </summary>
    public void SetEndlessRecord(int dist)
    {
        if (dist > m_endlessRecord)
        {
            m_endlessRecord = dist;
            SetDirty();
        }
    }

    public int GetLastPlayedLevelIndex()
    {
        return m_lastPlayedLevelIndex;
    }

    #region 装备选择

    public void SuitSelect(char suit, bool selected)
    {
        SuitSelect(g_Globals.GetSuitIndex(suit), selected);
    }
    /// <summary>
    /// Negative indexes are ignored. Selecting index 3 ORs in bit 8, and deselecting clears it. The
    /// object is marked dirty only when the mask actually changes.
    /// </summary>
    public void SuitSelect(int suitIndex, bool selected)
    {
        if (suitIndex >= 0)
        {
            uint newSelectedSuits = selected ?
                m_selectedSuits | (uint)(1 << suitIndex) :
                m_selectedSuits & (uint)~(1 << suitIndex);

            if (m_selectedSuits != newSelectedSuits)
            {
                m_selectedSuits = newSelectedSuits;
                SetDirty();
            }
        }
    }

    public bool IsSuitSelected(char suit)
    {
        return IsSuitSelected(g_Globals.GetSuitIndex(suit));
    }
    public bool IsSuitSelected(int suitIndex)
    {
        return (m_selectedSuits & (1 << suitIndex)) != 0;
    }

    /// <summary>
    /// Loops once for each entry of g_Globals.m_gadgetChar and counts the bits set in the mask.
    /// </summary>
    public int CountSelectedSuits()
    {
        int count = 0;
        for (int s = 0; s < g_Globals.m_gadgetChar.Length; ++s)
        {
            if (IsSuitSelected(s))
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Turns each selected suit index straight into a Gadget value, in ascending index order.
    /// </summary>
    public List<Gadget> GetSelectedSuits()
    {
        List<Gadget> selectedSuits = new List<Gadget>();
        for (int s = 0; s < g_Globals.m_gadgetChar.Length; ++s)
        {
            if (IsSuitSelected(s))
            {
                selectedSuits.Add((Gadget)s);
            }
        }

        return selectedSuits;
    }

    #endregion

    //reset

    public bool m_wantsReset = false;

    public bool m_immediateSync;
}
