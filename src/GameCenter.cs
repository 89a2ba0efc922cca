/*
 * Holds the first GameCenter component in Instance and logs the results of Social platform
 * callbacks. A successful authentication starts loading the local user's friends, and the profiles
 * are then logged one by one.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenter : MonoBehaviour 
{
	public static GameCenter Instance = null;

	void Awake ()
	{
		if (Instance == null) 
		{
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
	}

	void HandleAuthenticated (bool success)
	{
		Debug.Log ("*** HandleAuthenticated: success = " + success);
		
		if (success) 
		{
			Social.localUser.LoadFriends (HandleFriendsLoaded);
		}
	}
	
	void HandleFriendsLoaded (bool success)
	{
		Debug.Log ("*** HandleFriendsLoaded: success = " + success);
		// Walks Social.localUser.friends after the load callback and logs each friend even when
		// success is false.
		foreach (IUserProfile friend in Social.localUser.friends)
		{
			Debug.Log ("*   friend = " + friend);
		}
	}

	/// <summary>
	/// 跟新游戏GameCenter分数
	/// </summary>
	/// <param name="leaderboardId">排行榜id</param>
	/// <param name="score">本地排行榜分数</param>
	public void ReportScore (string leaderboardId,long score)
	{
	}
	
	public void HandleScoreReported (bool success)
	{
		Debug.Log ("*** HandleScoreReported: success = " + success);
	}

	/// <summary>
	/// 更新进度
	/// </summary>
	/// <param name="achievementId">成就id</param>
	/// <param name="progress">进度0-100之间</param>
	public void ReportProgress (string achievementId,double progress)
	{
	}
	
	void HandleProgressReported (bool success)
	{
		Debug.Log ("*** HandleProgressReported: success = " + success);
	}

	/// <summary>
	/// 调用游戏进度，基础分数积分界面
	/// </summary>
	public void ShowLeaderboard()
	{
	}

    /// <summary>
    /// 增加gameCenter本地分数
    /// 本地更新不可大于当前地区的成绩
    /// </summary>
    /// <param name="score">本局的游戏分数</param>
    public void PlusGameCenterScore(int score)
    {
    }
}
