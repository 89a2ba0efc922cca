/*
 * Editor tool that lists every LoadingSprite under this object, inactive ones included, into a
 * fresh inspector list each time it runs.
 */
using System.Collections.Generic;

using UnityEngine;

public class FindLoadingSprites : MonoBehaviour
{
    LoadingSprite[] m_loading;
    public List<LoadingSprite> m_list;

    [ContextMenu("Find LoadingSprite")]
    public void find()
    {
        m_list = new List<LoadingSprite>();
        foreach(LoadingSprite obj in gameObject.GetComponentsInChildren<LoadingSprite>(true))
        {
            m_list.Add(obj);
        }
    }
}
