// Stand-in for Unity's Time: a fixed step per frame, so runs are repeatable; the real clock
// only for realtimeSinceStartup.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_frameDelta, s_levelLoadTime;
		static bool s_inFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static float time { get; private set; }
		public static float fixedTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_frameDelta; } }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// smoothDeltaTime is just deltaTime here, unlike Unity, which smooths it over frames;
		/// maximumDeltaTime is never applied to the step either.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
		public static int frameCount { get { return Engine.s_frameCount; } }

		internal static void BeginFrame(float step)
		{
			unscaledDeltaTime = step;
			unscaledTime += step;
			s_frameDelta = step * timeScale;
			time += s_frameDelta;
		}
		internal static void BeginFixed() { s_inFixed = true; fixedTime += fixedDeltaTime; }
		internal static void EndFixed() { s_inFixed = false; }
		internal static void LevelLoaded() { s_levelLoadTime = time; }
		internal static void Reset() { time = fixedTime = unscaledTime = s_frameDelta = s_levelLoadTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}
}
