// Stand-in for Unity's Application: the game's target platform (Android), scene loading
// through the engine loop, and the folder that holds the saved data.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The environment variable that names the folder of persistentDataPath.</summary>
		public const string DataPathSetting = "GAME_DATA_PATH";

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static int levelCount { get { return Engine.SceneNames.Length; } }
		/// <summary>
		/// Always false here; in Unity it is true while a level load is under way.
		/// </summary>
		public static bool isLoadingLevel { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string version { get { return "1.0"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable(DataPathSetting);
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { int i = Engine.SceneIndex(name); if (i >= 0) Engine.RequestLoad(i); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name) { int i = Engine.SceneIndex(name); return i < 0 ? null : Engine.LoadAsync(i); }
		/// <summary>
		/// OpenURL and Quit only write a log line here; Unity opens the address in the browser and
		/// closes the player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public sealed class AsyncOperation : YieldInstruction
	{
		internal int m_scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
