// Stands in for NGUI's UICamera: the finger on the screen (Input.touches) turned into the events that
// NGUI sends to the collider under it (OnPress, OnDrag, OnClick, OnDrop), and the touch state that
// event handlers read.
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
	/// <summary>What the last ray from the finger hit: the collider under it, and where.</summary>
	public static RaycastHit lastHit;

	/// <summary>A release that has moved further (in pixels) than this is no tap of what it was pressed on.</summary>
	public float touchClickThreshold = 40f;

	/// <summary>Frames during which touches are ignored; counts down by one each frame.</summary>
	public int ignoreTouchFrames;

	/// <summary>The first UICamera handles the finger, as in NGUI: a press on the collider under it, drags to
	/// the pressed object while it moves, and at its release the press's end, then a tap of the same
	/// object or a drop on the one under the finger. An ignored frame drops the press.</summary>
	void Update()
	{
		if (Object.FindObjectOfType<UICamera>() != this) return;
		if (ignoreTouchFrames > 0)
		{
			ignoreTouchFrames--;
			currentTouch.pressed = null;
			return;
		}
		foreach (Touch touch in Input.touches)
		{
			Camera cam = currentCamera = NGUITools.FindExisting<Camera>(gameObject, false);
			currentTouch.delta = touch.deltaPosition;
			currentTouch.pos = touch.position;
			currentTouch.current = Physics.Raycast(cam.ScreenPointToRay(touch.position), out lastHit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask) ? lastHit.collider.gameObject : null;
			if (touch.phase == TouchPhase.Began)
			{
				currentTouch.pressed = currentTouch.current;
				currentTouch.totalDelta = Vector2.zero;
				currentTouch.clickNotification = ClickNotification.Always;
				NGUITools.Notify(currentTouch.pressed, "OnPress", true);
			}
			else if (currentTouch.pressed != null && touch.phase == TouchPhase.Moved && currentTouch.delta != Vector2.zero)
			{
				currentTouch.totalDelta += currentTouch.delta;
				NGUITools.Notify(currentTouch.pressed, "OnDrag", currentTouch.delta);
				if (currentTouch.clickNotification == ClickNotification.BasedOnDelta && currentTouch.totalDelta.magnitude > touchClickThreshold)
					currentTouch.clickNotification = ClickNotification.None;
			}
			else if (currentTouch.pressed != null && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				GameObject pressed = currentTouch.pressed;
				currentTouch.pressed = null;
				NGUITools.Notify(pressed, "OnPress", false);
				if (pressed == currentTouch.current && currentTouch.clickNotification != ClickNotification.None) NGUITools.Notify(pressed, "OnClick", null);
				else NGUITools.Notify(currentTouch.current, "OnDrop", pressed);
			}
			currentCamera = null;
		}
	}
}
