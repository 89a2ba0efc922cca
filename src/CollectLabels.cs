/*
 * Editor tool that filters child UILabels by optional criteria and then bulk-edits the matches.
 * Each "Consider" flag turns on one filter, and a label is collected only if every enabled filter
 * matches. The Set commands then apply the "Set values" fields to whatever the last collect
 * gathered, so Collect must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectLabels : MonoBehaviour
{
    /// <summary>
    /// The order arguments control how the inspector stacks the spacing and header above this
    /// group.
    /// </summary>
    [Header("Search values:", order = 1), Space(10, order = 2), Space(10, order = 0)]
    public bool m_labelFontConsider = false;
    public UIFont m_labelFont;
    public bool m_labelShrinkToFitConsider = false;
    public bool m_labelShrinkToFit = false;
    public bool m_labelSymbolStyleConsider = false;
    public UIFont.SymbolStyle m_labelSymbolStyle = UIFont.SymbolStyle.Colored;
    public bool m_labelSupportEncodingConsider = false;
    public bool m_labelSupportEncoding = false;

    [Space(10, order = 3), Space(10,order=5), Header("Set values:", order = 4)]
    public bool m_setToShrinkToFit = false;
    public UIFont.SymbolStyle m_setToSymbolStyle = UIFont.SymbolStyle.Colored;
    public bool m_setToSupportEncoding = false;

    private UILabel[] m_labels;
    public List<UILabel> m_labelList;
    public bool m_includeInactive = true;

    [ContextMenu("Collect Labels")]
    public void CollectSprites()
    {
        m_labelList = new List<UILabel>();

        m_labelList.Clear();

        m_labels = gameObject.GetComponentsInChildren<UILabel>(m_includeInactive);

        bool collectOk = true;
        foreach (UILabel lab in m_labels)
        {
            // With no filter enabled, every label passes and is collected.
            collectOk = true;

            if (m_labelSupportEncodingConsider)
            {
                collectOk &= (lab.supportEncoding == m_labelSupportEncoding);
            }
            if (m_labelShrinkToFitConsider)
            {
                collectOk &= (m_labelShrinkToFit == lab.shrinkToFit);
            }
            // The font filter is skipped when no font is assigned, even if its flag is set.
            if (m_labelFontConsider && m_labelFont)
            {
                collectOk &= Object.Equals(lab.font, m_labelFont);
            }
            if(m_labelSymbolStyleConsider)
            {
                collectOk &= (lab.symbolStyle == m_labelSymbolStyle);
            }

            if (collectOk)
            {
                m_labelList.Add(lab);
            }
        }

        ExportLog();
    }
    
    public void ExportLog()
    {
        string data = "CollectLabels: \n";
        foreach (UILabel item in m_labelList)
        {
            // Each name is followed by a newline and indentation, so all entries after the first
            // appear indented in the log.
            data += item.name + "\n    ";
        }
        Console.Log(data);
    }

    [ContextMenu("Set: Symbol Style")]
    public void SetSymbolStyle()
    {
        // Counts the labels changed so the log reports how many were touched. An empty list
        // reports 0.
        int i = 0;
        foreach (UILabel lab in m_labelList)
        {
            lab.symbolStyle = m_setToSymbolStyle;
            i++;
        }
        Console.Log("CollectLabels::SetSymbolStyle: " + i + " labels set;");
    }

    [ContextMenu("Set: Shrink To Fit")]
    public void SetShrinkToFit()
    {
        int i = 0;
        foreach (UILabel lab in m_labelList)
        {
            lab.shrinkToFit = m_setToShrinkToFit;
            i++;
        }
        Console.Log("CollectLabels::SetShrinkToFit: " + i + " labels set;");
    }

    [ContextMenu("Set: Support Encoding")]
    public void SetSupportEncoding()
    {
        int i = 0;
        foreach (UILabel lab in m_labelList)
        {
            lab.supportEncoding = m_setToSupportEncoding;
            i++;
        }
        Console.Log("CollectLabels::SetSupportEncoding: " + i + " labels set;");
    }
}
