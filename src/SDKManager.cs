/*
 * Starts Umeng analytics five seconds after the scene starts, and offers static wrappers that
 * forward purchase, payment, level, event and lifecycle reports to Umeng.
 */
using UnityEngine;

public class SDKManager : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		Invoke ("Init", 5F);
	}
	
	void Init()
	{
		// Umeng统计
		string channelId = "AppStore";
		string mUmengAppKey = string.Empty;
		mUmengAppKey = "YOUR_UMENG_APP_KEY";

        // The channel from ExternalSDKTools replaces the AppStore default before Umeng starts, and
        // Umeng's logging is then turned off.
        channelId = ExternalSDKTools.getInstance().getUmengChannelId();
        Debug.Log("友盟统计初始化的渠道ID ： ChannelId : " + channelId);
        Umeng.Analytics.StartWithAppKeyAndChannelId(mUmengAppKey, channelId);
		Umeng.Analytics.SetLogEnabled(false);
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	public static void Buy(string item, int amount, double price)
	{
		Umeng.GA.Buy(item, amount, price);	
	}
	
	public static void Pay(double cash, Umeng.GA.PaySource source, double coin)
	{
		Umeng.GA.Pay(cash, source, coin);	
	}

	public static void StartLevel(string level)
	{
		Umeng.GA.StartLevel(level);
	}
	
	public static void FailLevel(string level)
	{
		Umeng.GA.FailLevel(level);
	}
	
	public static void FinishLevel(string level)
	{
		Umeng.GA.FinishLevel(level);
	}

	public static void Event(string eventId)
	{
		Umeng.Analytics.Event(eventId);
	}

	public static void onResume()
	{
		Umeng.Analytics.onResume ();
	}

	public static void onPause()
	{
		Umeng.Analytics.onPause ();
	}

	public static void onExit()
	{
		Umeng.Analytics.onKillProcess ();
	}
}
