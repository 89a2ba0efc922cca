/*
 * ChallengeManager loads challenge definitions from the ChallengeInfo text resource into
 * m_ChallengeDatas and stays alive across scene loads as _instance. Start fills indexMap before
 * calling LoadChallengeInfo, because GetState runs for each entry during loading and looks up
 * indexMap and the current player's levels. Most other members are PlayerPrefs wrappers keyed by a
 * prefix plus an index or a world and level number. Stars are stored as a per-level bitmask and
 * summed over eight levels per world.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeManager : MonoBehaviour {
	public static ChallengeManager _instance;
	/// <summary>
	/// Being static, it keeps its value across scene loads and decides the layout ChallengeList and
	/// ChristmasTab show.
	/// </summary>
	public static ChallengeType challengeType = ChallengeType.normal;  //表示是哪种关卡，是永恒挑战还是圣诞挑战，这个变量主要是方便管理里的共用代码

	public List<ChallengeData> m_ChallengeDatas = new List<ChallengeData>();
	/// <summary>
	/// Maps a challenge's XML position to the world number GetState uses; only positions 0 to 6
	/// have entries.
	/// </summary>
	public Hashtable indexMap = new Hashtable();

	/// <summary>
	/// Each child of the root becomes one ChallengeData in document order, so its position i is the
	/// index used by every per-index PlayerPrefs key. The XML state passes through GetState, which
	/// may replace it with a saved or derived state; checkPoint comes from the save, not the XML.
	/// </summary>
	public void LoadChallengeInfo() {
		System.Xml.XmlDocument myDoc = new System.Xml.XmlDocument();
		TextAsset xmltext = Resources.Load<TextAsset>("ChallengeInfo") as TextAsset;
		myDoc.LoadXml (xmltext.text);
		System.Xml.XmlNode root = myDoc.SelectSingleNode("ChallengeInfo");
		// Cleared so that calling this again replaces the list instead of appending to it.
		m_ChallengeDatas.Clear();
		int indexx = 0;
		for (int i = 0; i < root.ChildNodes.Count; i++) {
			ChallengeData challengeData = new ChallengeData ();
			System.Xml.XmlElement tmpElm = root.ChildNodes.Item(i) as System.Xml.XmlElement;
			challengeData.name = tmpElm.GetAttribute ("name");
			challengeData.textureIndex = int.Parse(tmpElm.GetAttribute ("textureIndex"));
			challengeData.state = GetState(i, int.Parse(tmpElm.GetAttribute ("state")));
			challengeData.des1 = tmpElm.GetAttribute ("des1");
			challengeData.type = (ChallengeType)int.Parse(tmpElm.GetAttribute ("type"));
			challengeData.checkPoint = PlayerPrefs.GetInt ("checkPoint" + i, 0);
			m_ChallengeDatas.Add (challengeData);
		}
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (gameObject);
		_instance = this;
		// GetState checks level indexMap[i]*8+7, so position 3 (mapped to 2) checks level 23 and
		// positions mapped to 0 check level 7.
		indexMap.Add (0, 0);
		indexMap.Add (1, 1);
		indexMap.Add (2, 0);
		indexMap.Add (3, 2);
		indexMap.Add (4, 0);
		indexMap.Add (5, 0);
		indexMap.Add (6, 0);
		LoadChallengeInfo ();
	}


	public bool ChallengeBuyed
	{
		get
		{
			return PlayerPrefs.GetInt("ChallengeBuyed",0) == 1;
		}
		// Writes 1 or 0 and then refreshes the start screen, so ScreenStart.instance must exist
		// when this is assigned.
		set
		{
			PlayerPrefs.SetInt("ChallengeBuyed", value ? 1 : 0);
			ScreenStart.instance.Refresh();
		}
	}

	//上次是否进入过挑战
	public bool HasEnterChallenge
	{
		get
		{
			return PlayerPrefs.GetInt("HasEnterChallenge",0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("HasEnterChallenge", value ? 1 : 0);
			ScreenStart.instance.Refresh();
		}
	}



	/// <summary>
	/// Flushes to disk before updating the in-memory entry; index must be valid for
	/// m_ChallengeDatas.
	/// </summary>
	public void SetState(int index, ChallengeState state) {
        PlayerPrefs.SetInt("state" + index, (int)state);
        PlayerPrefs.Save();

		m_ChallengeDatas [index].state = (int)state;
	}

	/// <summary>
	/// A saved state above num wins. Otherwise the state comes from whether the player's level
	/// indexMap[index]*8+7 is unlocked, and that result is saved. Example: index 1, num 1, nothing
	/// saved: 0 is not above 1, so level 15 decides.
	/// </summary>
	public int GetState(int index, int num) {
        if (num == 0) {//永恒挑战的锁定与解锁是单独的
            return 0;
        }

		if (PlayerPrefs.GetInt("state" + index, 0) > num)
		{
			return PlayerPrefs.GetInt ("state" + index, 0);
		}
		//是否解锁
        LevelState lvlState = g_SaveData.m_curPlayer.GetLevel((int)indexMap[index]*8 + 7).GetState();
        if (lvlState == LevelState.Unlocked) {
            PlayerPrefs.SetInt("state" + index, (int)ChallengeState.unLocked);
            PlayerPrefs.Save();
            return (int)ChallengeState.unLocked;
        }
		else{
			PlayerPrefs.SetInt("state" + index, (int)ChallengeState.locked);
            PlayerPrefs.Save();
			return (int)ChallengeState.locked;
		}
	}

	public void SetChallengeSuitUsedCount(string suitName, int count) {
		PlayerPrefs.SetInt (suitName + "ChallengeUsedCount", count);
		PlayerPrefs.Save ();
	}

	public int GetChallengeSuitUsedCount(string suitName) {
		return PlayerPrefs.GetInt (suitName + "ChallengeUsedCount", 0);
	}

	public void SetCheckPoint(int index, int num) {
		PlayerPrefs.SetInt ("checkPoint" + index, num);
		PlayerPrefs.Save ();
	}
	
	public int GetCheckPoint(int index) {
		return PlayerPrefs.GetInt ("checkPoint" + index, 0);
	}
	
	/// <summary>
	/// The key is the prefix followed directly by both numbers, e.g. world 3 level 5 gives
	/// "challengeStickerTaken35".
	/// </summary>
	public void SetChallengeStickerTaken(int worldNum, int levelNum) {
        PlayerPrefs.SetInt("challengeStickerTaken"+worldNum+levelNum, 1);
        PlayerPrefs.Save();
	}
	
	public bool GetChallengeStickerTaken(int worldNum, int levelNum) {
        return PlayerPrefs.GetInt("challengeStickerTaken" + worldNum + levelNum, 0) == 1;
	}
	
	/// <summary>
	/// Counts only bits 0 to 2 of the saved mask. Example: a saved value of 5 (binary 101) gives 2.
	/// </summary>
	public int GetStarsTakenCount(int worldNum, int levelNum) {
        uint stars = (uint)PlayerPrefs.GetInt("challengeStarsTaken" + worldNum + levelNum, 0);
        int count = 0;
        for (int i = 0; i < 3; i++)
        {
            if (((int)stars&(1 << i)) != 0)
            {
                count++;
            }
        }
        return count;

	}

    /// <summary>
    /// Sums levels 1 to 8 of world index+1, so data index 0 reads world 1; the most it can return
    /// is 24, which the "/24" labels assume.
    /// </summary>
    public int GetTotalStarsTakenCount(int index)
    {
        int count = 0;
        for (int levelNum = 1; levelNum < 9; levelNum++)
        {
            count += GetStarsTakenCount(index+1, levelNum);
        }
        return count;
    }
	
	public int GetChallengeStarsTaken(int worldNum, int levelNum) {
        return PlayerPrefs.GetInt("challengeStarsTaken" + worldNum + levelNum, 0);
	}

    /// <summary>
    /// Sets bit s in the saved mask. An already set bit leaves the value unchanged, but it is still
    /// rewritten and saved. Example: mask 1 with s = 2 gives 5.
    /// </summary>
    public void SetChallengeStarsTaken(int worldNum, int levelNum, int s) {
        uint stars = (uint)PlayerPrefs.GetInt("challengeStarsTaken" + worldNum + levelNum, 0);
        if (((int)stars & (1 << s)) == 0)
        {
            stars |= (uint)(1 << s);
        }
        PlayerPrefs.SetInt("challengeStarsTaken" + worldNum + levelNum, (int)stars);
        PlayerPrefs.Save();
	}

	public string GetHighScoreString(int worldNum, int levelNum) {
        // "0_N" is returned when no score has been saved for that world and level.
        return PlayerPrefs.GetString("highScoreString" + worldNum + levelNum, "0_N");
	}

	public void SetHighScoreString(int worldNum, int levelNum, string str) {
        PlayerPrefs.SetString("highScoreString" + worldNum + levelNum, str);
        PlayerPrefs.Save();
	}

	/// <summary>
	/// True only when the local clock lies strictly between the two fixed instants, comparing
	/// truncated whole seconds on each side.
	/// </summary>
	public bool IsChristmasOn () {
		System.DateTime nowTime = System.DateTime.Now;
		System.DateTime from = new System.DateTime (2016, 2, 15, 0, 0, 0, 0);
		System.DateTime end = new System.DateTime (2016, 3, 1, 0, 0, 0, 0);

		System.TimeSpan fromSpan = nowTime - from;
		System.TimeSpan endSpan = end - nowTime;
		if ((int)(fromSpan.TotalSeconds) > 0 && (int) (endSpan.TotalSeconds) > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike ChallengeBuyed, this setter and those below neither call PlayerPrefs.Save nor refresh
	/// a screen.
	/// </summary>
	public bool IsChristmasDiamondHasGot
	{
		get
		{
			return PlayerPrefs.GetInt("HasGotChristmasDiamond",0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("HasGotChristmasDiamond", value ? 1 : 0);
		}
	}

	public bool IsChristmasLotteryHasGot
	{
		get
		{
			return PlayerPrefs.GetInt("HasGotChristmasLottery",0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("HasGotChristmasLottery", value ? 1 : 0);
		}
	}

	/// <summary>
	/// Holds the prize code and password joined by '_' by LotterySuccessCallBack; empty means no
	/// code is stored.
	/// </summary>
	public string ChristmasLotteryCodeAndPwd
	{
		get
		{
			return PlayerPrefs.GetString("ChristmasLotteryCodeAndPwd",string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("ChristmasLotteryCodeAndPwd",value);
		}
	}

	public bool HasCreatFileGetUrl
	{
		get
		{
			return PlayerPrefs.GetInt("HasCreatFileGetUrl",0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("HasCreatFileGetUrl", value ? 1 : 0);
		}
	}

	public int SingleWorldIndex
	{
		get
		{
			// Defaults to 1 when never set.
			return PlayerPrefs.GetInt("SingleWorldIndex",1);
		}
		set
		{
			PlayerPrefs.SetInt("SingleWorldIndex",value);
		}
	}

	public  bool HasBuyDragonGift
	{
		get
		{
			return PlayerPrefs.GetInt("HasBuyDragonGift",0) == 1;
		}	
		set
		{
			PlayerPrefs.SetInt("HasBuyDragonGift",value ? 1 : 0);
		}
	}


}

/// <summary>
/// Holds one XML entry. state stores a ChallengeState as an int; ChallengeTab treats values below 2
/// as not playable and 1 as the state that shows des1.
/// </summary>
public class ChallengeData {
	public string name = string.Empty; //名字
	public int textureIndex = 0; //图片index
	public int state = 0; //状态
	public int checkPoint = 0; //选择多少个检查点
	public string des1 = string.Empty; //描述1
	public ChallengeType type  = ChallengeType.normal; //标记是何种类型的挑战

}
