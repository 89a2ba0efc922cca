/*
 * Editor context-menu tool that counts how often each sprite of an atlas is used by UISprites
 * under this object. Both collectors walk every atlas sprite and compare its name against every
 * child sprite. They append results to usageList without clearing it, so ClearSprites must be run
 * first to avoid duplicate rows. ExportLog prints the list as tab-separated name/count lines.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Serializable so each row shows up in the inspector list.
/// </summary>
[Serializable]
public class SpriteUsage
{
    public string spriteName;
    public int count;
}


public class CheckAtlasUsage : MonoBehaviour
{
    public UIAtlas atlas;

    private UISprite[] sprites;
    public List<SpriteUsage> usageList;
    public bool m_includeInactive = true;

    [ContextMenu("Clear sprites")]
    public void ClearSprites()
    {
        usageList = new List<SpriteUsage>();
    }

    [ContextMenu("Export data to log")]
    public void ExportLog()
    {
        string data = string.Empty;
        foreach (SpriteUsage item in usageList)
        {
            // Produces one "name<TAB>count" line per entry. An empty list logs an empty string.
            data += item.spriteName + "\t" + item.count.ToString() + "\n";
        }

        Console.Log(data);
    }

    [ContextMenu("Collect sprite usage")]
    public void CollectSprites()
    {
        sprites = gameObject.GetComponentsInChildren<UISprite>(m_includeInactive);

        SpriteUsage data;

        // The count relies on exact, case-sensitive sprite name matches. For example, an atlas
        // sprite used by three child UISprites yields count 3.
        foreach (UIAtlas.Sprite item in atlas.spriteList)
        {
            data = new SpriteUsage();
            data.spriteName = item.name;
            foreach (UISprite sprite in sprites)
            {
                if (sprite.spriteName == data.spriteName)
                {
                    data.count++;
                }
            }

            usageList.Add(data);
        }
    }

    [ContextMenu("Collect ununsed sprites")]
    public void CollectUnusedSprites()
    {
        sprites = gameObject.GetComponentsInChildren<UISprite>(m_includeInactive);

        SpriteUsage data;

        foreach (UIAtlas.Sprite item in atlas.spriteList)
        {
            data = new SpriteUsage();
            data.spriteName = item.name;
            foreach (UISprite sprite in sprites)
            {
                if (sprite.spriteName == data.spriteName)
                {
                    data.count++;
                }
            }

            // Only atlas sprites that no child references are kept here, each with a count of
            // zero.
            if (data.count == 0)
            {
                usageList.Add(data);
            }
        }
    }
}
