using UnityEngine;

/// <summary>
/// Fades the widgets under this object in and out for UIManager.SetVisibility. m_mode is back to
/// Null once a fade has finished.
/// </summary>
public class FadeUI : IgnoreTimeScale
{
	public float m_fadeTime = 0.25f;

	[HideInInspector]
	public FadeMode m_mode = FadeMode.Null;

	private UIWidget[] m_widgets;
	private float[] m_widgetsAlpha;
	private float m_alpha = 1f;

	public void FadeUI_In()
	{
		if (m_alpha < 1f)
			m_mode = FadeMode.Enter;
		else if (m_mode == FadeMode.Exit)
			m_mode = FadeMode.Null;
	}

	public void FadeUI_Out()
	{
		// An object that is not active can't run the fade, so it counts as faded out at once.
		if (!gameObject.activeInHierarchy)
		{
			SetAlpha(0f);
			m_mode = FadeMode.Null;
		}
		else if (m_alpha > 0f)
		{
			m_mode = FadeMode.Exit;
		}
		else
		{
			m_mode = FadeMode.Null;
		}
	}

	void Update()
	{
		float dt = UpdateRealTimeDelta();
		float step = m_fadeTime > 0f ? dt / m_fadeTime : 1f;

		if (m_mode == FadeMode.Enter)
		{
			SetAlpha(Mathf.Min(1f, m_alpha + step));
			if (m_alpha >= 1f)
				m_mode = FadeMode.Null;
		}
		else if (m_mode == FadeMode.Exit)
		{
			SetAlpha(Mathf.Max(0f, m_alpha - step));
			if (m_alpha <= 0f)
				m_mode = FadeMode.Null;
		}
	}

	private void SetAlpha(float alpha)
	{
		if (m_widgets == null)
		{
			// The widgets' own alpha is kept, so the fade scales it rather than replacing it.
			m_widgets = GetComponentsInChildren<UIWidget>(true);
			m_widgetsAlpha = new float[m_widgets.Length];
			for (int i = 0; i < m_widgets.Length; i++)
				m_widgetsAlpha[i] = m_widgets[i].alpha;
		}

		m_alpha = alpha;
		for (int i = 0; i < m_widgets.Length; i++)
		{
			if (m_widgets[i] != null)
				m_widgets[i].alpha = m_widgetsAlpha[i] * alpha;
		}
	}
}
