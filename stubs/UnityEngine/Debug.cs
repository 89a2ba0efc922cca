// Stand-in for Unity's Debug: each message is one line on standard output. isDebugBuild is a
// setting (GAME_DEBUG_BUILD=1 stands for a development build), off as in the release build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>The environment variable that makes the run a development build when it is 1.</summary>
		public const string DebugBuildSetting = "GAME_DEBUG_BUILD";
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable(DebugBuildSetting) == "1"; } }
		static void Write(string level, object message)
		{
			string text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | ");
			System.Console.Out.WriteLine(level + text);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " at " + FirstFrame(exception)); }
		static string FirstFrame(Exception e)
		{
			string st = e.StackTrace ?? "";
			int i = st.IndexOf('\n');
			return (i < 0 ? st : st.Substring(0, i)).Trim();
		}
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}
}
