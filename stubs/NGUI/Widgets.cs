// Stands in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture): they hold what they show and draw nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color m_color = Color.white;
	int m_changes;

	public Color color { get { return m_color; } set { if (m_color != value) { m_color = value; MarkAsChanged(); } } }
	public float alpha { get { return m_color.a; } set { Color c = m_color; c.a = Mathf.Clamp01(value); color = c; } }
	/// <summary>
	/// MarkAsChanged only counts changes in this stub, and nothing reads the count; in NGUI it
	/// flags the widget so that the panel responsible for it rebuilds its geometry.
	/// </summary>
	public void MarkAsChanged() { m_changes++; }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] string m_text = "";
	[SerializeField] UIFont m_font;
	[SerializeField] int m_lineWidth;
	[SerializeField] bool m_shrinkToFit;
	[SerializeField] bool m_supportEncoding = true;
	[SerializeField] UIFont.SymbolStyle m_symbolStyle = UIFont.SymbolStyle.Uncolored;
	[SerializeField] Effect m_effectStyle = Effect.None;
	[SerializeField] Color m_effectColor = Color.black;

	public string text { get { return m_text; } set { string v = value ?? ""; if (m_text != v) { m_text = v; MarkAsChanged(); } } }
	public UIFont font { get { return m_font; } set { m_font = value; MarkAsChanged(); } }
	public int lineWidth { get { return m_lineWidth; } set { m_lineWidth = value; MarkAsChanged(); } }
	public bool shrinkToFit { get { return m_shrinkToFit; } set { m_shrinkToFit = value; MarkAsChanged(); } }
	public bool supportEncoding { get { return m_supportEncoding; } set { m_supportEncoding = value; MarkAsChanged(); } }
	public UIFont.SymbolStyle symbolStyle { get { return m_symbolStyle; } set { m_symbolStyle = value; MarkAsChanged(); } }
	public Effect effectStyle { get { return m_effectStyle; } set { m_effectStyle = value; MarkAsChanged(); } }
	public Color effectColor { get { return m_effectColor; } set { m_effectColor = value; MarkAsChanged(); } }
}

public class UISprite : UIWidget
{
	[SerializeField] string m_spriteName = "";
	[SerializeField] float m_fillAmount = 1f;

	public string spriteName { get { return m_spriteName; } set { string v = value ?? ""; if (m_spriteName != v) { m_spriteName = v; MarkAsChanged(); } } }
	public float fillAmount { get { return m_fillAmount; } set { float v = Mathf.Clamp01(value); if (m_fillAmount != v) { m_fillAmount = v; MarkAsChanged(); } } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture m_mainTexture;
	[SerializeField] Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return m_mainTexture; } set { m_mainTexture = value; MarkAsChanged(); } }
	public Rect uvRect { get { return m_uvRect; } set { m_uvRect = value; MarkAsChanged(); } }
}
