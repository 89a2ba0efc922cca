// Stands in for NGUI's UICamera: the touch state that event handlers read, held as plain values (the host delivers the events).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	/// <summary>One finger or the mouse: where it is and whether its release still counts as a click.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static Camera s_currentCamera;

	/// <summary>The camera of the event being handled; the UI camera (or the main one) between events.</summary>
	public static Camera currentCamera
	{
		get
		{
			if (s_currentCamera != null) return s_currentCamera;
			UICamera ui = Object.FindObjectOfType<UICamera>();
			Camera c = ui != null ? NGUITools.FindExisting<Camera>(ui.gameObject, false) : null;
			return c != null ? c : Camera.main;
		}
		set { s_currentCamera = value; }
	}
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static RaycastHit lastHit;

	/// <summary>Frames during which touches are ignored; counts down by one each frame.</summary>
	public int ignoreTouchFrames;

	void Update() { if (ignoreTouchFrames > 0) ignoreTouchFrames--; }
}
