using UnityEngine;

// a friend's swap offer in the album: the friend's sticker (first piece of the grid) for one of mine
public class SwapTab : MonoBehaviour
{
	public UIGrid		m_grid;

	[HideInInspector]
	public string		m_friendId;
	[HideInInspector]
	public int			m_friendStickerNum;
	[HideInInspector]
	public int			m_myStickerNum;
}
