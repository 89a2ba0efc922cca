/*
 * Editor tool that gathers every child UISprite whose sprite name exactly matches any entry in
 * m_spriteNames. The matches replace m_sprites, and ExportLog writes the search names and the
 * matches to the log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CheckSpriteUsage : MonoBehaviour
{
    public string[] m_spriteNames;
    public UISprite[] m_sprites;
    public bool m_includeInactive = true;

    [ContextMenu("Export data to log")]
    public void ExportLog()
    {
        string data = string.Empty;

        data += "CheckSpriteUsage.ExportLog(): " + name + "\n";

        data += "m_spriteNames:\n";
        foreach (string item in m_spriteNames)
        {
            data += "    " + item + "\n";
        }

        data += "m_spriteNames:\n";
        foreach (UISprite sprite in m_sprites)
        {
            data += "    " + sprite.name + ", " + sprite.spriteName + "\n";
        }

        Console.Log(data);
    }

    [ContextMenu("Collect sprites")]
    public void CollectSprites()
    {
        // With no names to search for, the previous m_sprites result is left untouched.
        if (m_spriteNames.Length < 1)
        {
            return;
        }

        UISprite[] sprites = base.GetComponentsInChildren<UISprite>(m_includeInactive);
        List<UISprite> newSprites = new List<UISprite>();

        bool included = false;
        foreach (UISprite sprite in sprites)
        {
            included = false;
            // The flag only records whether any name matched, so a sprite listed under several
            // names is still added once.
            foreach (string spriteName in m_spriteNames)
            {
                if (sprite.spriteName == spriteName)
                {
                    included = true;
                }
            }

            if (included)
            {
                newSprites.Add(sprite);
            }
        }

        m_sprites = newSprites.ToArray();
    }
}
