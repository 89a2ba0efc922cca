/*
 * Tip that shows a diamond amount picked from a fixed table by index.
 */
using UnityEngine;

public class TipDiamondControl : TipControl
{
    public UILabel diamondCountLabel;

    int[] diamondsCount = new int[] { 20, 70, 150, 250, 392 };

    /// <summary>
    /// The index must be 0 to 4; any other value throws.
    /// </summary>
    public void SetCount(int index)
    {
        diamondCountLabel.text = diamondsCount[index].ToString();
    }
}
