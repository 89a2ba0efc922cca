/*
 * Tip that shows a suit picture by index, with an offset marker that switches to a one-item
 * variant.
 */
using UnityEngine;

public class TipSuitControl : TipControl
{
    public Texture2D[] textures;
    public UITexture texture;
    public GameObject sticker;
    public UILabel suitCoutLabel;

    public void SetTexture(int index)
    {
        // Indices above 100 hide the sticker, set the count label to 1, and drop the offset, so
        // 103 shows texture 3.
        if (index > 100)
        {
            sticker.SetActive(false);
            index -= 100;
            suitCoutLabel.text = 1 + string.Empty;
        }

        texture.mainTexture = textures[index];
    }
}
