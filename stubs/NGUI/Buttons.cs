// Stands in for NGUI's UIButton, UIButtonMessage and UICheckbox: a tapped control tints its widget and sends its message by name.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	bool m_hasDefault;
	Color m_defaultColor = Color.white;
	bool m_isEnabled = true;

	/// <summary>The widget's own colour when the button is idle, taken from the widget at first use.</summary>
	public Color defaultColor
	{
		get { InitDefault(); return m_defaultColor; }
		set { m_hasDefault = true; m_defaultColor = value; }
	}

	/// <summary>Off also turns the collider off, so taps no longer reach the button.</summary>
	public bool isEnabled
	{
		get
		{
			Collider c = NGUITools.FindExisting<Collider>(gameObject, false);
			return m_isEnabled && (c == null || c.enabled);
		}
		set
		{
			m_isEnabled = value;
			Collider c = NGUITools.FindExisting<Collider>(gameObject, false);
			if (c != null) c.enabled = value;
			UpdateColor(value, false);
		}
	}

	void InitDefault()
	{
		if (m_hasDefault) return;
		m_hasDefault = true;
		UIWidget w = Target();
		if (w != null) m_defaultColor = w.color;
	}

	UIWidget Target()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) return w;
		return null;
	}

	void Awake() { InitDefault(); }

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		InitDefault();
		UIWidget w = Target();
		if (w != null) w.color = shouldBeEnabled ? m_defaultColor : disabledColor;
	}

	public void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		InitDefault();
		UIWidget w = Target();
		if (w != null) w.color = isPressed ? pressed : m_defaultColor;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (trigger == Trigger.OnDoubleClick) Send(); }
	void OnPress(bool isPressed)
	{
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	/// <summary>Sends functionName to the target (or this object), with this object as the argument; a disabled button sends nothing.</summary>
	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		UIButton button = NGUITools.FindExisting<UIButton>(gameObject, false);
		if (button != null && !button.isEnabled) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren)
			foreach (Transform t in go.GetComponentsInChildren<Transform>()) NGUITools.Notify(t.gameObject, functionName, gameObject);
		else NGUITools.Notify(go, functionName, gameObject);
	}
}

public class UICheckbox : MonoBehaviour
{
	public UIWidget checkSprite;
	public bool startsChecked = true;
	/// <summary>Told functionName(bool) when the state changes.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool m_checked = true;
	bool m_checkReady;

	public bool isChecked { get { return m_checked; } set { Set(value, true); } }

	void Start()
	{
		m_checkReady = true;
		Set(startsChecked, false);
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool state, bool notify)
	{
		if (!m_checkReady) { startsChecked = state; m_checked = state; Show(); return; }
		if (m_checked == state && notify) return;
		m_checked = state;
		Show();
		if (!notify) return;
		NGUITools.Notify(eventReceiver != null ? eventReceiver : gameObject, functionName, state);
	}

	void Show() { if (checkSprite != null) checkSprite.alpha = m_checked ? 1f : 0f; }
}
