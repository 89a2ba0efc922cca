/*
 * Shows one ranking row. Name, place, score and an optional suit image are set once through
 * SetPlayerSaveData. Update first locates the parent UIPanel. On later frames it refreshes the
 * portrait only while the row's widget is visible, showing the loading effect until a picture
 * texture exists.
 */
using UnityEngine;

public class UIRankingPlayer : MonoBehaviour
{
	public UILabel m_name;
	public UITexture m_portrait;
	public UILabel m_place;
	public UILabel m_score;
	public UITexture m_suit;
	public UIWidget m_uiWidget;
	public GameObject m_loadingFX;
	[HideInInspector]
	public PlayerSaveData m_psd;

	private UIPanel m_uiPanel;
	private Texture m_defaultPicture;

	void Start()
	{
		m_defaultPicture = m_portrait.mainTexture;
	}

	void Update()
	{
		if (m_uiPanel != null)
		{
			bool inView = m_uiPanel.IsVisible(m_uiWidget);
			if (inView)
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

	public void SetPlayerSaveData(PlayerSaveData psd, string place, string score, Texture2D suit)
    {
		m_defaultPicture = m_portrait.mainTexture;

		m_psd = psd;
        // m_psd must be non-null here, although Update handles a null m_psd.
        m_name.text = m_psd.GetFacebook().GetName();
        m_place.text = place;
        m_score.text = score;
		
		if (suit != null)
		{
			m_suit.mainTexture = suit;
		    NGUITools.SetActive(m_suit.gameObject, true);
		}
		else
		{
	        NGUITools.SetActive(m_suit.gameObject, false);
		}
	}
}
