/*
 * Shows one friend entry whose name, place, XP and level are set once through SetPlayerSaveData.
 * Update finds the parent UIPanel first. On later frames it refreshes the portrait only while the
 * entry is visible and GetFacebook().IsConnected() is true for the current player, showing the
 * loading effect until a picture texture exists.
 */
using UnityEngine;

public class UITopFriend : MonoBehaviour
{
	public UILabel m_name;
	public UITexture m_portrait;
	public UILabel m_place;
	public UILabel m_xp;
	public UILabel m_level;
	public UIWidget m_uiWidget;
	public GameObject m_loadingFX;
	[HideInInspector]
	public PlayerSaveData m_psd;
	
	private UIPanel m_uiPanel;

	void Update()
	{
		if (m_uiPanel != null)
		{
			bool inView = m_uiPanel.IsVisible(m_uiWidget);
			if (inView && g_SaveData.m_curPlayer.GetFacebook().IsConnected())
			{
				m_portrait.mainTexture = (m_psd != null) ? m_psd.GetFacebook().GetPictureTex2D() : null;
                NGUITools.SetActive(m_portrait.gameObject, m_portrait.mainTexture != null);
                if (m_loadingFX != null)
                {
                    NGUITools.SetActive(m_loadingFX, m_portrait.mainTexture == null);
                }
			}
		}
		else
		{
			m_uiPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		}
	}

	public void SetPlayerSaveData(PlayerSaveData psd, string place, string xp, string level)
	{
		m_psd = psd;

		m_name.text = m_psd.GetFacebook().GetName();
		m_place.text = place;
		m_xp.text = xp;
		m_level.text = level;
	}
}
