/*
 * Lists the atlas sprites that no UISprite under this object references. It stores their names in
 * m_unusedSprites and logs them one per line. Nothing happens when no atlas is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite Uses prints info on usability for sprites in an atlas. Put in an object with sprites.
/// </summary>
public class SpriteUses : MonoBehaviour
{
	public UIAtlas m_atlas;
	public string[] m_unusedSprites;
	private UISprite[] m_spritesTemp;
    public bool m_includeDisabled = true;

	[ContextMenu("List Atlas Usability")]
	public void ListAtlasUsability()
	{
		if (m_atlas != null)
		{
			m_spritesTemp = base.GetComponentsInChildren<UISprite>(m_includeDisabled);
			List<string> list = new List<string>();
			bool usesSprite = false;
			string allUnusedSprites = string.Empty;
			foreach (UIAtlas.Sprite sprite in m_atlas.spriteList)
			{
				usesSprite = false;
				foreach (UISprite UISprite in m_spritesTemp)
				{
					// A comparison result of zero means the names are equal, so the sprite counts
					// as used.
					if (string.Compare(UISprite.spriteName, sprite.name) == 0)
					{
						usesSprite = true;
					}
				}
				if (!usesSprite)
				{
					list.Add(sprite.name);
					// The log text uses CRLF line endings, one unused sprite name per line.
					allUnusedSprites += sprite.name + "\r\n";
				}
			}
			m_unusedSprites = list.ToArray();
			Console.Log(allUnusedSprites);
		}
	}
}
