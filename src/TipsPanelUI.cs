/*
 * Spawns tip prefabs under a shared parent and initialises each by type. The static instance is
 * set in Start, so ShowTip is reachable through it only after that.
 */
using UnityEngine;

public class TipsPanelUI : MonoBehaviour
{
    public static TipsPanelUI instance;

    public Transform[] prefabs;
    public Transform parent;

    void Start()
    {
        instance = this;
    }

    public void ShowTip(TipType type, int index = 0)
    {
        Transform prefab = null;
        // The prefabs array is indexed by the TipType value, so its order must follow the enum.
        prefab = prefabs[(int)type];
        Transform obj = Instantiate(prefab) as Transform;

        // Reparenting first, then resetting the local transform, places the tip exactly at the
        // parent's origin with unit scale.
        obj.parent = parent;
        obj.localPosition = Vector3.zero;
        obj.localRotation = Quaternion.Euler(0f, 0f, 0f);
        obj.localScale = Vector3.one;

        // Each listed type calls its own setup. Other types are shown without extra setup.
        if (type == TipType.tipSuit)
        {
            obj.GetComponent<TipSuitControl>().SetTexture(index);
        }
        else if (type == TipType.tipDiamond)
        {
            obj.GetComponent<TipDiamondControl>().SetCount(index);
        }
        else if (type == TipType.tipCost)
        {
            obj.GetComponent<TipCostControl>().Refresh();
        }
        else if (type == TipType.tipSticker)
        {
            obj.GetComponent<TipStickerControl>().SetCount(index);
        }
    }
}
