// Stands in for NGUI's UIFont and UIAtlas: the font and sprite-sheet prefabs that labels and sprites name; only their lists are kept.
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }
}

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "";
	}

	[SerializeField] List<Sprite> m_sprites = new List<Sprite>();

	public List<Sprite> spriteList { get { return m_sprites; } set { m_sprites = value ?? new List<Sprite>(); } }
}
