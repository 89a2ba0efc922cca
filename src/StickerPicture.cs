using UnityEngine;

// one of the nine cells of an album page: the page's picture, shown through the cell's panel once
// its sticker is on
public class StickerPicture : MonoBehaviour
{
	public GameObject		m_button;
	public UIPanel			m_stickerPanel;
	public UITexture		m_stickerTexture;
	public UILabel			m_stickerNumberLabel;
	public UISprite			m_pasteGlyph;
	public UILabel			m_pasteLabel;
	public UISprite			m_swapGlyph;
	public UILabel			m_swapLabel;
	public ParticleSystem	m_particles;

	[HideInInspector]
	public int				m_stickerNumber;
}
