/*
 * Tip that shows the icon of the gadget currently held in g_Globals. The gadget object is hidden
 * for gadget 0 or on exclusive levels.
 */
using UnityEngine;

public class TipCostControl : TipControl
{
    public Texture2D[] textures;
    public UITexture texture;
    public GameObject gadget;

    public void Refresh()
    {
        bool isExclusiveLevel = g_AllLevels.GetSelLevel().IsExclusiveLevel();
        int suitIndex = (int)g_Globals.m_gadget;
        if (suitIndex == 0 || isExclusiveLevel)
        {
            gadget.SetActive(false);
        }
        else
        {
            // The textures array is indexed by the gadget's integer value.
            texture.mainTexture = textures[suitIndex];
        }
    }
}
