/*
 * Shows a player's Facebook picture on a widget, but only while m_enable is set and the widget is
 * visible in its parent panel. The first enabled frame only finds that panel. After that, each
 * visible frame recopies the texture from m_psd. It then shows either the portrait or the loading
 * effect, depending on whether a texture exists.
 */
using UnityEngine;

public class UIFBPortrait : MonoBehaviour {
    [HideInInspector]
    public PlayerSaveData m_psd = null; // Can be null
    public UIWidget m_uiWidget;
    private UIPanel m_uiPanel;
    public UITexture m_fbPortrait;
    public GameObject m_loadingFX;
    [HideInInspector]
    public bool m_enable;

    void Update()
    {
        if (m_enable)
        {
            if (m_uiPanel != null)
            {
                bool isVisible = m_uiPanel.IsVisible(m_uiWidget);
                if (isVisible)
                {
                    
                    // A null m_psd clears the texture, which hides the portrait and shows the
                    // loading effect.
                    m_fbPortrait.mainTexture = (m_psd != null ? m_psd.GetFacebook().GetPictureTex2D() : null);
                    NGUITools.SetActive(m_fbPortrait.gameObject, (m_fbPortrait.mainTexture != null));
                    if (m_loadingFX != null)
                        NGUITools.SetActive(m_loadingFX, (m_fbPortrait.mainTexture == null));
                }
            }
            else
            {
                m_uiPanel =  NGUITools.FindInParents<UIPanel>(gameObject);
            
            }
        }
    }
}
