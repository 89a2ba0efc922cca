using UnityEngine;
using System.Runtime.InteropServices;

public class IOSApiManager {
	#if UNITY_IPHONE
	[DllImport("__Internal")]
	private static extern void _DoIAP(int index);

	[DllImport("__Internal")]
	private static extern void _ApplyIAPInfo();

	[DllImport("__Internal")]
	private static extern void _SetLanguage();

	[DllImport("__Internal")]
	private static extern void _AssessApp();

	[DllImport("__Internal")]
	private static extern void _CurrentLifeCostTime(int time);

	[DllImport("__Internal")]
	private static extern void _ApplyRestoreIAP();
#endif

	/// <summary>
	/// IOS支付接口
	/// </summary>
	/// <param name="index">购买项索引</param>
	public static void IOSBuy(int index)
	{
	}

	/// <summary>
	/// 申请IOS内购信息
	/// </summary>
	public static void ApplyIAPInfo()
	{
	}

	/// <summary>
	/// IOS设置游戏内应用语言
	/// </summary>
	public static void IOSSetLanguage()
	{
	}

	/// <summary>
	/// 应用评价
	/// </summary>
	public static void AssessApp()
	{
	}

	/// <summary>
	/// Currents the life.
	/// </summary>
	public static void CurrentLife()
	{
	}

    /// <summary>
    /// 恢复内购项
    /// </summary>
    public static void ApplyRestoreIAP()
    {
    }
}
