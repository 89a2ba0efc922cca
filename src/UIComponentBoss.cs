/*
 * Shows a boss's name, picture and hit-point bar. Both hit-point setters keep 0 ≤ hitPoints ≤
 * maxHitPoints and redraw the bar as their ratio.
 */
using UnityEngine;

public class UIComponentBoss : MonoBehaviour
{
	public UILabel m_bossNameLabel;
	public UISprite m_hitPointsBar;
	public UITexture m_bossPic;

	int m_hitPoints;
	int m_maxHitPoints;

	public string bossName
	{
		get { return m_bossNameLabel.text; }
		set { m_bossNameLabel.text = value; }
	}

	public int hitPoints
	{
		get { return m_hitPoints; }
		set
		{
			// The value is clamped to the current maximum, which starts at 0. Setting hitPoints =
			// 10 before maxHitPoints therefore stores 0, so the maximum must be set first.
			m_hitPoints = Mathf.Clamp(value, 0, m_maxHitPoints);
			UpdateBar();
		}
	}

	public int maxHitPoints
	{
		get { return m_maxHitPoints; }
		set
		{
			m_maxHitPoints = Mathf.Max(value, 0);
			m_hitPoints = Mathf.Min(m_hitPoints, m_maxHitPoints);
			UpdateBar();
		}
	}

	void UpdateBar()
	{
		// For example, 30 of 120 fills a quarter of the bar; a maximum of 0 shows an empty bar
		// instead of dividing by zero.
		m_hitPointsBar.fillAmount = (m_maxHitPoints > 0) ? (float)m_hitPoints / (float)m_maxHitPoints : 0.0f;
	}
}
