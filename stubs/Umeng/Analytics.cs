// Stand-in for the Umeng analytics SDK (Umeng.Analytics and Umeng.GA with GA.PaySource): no
// statistics service is reached here; each call is logged on one line.
using UnityEngine;

namespace Umeng
{
	public class Analytics
	{
		protected static void Report(string call)
		{
			Debug.Log("Umeng." + call);
		}

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Report("Analytics.StartWithAppKeyAndChannelId(" + appKey + ", " + channelId + ")"); }
		public static void SetLogEnabled(bool value) { Report("Analytics.SetLogEnabled(" + value + ")"); }
		public static void Event(string eventId) { Report("Analytics.Event(" + eventId + ")"); }
		public static void onResume() { Report("Analytics.onResume()"); }
		public static void onPause() { Report("Analytics.onPause()"); }
		public static void onKillProcess() { Report("Analytics.onKillProcess()"); }
	}

	public class GA : Analytics
	{
		public enum PaySource { AppStore, 移动, 联通, 电信, xiaomi }

		public static void Buy(string item, int amount, double price) { Report("GA.Buy(" + item + ", " + amount + ", " + price + ")"); }
		public static void Pay(double cash, PaySource source, double coin) { Report("GA.Pay(" + cash + ", " + source + ", " + coin + ")"); }
		public static void Pay(double cash, PaySource source, string item, int amount, double price) { Report("GA.Pay(" + cash + ", " + source + ", " + item + ", " + amount + ", " + price + ")"); }
		public static void StartLevel(string level) { Report("GA.StartLevel(" + level + ")"); }
		public static void FailLevel(string level) { Report("GA.FailLevel(" + level + ")"); }
		public static void FinishLevel(string level) { Report("GA.FinishLevel(" + level + ")"); }
	}
}
