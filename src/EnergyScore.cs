using UnityEngine;

/// <summary>
/// The hearts of the end-of-level score: each heart left turns into points with a burst of
/// particles and a shake of its point.
/// </summary>
public class EnergyScore : MonoBehaviour
{
	public Transform[] m_energy;
	public ParticleSystem[] m_particles;

	// Only as many hearts as the level starts with are shown.
	public void Ajust(int hearts)
	{
		for (int i = 0; i < m_energy.Length; i++)
		{
			setComponentsVisibility(i, i < hearts);
		}
	}

	public void setComponentsVisibility(int index, bool visible)
	{
		NGUITools.SetActive(m_energy[index].gameObject, visible);
	}

	public void setActivePointTween(int index, bool active)
	{
		UITweener[] tweens = m_energy[index].GetComponentsInChildren<UITweener>(true);
		foreach (UITweener tween in tweens)
		{
			if (active)
			{
				tween.Reset();
				tween.Play(true);
			}
			tween.enabled = active;
		}
	}
}
