/*
 * Editor tool that gathers the child UIButtons whose hover colour is exactly white and stores them
 * in m_buttons, replacing any earlier result.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetAllButtons : MonoBehaviour
{
    public UIButton[] m_buttons;
    public bool m_includeInactive = true;

    // Collect all buttons in the children
    [ContextMenu("Collect Buttons")]
    public void CollectButtons()
    {
        UIButton[] foundButtons = base.GetComponentsInChildren<UIButton>(m_includeInactive);
        List<UIButton> newButtons = new List<UIButton>();

        foreach (var button in foundButtons)
        {
            // Exact colour equality is required, so a hover colour that differs in any channel,
            // alpha included, is excluded.
            if (button.hover == Color.white)
            {
                newButtons.Add(button);
            }
        }

        m_buttons = newButtons.ToArray();
    }
}
