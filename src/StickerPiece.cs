using UnityEngine;

// a sticker of the player's list (or of a pack, or of a swap): a cell of its page's thumb
public class StickerPiece : MonoBehaviour
{
	// a thumb holds its page's 3x3 stickers
	private const float		m_uvSize = 1.0f / 3.0f;

	public GameObject		m_button;
	public UITexture		m_stickerPicture;
	public UILabel			m_stickerNumberLabel;
	public UILabel			m_stickerCounter;
	public UISprite			m_stickerCounterBG;
	public UISprite			m_pasteGlyph;
	public UITexture		m_fbPortrait;

	[HideInInspector]
	public int				m_stickerNumber;

	/// <summary>
	/// x, y are the corner of the sticker's cell in the thumb, in UV.
	/// </summary>
	public void UpdateUV(float x, float y)
	{
		m_stickerPicture.uvRect = new Rect(x, y, m_uvSize, m_uvSize);
	}
}
