/*
 * Editor tool that collects child sprites whose sprite name contains a substring and keeps a
 * parallel array of their sprite names. An empty search string matches every sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetSpritesBySpritename : MonoBehaviour
{
    public string m_SearchString;
    public UISprite[] m_sprites;
    public string[] m_contents;
    private UISprite[] m_spritesTemp;
    public bool m_includeDisabled = true;

	// Collect Sprites
	[ContextMenu("Collect Sprites")]
	public void CollectSprites() {
        m_spritesTemp = base.GetComponentsInChildren<UISprite>(m_includeDisabled);
        List<UISprite> sprites = new List<UISprite>();
        for (int i = 0; i < m_spritesTemp.Length; i++)
        {
            if (m_spritesTemp[i].spriteName.Contains(m_SearchString) || string.IsNullOrEmpty(m_SearchString))
				sprites.Add (m_spritesTemp [i]);
		}
		m_sprites = sprites.ToArray ();
        // m_contents[i] always holds the sprite name of m_sprites[i], so the inspector shows what
        // each collected sprite displays.
        m_contents = new string[m_sprites.Length];
        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_contents[i] = m_sprites[i].spriteName;
        }
	}
}
