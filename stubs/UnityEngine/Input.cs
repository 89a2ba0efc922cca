// Stand-in for Unity's Input and Screen: keys, touches and the mouse are set by the host
// (or a test); the screen has a fixed size.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static readonly HashSet<int> s_buttons = new HashSet<int>();
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return touches.Length; } }
		public static Vector3 acceleration;

		/// <summary>Presses a key: down this frame, held until Release.</summary>
		public static void Press(KeyCode key) { if (s_held.Add(key)) s_down.Add(key); }
		public static void Release(KeyCode key) { if (s_held.Remove(key)) s_up.Add(key); }
		public static void SetMouseButton(int button, bool down) { if (down) s_buttons.Add(button); else s_buttons.Remove(button); }
		/// <summary>A finger at a pixel of the screen: Began when it lands, Moved when it moves, or the phase given.</summary>
		public static void SetTouch(Vector2 position, TouchPhase? phase = null)
		{
			TouchPhase p = phase ?? (touches.Length == 0 || touches[0].phase == TouchPhase.Ended ? TouchPhase.Began : TouchPhase.Moved);
			Vector2 delta = touches.Length == 0 || p == TouchPhase.Began ? Vector2.zero : position - touches[0].position;
			touches = new[] { new Touch { fingerId = 0, position = position, deltaPosition = delta, tapCount = 1, phase = p } };
		}
		/// <summary>The finger leaves the screen: Ended for one frame.</summary>
		public static void EndTouch()
		{
			if (touches.Length == 0) return;
			Touch t = touches[0];
			t.phase = TouchPhase.Ended;
			t.deltaPosition = Vector2.zero;
			touches = new[] { t };
		}
		internal static void EndFrame()
		{
			s_down.Clear(); s_up.Clear();
			// a finger that stays is Stationary the next frame; an ended one is gone
			if (touches.Length == 0) return;
			Touch t = touches[0];
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touches = new Touch[0]; return; }
			t.phase = TouchPhase.Stationary;
			t.deltaPosition = Vector2.zero;
			t.deltaTime = Time.deltaTime;
			touches = new[] { t };
		}
		internal static void Reset() { s_held.Clear(); EndFrame(); s_buttons.Clear(); touches = new Touch[0]; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return s_buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
		public static float dpi { get { return 320f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
