/*
 * Editor tool that finds every UILabel under this object that uses a chosen UIFont and logs their
 * names. The search aborts with an error when no font is assigned. The previous results are
 * cleared before each search.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckFontUsage : MonoBehaviour
{
    public UIFont m_font;

    private UILabel[] m_labels;

    public List<UILabel> m_labelList;
    public bool m_includeInactive = true;

    public void ExportLog()
    {
        string data = string.Empty;
        foreach (UILabel item in m_labelList)
        {
            data += item.name + "\n";
        }

        Console.Log(data);
    }

    [ContextMenu("Collect Labels by Font")]
    public void CollectSprites()
    {
        if (!m_font)
        {
            Console.LogError("No font is set in " + name);
            return;
        }

        m_labelList.Clear();

        m_labels = gameObject.GetComponentsInChildren<UILabel>(m_includeInactive);

        foreach (UILabel item in m_labels)
        {
            // A label matches only if its font is the same UIFont reference that is assigned to
            // this component.
            if (object.Equals(item.font, m_font))
            {
                m_labelList.Add(item);
            }
        }

        ExportLog();


    }
}
