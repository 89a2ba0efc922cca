/*
 * Store singleton that switches store pages and keeps per-suit item counts. The counts live in
 * PlayerPrefs under the gadget name plus "Count". Other panels register callbacks that run
 * whenever ButtonStoreBack closes the store. On first start, a PlayerPrefs flag gates a one-time
 * grant of suit counts.
 */
using UnityEngine;
using System;

public class UIStoreManager : MonoBehaviour
{
    public delegate void Call();
    public GameObject storePanel;
    public GameObject[] m_pages;
    public GameObject[] m_Tabs;
    public static UIStoreManager instance = null;

    public static bool isUIStoreOpened = false;

    /// <summary>
    /// Multicast delegate. Registering the same method twice makes it run twice per close, and each
    /// registration needs a matching removal.
    /// </summary>
    public Call objCall;


    public void registerObjCall(Call method)
    {
        objCall += method;
    }

    public void deRegisterObjCall(Call method)
    {
        objCall -= method;
    }

    public void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The store survives scene loads, so instance stays valid across levels.
        DontDestroyOnLoad(gameObject);
        if (!HasGetReparation)
        {
            ReparateOldCustomer();
        }
    }

    void LateUpdate()
    {
        // Escape runs ButtonStoreBack whether or not the store is open, so the registered
        // callbacks fire as well.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonStoreBack();
        }
    }


    public void Show(StoreType type)
    {
        if (!storePanel.activeSelf)
        {
            storePanel.SetActive(true);
        }

        isUIStoreOpened = true;

        Refresh(type);
    }

    void Refresh(StoreType type)
    {
        int index = (int)type;
        // m_pages and m_Tabs need at least one entry per StoreType name. The selected page is
        // shown and its tab hidden, and the reverse for all others.
        for (int i = 0; i < Enum.GetNames(typeof(StoreType)).Length; ++i)
        {
            m_pages[i].SetActive(i == index);
            m_Tabs[i].SetActive(i != index);
        }
    }

    public void ButtonStoreTab(GameObject obj)
    {
        // The last two characters of the clicked object's name give the store type, so a name
        // ending in "01" selects type 1. Shorter names or non-digits throw.
        Refresh((StoreType)int.Parse(obj.name.Substring(obj.name.Length - 2, 2)));
    }

    public void ButtonStoreBack()
    {
        storePanel.SetActive(false);

        isUIStoreOpened = false;

        if (objCall != null)
        {
            objCall();
        }
    }

    public void ReparateOldCustomer()
    {
        // Gadget 0 is skipped. Gadgets 1 and 2 get 66 when level 1 is unlocked, otherwise 10.
        // Every other gadget gets 999 only if its suit is not locked.
        for (int i = 1; i < Enum.GetNames(typeof(Gadget)).Length; i++)
        {
            if (i == 1 || i == 2)
            {
                if (g_SaveData.m_curPlayer.GetLevel(1).IsUnlocked())
                {
                    AddSuitCount((Gadget)i, 66);
                }
                else
                {
                    AddSuitCount((Gadget)i, 10);
                }
            }
            else
            {
                if (g_SaveData.m_curPlayer.GetSuitType(i) != SuitType.Locked)
                {
                    AddSuitCount((Gadget)i, 999);
                }
            }
        }
        // The flag is saved after the grants, so Start skips this grant from then on.
        HasGetReparation = true;
    }

    public bool HasGetReparation
    {
        get
        {
            return PlayerPrefs.GetInt("HasGetReparation", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("HasGetReparation", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }


    public void AddSuitCount(Gadget gadget, int count)
    {
        // Adds to the stored value rather than replacing it, and saves immediately. For example, 5
        // plus 10 stores 15.
        PlayerPrefs.SetInt(gadget.ToString() + "Count", GetSuitCount(gadget) + count);
        PlayerPrefs.Save();
    }

    public int GetSuitCount(Gadget gadget)
    {
        return PlayerPrefs.GetInt(gadget.ToString() + "Count", 0);
    }
}
