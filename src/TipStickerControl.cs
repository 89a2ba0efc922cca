/*
 * Tip that shows a sticker amount picked from a fixed table by index.
 */
using UnityEngine;

public class TipStickerControl : TipControl
{
    public UILabel stickerCountLabel;

    int[] diamondsCount = new int[] { 4, 10, 20, 50 };

    /// <summary>
    /// The index must be 0 to 3; any other value throws.
    /// </summary>
    public void SetCount(int index)
    {
        stickerCountLabel.text = diamondsCount[index].ToString();
    }
}
