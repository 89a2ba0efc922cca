using UnityEngine;

// the looks of the endless rounds: each round (and each restart) takes the next one
public class WorldEndlessRenderSettings : MonoBehaviour
{
	[System.Serializable]
	public class RenderSetting
	{
		public Texture[]	m_backgroundTextures;
	}

	public static WorldEndlessRenderSettings	m_instance = null;

	// static so the choice carries across the reload of the endless scene
	private static int		m_renderSettingsIndex = 0;

	public RenderSetting[]	m_renderSettings;

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	public static void NextRenderSettingsIndex()
	{
		++m_renderSettingsIndex;

		if (m_instance != null && m_instance.m_renderSettings.Length > 0)
		{
			m_renderSettingsIndex %= m_instance.m_renderSettings.Length;
		}
	}

	public Texture[] GetBackgroundTextures()
	{
		// The index may have been advanced while no instance was loaded.
		m_renderSettingsIndex %= m_renderSettings.Length;

		return m_renderSettings[m_renderSettingsIndex].m_backgroundTextures;
	}
}
