using UnityEngine;

/// <summary>
/// Holds an alpha that is applied to the widget, or else the panel, on this object.
/// </summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	private UIWidget m_widget;
	private UIPanel m_panel;

	void OnEnable()
	{
		m_widget = GetComponent<UIWidget>();
		m_panel = GetComponent<UIPanel>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (m_widget != null)
			m_widget.alpha = alpha;
		if (m_panel != null)
			m_panel.alpha = alpha;
	}
}
