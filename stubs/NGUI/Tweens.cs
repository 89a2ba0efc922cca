// Stands in for NGUI's IgnoreTimeScale, UITweener, TweenPosition, TweenScale and TweenAlpha: a value moved from `from` to `to` over `duration`, then a report that it finished.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	bool m_timeStarted;
	float m_lastTime;
	float m_realTimeDelta;

	/// <summary>Unscaled time since the last call (the engine's fixed frame step, whatever Time.timeScale is).</summary>
	public float realTimeDelta { get { return m_realTimeDelta; } }

	protected float UpdateRealTimeDelta()
	{
		float now = Time.unscaledTime;
		if (!m_timeStarted) { m_timeStarted = true; m_lastTime = now - Time.unscaledDeltaTime; }
		m_realTimeDelta = Mathf.Max(0f, now - m_lastTime);
		m_lastTime = now;
		return m_realTimeDelta;
	}
}

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	/// <summary>Told callWhenFinished (with this tween) when a Once tween reaches its end.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float m_factor;
	int m_direction = 1;
	bool m_running;
	float m_startTime;

	/// <summary>Progress from 0 (from) to 1 (to).</summary>
	public float factor { get { return m_factor; } }
	public bool isForward { get { return m_direction > 0; } }

	void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!m_running)
		{
			m_running = true;
			m_startTime = now + delay;
		}
		if (now < m_startTime) return;

		float step = duration > 0f ? delta / duration : 1000f;
		m_factor += step * m_direction;

		if (style == Style.Loop)
		{
			if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
			else if (m_factor < 0f) m_factor += Mathf.Ceil(-m_factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f) { m_factor = 2f - m_factor; m_direction = -1; }
			else if (m_factor < 0f) { m_factor = -m_factor; m_direction = 1; }
			m_factor = Mathf.Clamp01(m_factor);
		}

		if (style == Style.Once && (m_direction > 0 ? m_factor >= 1f : m_factor <= 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				NGUITools.Notify(eventReceiver, callWhenFinished, this);
		}
		else Sample(m_factor, false);
	}

	void Sample(float f, bool isFinished)
	{
		float v = Mathf.Clamp01(f);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
		}
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play() { Play(true); }

	/// <summary>Runs toward `to` (forward) or back toward `from`, from where it stands.</summary>
	public void Play(bool forward)
	{
		m_direction = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction (and of the delay), showing that value.</summary>
	public void Reset()
	{
		m_running = false;
		m_factor = m_direction > 0 ? 0f : 1f;
		Sample(m_factor, false);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	/// <summary>A blank tween (from equal to to) keeps the object where it stands.</summary>
	void Awake() { if (from == to) from = to = transform.localPosition; }

	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float f, bool isFinished) { position = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>A blank tween (from equal to to) keeps the object's scale.</summary>
	void Awake() { if (from == to) from = to = transform.localScale; }

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float f, bool isFinished) { scale = from * (1f - f) + to * f; }
}

/// <summary>Fades the widget on its object, or else the panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget m_widget;
	UIPanel m_panel;
	bool m_found;

	void Awake() { if (from == to) from = to = alpha; }

	void Find()
	{
		if (m_found && (m_widget != null || m_panel != null)) return;
		m_found = true;
		m_widget = NGUITools.FindExisting<UIWidget>(gameObject, false);
		if (m_widget == null) m_panel = NGUITools.FindExisting<UIPanel>(gameObject, false);
		if (m_widget == null && m_panel == null) m_widget = GetComponent<UIWidget>();
	}

	public float alpha
	{
		get { Find(); return m_widget != null ? m_widget.alpha : m_panel != null ? m_panel.alpha : 1f; }
		set { Find(); if (m_widget != null) m_widget.alpha = value; else if (m_panel != null) m_panel.alpha = value; }
	}

	protected override void OnUpdate(float f, bool isFinished) { alpha = Mathf.Lerp(from, to, f); }
}
