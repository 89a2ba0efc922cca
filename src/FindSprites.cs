/*
 * Editor tool that collects child UISprites whose sprite name exactly equals m_spriteName. An
 * empty search string is rejected with an error. The previous results are cleared before each
 * search.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindSprites : MonoBehaviour
{
    private UISprite[] m_sprites;
    public List<UISprite> m_spriteList;

    public string m_spriteName = string.Empty;
    public bool m_includeInactive = true;

    [ContextMenu("Find Sprites")]
    public void callFindSprites()
    {
        if (m_spriteName == string.Empty)
        {
            Console.LogError("Invalid search string");
            return;
        }

        m_sprites = gameObject.GetComponentsInChildren<UISprite>(m_includeInactive);
        m_spriteList.Clear();

        foreach (UISprite obj in m_sprites)
        {
            if (obj.spriteName == m_spriteName)
            {
                m_spriteList.Add(obj);
            }
        }
    }
}
