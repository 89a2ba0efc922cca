/*
 * Holds the saved progress records: levels, worlds, a social-network account, sticker swaps and
 * achievements. Each record is turned into a string-keyed dictionary by Serialize and rebuilt by
 * Deserialize, which first calls SetDefaults so that any missing key falls back to a default.
 * Setters call SetDirty to flag the record for saving, and most do so only when a value actually
 * changes. The Merge methods combine two copies of a record without losing progress: they keep the
 * higher state, OR the bit sets together and add the other copy's achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Progress for one level: its unlock state, earned stars, suits played, best score with the suit
/// used for it, and play count.
/// </summary>
public class LevelSaveData : BaseSaveData {
  private LevelState  m_state;
  /// <summary>
  /// Bit mask in which bit i set means star i was earned; GetStarsCount reads only bits 0–2.
  /// </summary>
  private uint        m_stars;
  /// <summary>
  /// Suit bit mask: bit `suit` marks any play with that suit, and bit `suit+16` marks a Super play.
  /// The counters read only bits 0–9 and 16–25.
  /// </summary>
  private uint        m_playedSuits;
  private bool        m_stickersPackTaken;
  private int         m_highScore;
  private int         m_continuesLose;
  /// <summary>
  /// Suit that produced m_highScore; it is always written together with the score and
  /// m_highSuitType.
  /// </summary>
  private char        m_highSuit;
  private SuitType    m_highSuitType;
  private int         m_playedTimes;

  // Constructors
  public LevelSaveData() { SetDefaults(); }

  // Defaults setter
  public void SetDefaults() {
    m_state             = LevelState.Locked;
    m_stars             = 0;
    m_playedSuits       = 0;
    m_stickersPackTaken = false;
    m_highScore         = 0;
    m_continuesLose     = 0;
    m_highSuit          = 'N';
    m_highSuitType      = SuitType.Normal;
    m_playedTimes       = 0;
  }

  // Merge
  public void Merge(LevelSaveData other) {
    // Compares the states by their numeric enum values and keeps the larger, so the result depends
    // on the order of the LevelState members.
    m_state = (LevelState) Mathf.Max((int) m_state, (int) other.m_state);
    // A union of the star bits, so 0b011 merged with 0b100 gives 0b111, and no star earned in
    // either copy is lost.
    m_stars |= other.m_stars;
    m_playedSuits |= other.m_playedSuits;
    m_stickersPackTaken = m_stickersPackTaken || other.m_stickersPackTaken;
    // The score, suit and suit type are copied as one unit so the suit always matches the score.
    // On a tie the local values are kept.
    if (m_highScore < other.m_highScore) {
      m_highScore = other.m_highScore;
      m_highSuit = other.m_highSuit;
      m_highSuitType = other.m_highSuitType;
    }
    // Play counts are added together rather than maxed.
    m_playedTimes += other.m_playedTimes;
  }

  // Serialize & Deserialize
  public override object Serialize() {
    var data = new Dictionary<string, object>();
    data["state"]           = (int)m_state;
    data["stars"]           = m_stars;
    data["suits"]           = m_playedSuits;
    // The bool is stored as 1 or 0, and Deserialize turns only the value 1 back into true.
    data["taken"]           = m_stickersPackTaken ? 1 : 0;
    data["score"]           = m_highScore;
    data["continueLose"]    = m_continuesLose;
    data["hsuit"]           = m_highSuit;
    data["htype"]           = (int)m_highSuitType;
    data["plays"]           = m_playedTimes;
    return data;
  }

  public override void Deserialize(Dictionary<string, object> data) {
    // Resetting first means a key missing from the dictionary leaves that field at its SetDefaults
    // value.
    SetDefaults();
    // A missing "state" key yields 0 cast to LevelState.
    m_state                 = (LevelState) SerializeHelper<int>.TryDeserialize(data, "state", 0);
    m_stars                 = SerializeHelper<uint>.TryDeserialize(data, "stars", 0);
    m_playedSuits           = SerializeHelper<uint>.TryDeserialize(data, "suits", 0);
    m_stickersPackTaken     = SerializeHelper<int>.TryDeserialize(data, "taken", 0) == 1 ? true : false;
    m_highScore             = SerializeHelper<int>.TryDeserialize(data, "score", 0);
    m_continuesLose         = SerializeHelper<int>.TryDeserialize(data, "continueLose", 0);
    m_highSuit              = SerializeHelper<char>.TryDeserialize(data, "hsuit", 'N');
    m_highSuitType          = (SuitType)SerializeHelper<int>.TryDeserialize(data, "htype", 1);
    m_playedTimes           = SerializeHelper<int>.TryDeserialize(data, "plays", 0);
  }

  // Gets
  public LevelState GetState() { return m_state; }
  /// <summary>
  /// Every state other than Locked counts as unlocked here, including UnlockedNew and
  /// UnlockedNeverPlayed.
  /// </summary>
  public bool IsUnlocked() { return m_state != LevelState.Locked; }
  public int GetHighScore() { return m_highScore; }
  public int GetContinueLose() { return m_continuesLose; }
  public char GetHighScoreSuit() { return m_highSuit; }
  public SuitType GetHighScoreSuitType() { return m_highSuitType; }
  /// <summary>
  /// Convert.ToInt32 throws OverflowException if the mask is above int.MaxValue.
  /// </summary>
  public int GetStars() { return Convert.ToInt32(m_stars); }
  public int GetStarsCount() {
    int n = 0;
    // Counts set bits among the first three only, so 0x07 gives 3 and 0x05 gives 2.
    for (int i = 0; i < 3; ++i) if ((m_stars & (1 << i)) != 0) ++n;
    return n;
  }
  /// <summary>
  /// Any suit type other than Super counts the low bits 0–9; Super counts bits 16–25. For example,
  /// if suits 0 and 3 were played and 3 was Super, the mask is 0x80009, so the normal count is 2
  /// and the Super count is 1.
  /// </summary>
  public int GetPlayedSuitsCount(SuitType suitType = SuitType.Normal) {
    int n = 0;
    if (suitType != SuitType.Super) {
      for (byte i=0; i<10; ++i) {
        if ( (m_playedSuits & (1 << i)) != 0) ++n;
      }
    } else {
      for (byte i=0; i<10; ++i) {
        if ( (m_playedSuits & (1 << (i+16) )) != 0) ++n;
      }
    }
    return n;
  }
  public bool CheckSuitPlayed(char suit, SuitType suitType = SuitType.Normal) {
    // The char is promoted to int, so its code is used as the shift amount.
    if (suitType != SuitType.Super) return (m_playedSuits & (1 << suit)) != 0;
    else return (m_playedSuits & (1 << (suit+16)) ) != 0;
  }
  public bool HasStar(int s) { return (m_stars & (1<<s)) != 0; }
  /// <summary>
  /// Does not read this record. It looks up the star type in the global level table, and the index
  /// -1 means no level, which returns false.
  /// </summary>
  public bool IsSpecialStar(int levelIndex, int s) {
    if  (levelIndex == -1) return false;
    return g_AllLevels.m_levels[levelIndex].GetStarAt(s) == StarType.Golden;
  }
  public bool CheckStickersPackTaken() { return m_stickersPackTaken; }
  public int GetPlayedTimes() { return m_playedTimes; }

  // Sets
  public void SetStar(int s) {
    // Sets the bit and flags the record only when the star is new, so repeated calls cause no
    // extra saves.
    if (!HasStar(s)) { m_stars |= (uint)(1<<s); SetDirty(); }
  }
  /// <summary>
  /// Records one play: it counts the play, reports the suit to the global game data, marks the suit
  /// bits, moves the state on, and updates the best score. It returns true only when the score
  /// beats the stored best.
  /// </summary>
  public bool SetNewScore(int score, char suit, SuitType suitType) {
    ++m_playedTimes;
    SetDirty();

    g_SaveData.m_game.SuitPlayed(suit);
    var combined = 1u << suit;
    // A Super play sets both bits, so it also counts toward the normal suit totals.
    if (suitType == SuitType.Super) combined |= 1u << (suit+16);

    // The mask is updated only if at least one bit in combined is still clear.
    if ((m_playedSuits & combined) != combined) {
      m_playedSuits |= combined;
      SetDirty();
    }

    // Any unlocked variant becomes Unlocked. A level that is still Locked stays locked even though
    // its score is recorded.
    if (m_state != LevelState.Locked) { m_state = LevelState.Unlocked; SetDirty(); }
    // The comparison is strict, so a score equal to the best returns false and keeps the earlier
    // suit.
    if (score > m_highScore) {
      m_highScore = score;
      m_highSuit = suit;
      m_highSuitType = suitType;
      SetDirty();
      return true;
    }
    return false;
  }
  public void TakeStickersPack() {
    if (!m_stickersPackTaken) {
      m_stickersPackTaken = true;
      SetDirty();
    }
  }
  /// <summary>
  /// The cheat path forces Unlocked and sets all three star bits (0x07). The normal path only moves
  /// Locked to UnlockedNew, so unlocking a level that is already open changes nothing.
  /// </summary>
  public void Unlock(bool cheatEnable = false) {
    if(cheatEnable) {
      m_state = LevelState.Unlocked;
      m_stars = 0x07;
      SetDirty();
    }else if (m_state == LevelState.Locked) {
      m_state = LevelState.UnlockedNew;
      SetDirty();
    }
  }
  public void Lock() {
    // Locking wipes all progress, including stars, best score and play count, not just the state.
    SetDefaults();
    SetDirty();
  }
  public void SetContinueLose(int count) {
    m_continuesLose = count;
    SetDirty();
  }
  /// <summary>
  /// Moves UnlockedNew to UnlockedNeverPlayed. Passing firstLevel forces that state from any
  /// starting state, including Locked or Unlocked.
  /// </summary>
  public void SetOld(bool firstLevel = false) {
    if (m_state == LevelState.UnlockedNew || firstLevel) { m_state = LevelState.UnlockedNeverPlayed; SetDirty(); }
  }
}

/////////////////////////////////////////////////////////////////////////////////////////////////////////

public class WorldSaveData : BaseSaveData {
  /// <summary>
  /// The only stored field for a world; the value is compared numerically by Merge.
  /// </summary>
  private WorldState              m_state;

  // Constructors
  public WorldSaveData() { SetDefaults(); }

  // Defaults setter
  public void SetDefaults() {
    m_state   = WorldState.Locked;
  }

  // Merge
  public void Merge(WorldSaveData other) {
    // Keeps the higher numeric WorldState, in the same way as the level merge.
    m_state = (WorldState) Mathf.Max((int)m_state, (int)other.m_state);
  }

  // Serialize & Deserialize
  public override object Serialize() {
    var data = new Dictionary<string, object>();
    data["state"]     = (int)m_state;
    return data;
  }

  public override void Deserialize(Dictionary<string, object> data) {
    SetDefaults();
    m_state       = (WorldState) SerializeHelper<int>.TryDeserialize(data, "state", 0);
  }

  // Gets
  public WorldState GetState() { return m_state; }
  /// <summary>
  /// Unlike the level check, only the Unlocked state counts here; UnlockedNew returns false.
  /// </summary>
  public bool IsUnlocked() { return m_state == WorldState.Unlocked; }

  // Sets
  public void Unlock() {
    if (m_state == WorldState.Locked) {
      m_state = WorldState.UnlockedNew;
      SetDirty();
    }
  }
  /// <summary>
  /// Clears the "new" flag. Passing firstWorld forces Unlocked regardless of the current state.
  /// </summary>
  public void SetOld(bool firstWorld = false) {
    if (m_state == WorldState.UnlockedNew || firstWorld) {
      m_state = WorldState.Unlocked;
      SetDirty();
    }
  }
  public void Lock() {
    SetDefaults();
    SetDirty();
  }
}


/////////////////////////////////////////////////////////////////////////////////////////////
public class FacebookSaveData : BaseSaveData {
  /// <summary>
  /// An empty id is what IsConnected treats as not connected.
  /// </summary>
  private string      m_id;
  private string      m_name;

  // Constructors
  public FacebookSaveData() { SetDefaults(); }

  // Defaults setter
  public void SetDefaults() {
    m_id      = string.Empty;
    m_name    = string.Empty;
  }

  // Serialize & Deserialize
  public override object Serialize() {
    var data = new Dictionary<string, object>();
    data["fbid"]    = m_id;
    data["name"]    = m_name;
    return data;
  }

  public override void Deserialize(Dictionary<string, object> data) {
    SetDefaults();
    m_id    = SerializeHelper<string>.TryDeserialize(data, "fbid", string.Empty);
    m_name  = SerializeHelper<string>.TryDeserialize(data, "name", string.Empty);
  }

  // Data retrieval
  public bool IsConnected() { return m_id != string.Empty; }

  public void SetId(string id) {
    // Uses string equality, so the record is flagged dirty only when the id really changes.
    if (m_id != id) {
      m_id = id;
      SetDirty();
    }
  }

  public void SetName(string name) {
    if (m_name != name) {
      m_name = name;
      SetDirty();
    }
  }

  public string GetId() { return m_id; }
  public string GetName() { return m_name; }

  public Texture2D GetPictureTex2D() {
    // Builds a request for the account's 128×128 profile picture from the stored id and returns
    // whatever the texture manager hands back for that address.
    var texture = g_TexManager.RequestTexture("http://graph.facebook.com/" + m_id + "/picture?width=" + 128 + "&height=" + 128);
    return texture;
  }
}

/////////////////////////////////////////////////////////////////////////////////////////////
public class StickerSwap : BaseSaveData {
  private string          m_friendId;
  /// <summary>
  /// -1 is the default and means no sticker number has been set.
  /// </summary>
  private int             m_myStickerNum;
  private int             m_friendStickerNum;
  private bool            m_read;

  // Constructors
  public StickerSwap() { SetDefaults(); }
  public StickerSwap(string friendId, int myStickerNum, int friendStickerNum) {
    SetDefaults();
    m_friendId = friendId;
    m_myStickerNum = myStickerNum;
    m_friendStickerNum = friendStickerNum;
  }
  /// <summary>
  /// Copies all four fields, including the read flag.
  /// </summary>
  public StickerSwap(StickerSwap other) {
    SetDefaults();
    m_friendId = other.m_friendId;
    m_myStickerNum = other.m_myStickerNum;
    m_friendStickerNum = other.m_friendStickerNum;
    m_read = other.m_read;
  }

  // Defaults setter
  public void SetDefaults() {
    m_friendId = string.Empty;
    m_myStickerNum = -1;
    m_friendStickerNum = -1;
    m_read = false;
  }

  // Serialize & Deserialize
  public override object Serialize() {
    var data = new Dictionary<string, object>();
    data["fb"]          = m_friendId;
    data["ms"]          = m_myStickerNum;
    data["fs"]          = m_friendStickerNum;
    data["re"]          = m_read ? 1 : 0;
    return data;
  }

  public override void Deserialize(Dictionary<string, object> data) {
    SetDefaults();
    m_friendId         = SerializeHelper<string>.TryDeserialize(data, "fb", string.Empty);
    m_myStickerNum     = SerializeHelper<int>.TryDeserialize(data, "ms", -1);
    m_friendStickerNum = SerializeHelper<int>.TryDeserialize(data, "fs", -1);
    m_read             = SerializeHelper<int>.TryDeserialize(data, "re", 0) == 1 ? true : false;
  }

  // Data retrieval
  public string GetFriendFbId() { return m_friendId; }
  public int GetMyStickerNum() { return m_myStickerNum; }
  public int GetFriendStickerNum() { return m_friendStickerNum; }
  public bool WasRead() { return m_read; }

  /// <summary>
  /// Marks the swap as seen, flagging the record dirty only the first time.
  /// </summary>
  public void SetRead() {
    if (!m_read) {
      m_read = true;
      SetDirty();
    }
  }
}

/// <summary>
/// Plain data holder for one sticker, with no save or dirty handling.
/// </summary>
public class StickerInfo {
  public int    m_num;
  public int    m_countOff;
  public bool   m_isOn;

  public StickerInfo(int num, int countOff, bool isOn) {
    m_num = num;
    m_countOff = countOff;
    m_isOn = isOn;
  }
}

////////////////////////////////////////////////////////////////////////////////

public class Achievements : BaseSaveData {
  public HashSet<Achievement>  m_allAchievements;    // Total unlocked achievements
  public HashSet<Achievement>  m_newAchievements;    // Newly unlocked achievements
  public HashSet<Achievement>  m_unreadAchievements; // Unlocked but not yet read
  /// <summary>
  /// Holds achievements whose details were read; it is filled by MarkAsRead.
  /// </summary>
  public HashSet<Achievement>  m_overAchievements;

  public Achievements(){ SetDefaults(); }

  /// <summary>
  /// Enum values are saved as plain int lists, because Deserialize parses each item back with
  /// int.Parse.
  /// </summary>
  private List<int> EnumToInt(HashSet<Achievement> list){
    List<int> ret = new List<int>();
    foreach(Achievement a in list){
      ret.Add((int)a);
    }
    return ret;
  }

  public void SetDefaults(){
    m_allAchievements       = new HashSet<Achievement>();
    m_newAchievements       = new HashSet<Achievement>();
    m_unreadAchievements    = new HashSet<Achievement>();
    m_overAchievements      = new HashSet<Achievement>();
  }

  /// <summary>
  /// Reads only the other copy's full set. Each achievement missing here goes through New, so it is
  /// also queued as new and unread.
  /// </summary>
  public void Merge(Achievements other){
    foreach(Achievement a in other.m_allAchievements) {
      New(a);
    }
  }

  public override object Serialize() {
    var data = new Dictionary<string, object>();
    data["all"]                = EnumToInt(m_allAchievements);
    data["new"]                = EnumToInt(m_newAchievements);
    data["unr"]                = EnumToInt(m_unreadAchievements);
    data["overAchievements"]   = EnumToInt(m_overAchievements);
    return data;
  }

  public override void Deserialize(Dictionary<string, object> data) {
    SetDefaults();

    object oAll;
    if (data.TryGetValue("all", out oAll)) {
      // Only a List<object> value is read. Each item is parsed from its ToString, which handles
      // numeric or digit-string entries, but int.Parse throws on anything else.
      if (oAll is List<object>) {
        foreach(object obj in oAll as List<object>) {
          m_allAchievements.Add((Achievement)int.Parse(obj.ToString()));
        }
      }
    }
    object oNew;
    if (data.TryGetValue("new", out oNew)) {
      if (oNew is List<object>) {
        foreach(object obj in oNew as List<object>) {
          m_newAchievements.Add((Achievement)int.Parse(obj.ToString()));
        }
      }
    }

    object oUnl;
    if (data.TryGetValue("unr", out oUnl)) {
      if (oUnl is List<object>) {
        foreach(object obj in oUnl as List<object>) {
          m_unreadAchievements.Add((Achievement)int.Parse(obj.ToString()));
        }
      }
    }

    object oOvr;
    if (data.TryGetValue("overAchievements", out oOvr)) {
      if (oOvr is List<object>) {
        foreach(object obj in oOvr as List<object>) {
          m_overAchievements.Add((Achievement)int.Parse(obj.ToString()));
        }
      }
    }
  }

  /// <summary>
  /// On a first unlock the achievement is added to the all, new and unread sets. If it is already
  /// unlocked, forceShow only queues it again for display.
  /// </summary>
  public void New(Achievement a, bool forceShow=false){
    if(!m_allAchievements.Contains(a)){
      Debug.LogError(a+"");
      m_allAchievements.Add(a);
      m_newAchievements.Add(a);
      m_unreadAchievements.Add(a);
      SetDirty();
    }else{
      if(forceShow){
        m_newAchievements.Add(a);
        SetDirty();
      }
    }
  }

  /// <summary>
  /// The thresholds are cumulative, so 26000 points grants both the 12000 and 25000 achievements.
  /// Repeat calls are harmless because New skips achievements already held.
  /// </summary>
  public void NewByPoints(int points){
    if(points >= 12000) New(Achievement.POINTS_12000);
    if(points >= 25000) New(Achievement.POINTS_25000);
    if(points >= 30000) New(Achievement.POINTS_30000);
  }

  public void NewByGems(int gems){
    if(gems >= 5000)   New(Achievement.GEM_LEVEL_5000);
    if(gems >= 10000)  New(Achievement.GEM_LEVEL_10000);
    if(gems >= 15000)  New(Achievement.GEM_LEVEL_15000);
  }

  public void NewByOpenedChests(int oc){
    if(oc >= 10) New(Achievement.CHESTS_10);
    if(oc >= 50) New(Achievement.CHESTS_50);
    if(oc >= 100) New(Achievement.CHESTS_100);
  }

  public void NewByComboMultiplier(int m) {
    if (m >= 3) New(Achievement.COMBO_3);
    if (m >= 9) New(Achievement.COMBO_9);
    if (m >= 12) New(Achievement.COMBO_12);
    if (m >= 15) New(Achievement.COMBO_15);
  }

   /// <summary>
   /// Grants every kill tier reached, so for example 150 kills grants the 50, 100 and 150
   /// achievements.
   /// </summary>
   public void NewByKilledEnemies(int n) {
    if (n >= 50) New(Achievement.KILL_ENEMY_50);
    if (n >= 100) New(Achievement.KILL_ENEMY_100);
    if (n >= 150) New(Achievement.KILL_ENEMY_150);
    if (n >= 200) New(Achievement.KILL_ENEMY_200);
    if (n >= 500) New(Achievement.KILL_ENEMY_500);
    if (n >= 1000) New(Achievement.KILL_ENEMY_1000);
   }

  public void NewByCompletePictures(int p) {
    if (p >= 1) New(Achievement.ALBUM_PAGE_1);
    if (p >= 6) New(Achievement.ALBUM_PAGE_6);
    if (p >= 12) New(Achievement.ALBUM_PAGE_ALL);
  }

  /// <summary>
  /// Removes the achievement from the display queue that GetNextNew reads from.
  /// </summary>
  public void MarkAsShown(Achievement a){
    if(m_newAchievements.Contains(a)){
      m_newAchievements.Remove(a);
      SetDirty();
    }
  }

  /// <summary>
  /// Removes the achievement from the unread set and also records it in the over set.
  /// </summary>
  public void MarkAsRead(Achievement a){
    if(m_unreadAchievements.Contains(a)){
      m_unreadAchievements.Remove(a);
      SetDirty();
    }
    if(!m_overAchievements.Contains(a)){
      m_overAchievements.Add(a);
    }

  }

  /// <summary>
  /// Divides the unlocked count by a fixed 60, so 15 unlocked achievements give 25.
  /// </summary>
  public float GetCompletedPercent(){
    return m_allAchievements.Count/60f*100f;
  }

  /// <summary>
  /// HashSet order is unspecified, so this returns an arbitrary queued achievement, or null when
  /// the queue is empty.
  /// </summary>
  public Achievement? GetNextNew(){
    if(m_newAchievements.Count > 0){
      foreach(Achievement a in m_newAchievements){
        return a;
      }
    }
    return null;
  }

  public List<Achievement> GetUnreadAchievementList(){
    // Returns a new list, so changing it does not affect the stored set.
    return m_unreadAchievements.ToList();
  }

  public bool IsUnlocked(Achievement a){
    return m_allAchievements.Contains(a);
  }

  public bool IsUnread(Achievement a){
    return m_unreadAchievements.Contains(a);
  }

  public bool IsOver(Achievement a){
    return m_overAchievements.Contains(a);
  }

  /// <summary>
  /// Clears the all, new and unread sets, but leaves m_overAchievements as it is.
  /// </summary>
  public void ResetAchievements() {
    m_allAchievements.Clear();
    m_newAchievements.Clear();
    m_unreadAchievements.Clear();
  }

  /// <summary>
  /// Builds a key by prefixing the enum member name, for example "Achievement_COMBO_3".
  /// </summary>
  public string ToString(Achievement a) {
    return "Achievement_" + a.ToString();
  }
}
