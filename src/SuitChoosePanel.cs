/*
 * Drives the suit selection screen. The static suitIndex selects a suit here and is read by other
 * panels. OnEnable registers Refresh with the store and the SDK so that closing the store or a
 * purchase callback redraws the screen; OnDisable removes both registrations. Refresh sets the
 * suit artwork, the descriptions, the upgrade controls, the suit count, the start button and the
 * prev/next arrows from suitIndex and the player's suit types. suitIndex changes through the arrow
 * buttons, the centring callback of the draggable grid, or is forced to the level's only allowed
 * suit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SuitChoosePanel : MonoBehaviour
{
    public UICenterOnChild m_challengeMapTextureCenter;
    public UIGrid m_challengeMapTextureGrid;
    /// <summary>
    /// Static, so the choice survives panel reloads and SuitGiftPanelUI can index its own arrays
    /// with it.
    /// </summary>
    public static int suitIndex = 0;

    public Texture2D[] upTextures;
    public Texture2D[] normalTextures;
    public UITexture[] textures;
    public Texture2D[] upIcons;
    public Texture2D[] normalIcons;
    public UITexture suitIcon;
    public UILabel desLabel;
    public UILabel suitCount;

    public GameObject preNextObj;
    public GameObject suitBar;
    public GameObject suitUpgrade;
    public GameObject startGameBtn;

    public GameObject achievementCount;
    public UILabel achievemenCountLabel;

    public UILabel normalLabel;
    public UILabel superLabel;

    public UILabel superHook;

    private bool gridCallEnable;

    public GameObject buttonAlbum;
    public GameObject buttonPre;
    public GameObject buttonNext;

    private void Awake()
    {
        gridCallEnable = false;
        // ChallengeTextureCallback ignores centring events until 0.2 s after Awake.
        StartCoroutine(SetGridCallEnable());
    }

    private IEnumerator SetGridCallEnable()
    {
        yield return new WaitForSeconds(0.2f);
        gridCallEnable = true;
    }

    private int GetExclusiveLevelSuitIndex()
    {
        LevelData level = g_AllLevels.GetSelLevel();
        // Uses the first allowed suit, so the level must list at least one.
        return (int)level.m_allowedSuits[0];
    }

    private void OnEnable()
    {
        UIStoreManager.instance.registerObjCall(Refresh);
        ExternalSDKTools.getInstance().registerObjCall(Refresh);
        LevelData level = g_AllLevels.GetSelLevel();
        if (g_AllLevels.GetSelLevel().IsExclusiveLevel() || level.m_allowedSuits.Length == 1)
        {
            suitIndex = GetExclusiveLevelSuitIndex();
        }

        // Both buttons are looked up by scene path only when they are not assigned, before
        // Refresh dereferences them.
        if (buttonPre == null || buttonNext == null)
        {
            buttonPre = GameObject.Find("SuitChoosePanel/Anchor_C/ButtonPreAndNext/ButtonPre");
            buttonNext = GameObject.Find("SuitChoosePanel/Anchor_C/ButtonPreAndNext/ButtonNext");
        }

        Refresh();

        if (g_AllLevels.GetSelLevel().IsExclusiveLevel() || level.m_allowedSuits.Length == 1)
        {
            // A horizontal drag scale of 0 stops the grid from being dragged when only one suit is
            // possible. A scale of 3 allows dragging again.
            m_challengeMapTextureGrid.transform.parent.GetComponent<UIDraggablePanel>().scale.x = 0;
            preNextObj.SetActive(false);
        }
        else
        {
            m_challengeMapTextureGrid.transform.parent.GetComponent<UIDraggablePanel>().scale.x = 3;
            preNextObj.SetActive(true);
        }

        // The badge shows only when there are unread achievements; for example, 2 unread shows
        // "2".
        int c = g_SaveData.m_curPlayer.GetAchievements().GetUnreadAchievementList().Count;
        if (c > 0)
        {
            achievementCount.SetActive(true);
            achievemenCountLabel.text = c.ToString();
        }
        else
        {
            achievementCount.SetActive(false);
        }

        buttonAlbum.SetActive(false);
    }

    private void OnDisable()
    {
        UIStoreManager.instance.deRegisterObjCall(Refresh);
        ExternalSDKTools.getInstance().deRegisterObjCall(Refresh);
    }

    public void Refresh()
    {
        for (int i = 0; i < textures.Length; ++i)
        {
            // Suit artwork arrays are indexed by suit number, so textures, upTextures and
            // normalTextures must all cover the same suits in the same order.
            textures[i].mainTexture = g_SaveData.m_curPlayer.GetSuitType(i) == SuitType.Super ? upTextures[i] : normalTextures[i];
        }

        // Grid children must be ordered by suit index, since child number suitIndex is centred.
        m_challengeMapTextureCenter.CenterOn(m_challengeMapTextureGrid.transform.GetChild(suitIndex));
        // Localization keys embed the Gadget enum name of the suit index, for example
        // "HelpSuit_Name_" + name + "_Desc".
        normalLabel.text = Localization.Localize("HelpSuit_Name_" + (Gadget)suitIndex + "_Desc");
        superLabel.text = Localization.Localize("HelpSuit_Name_Super_" + (Gadget)suitIndex + "_Desc");
        if (g_SaveData.m_curPlayer.GetSuitType(suitIndex) != SuitType.Super)
        {
            suitUpgrade.SetActive(true);
            superLabel.alpha = 0.39f;
            superHook.text = "[ffffff]√[-]";
            superHook.alpha = 0.28f;
        }
        else
        {
            suitUpgrade.SetActive(false);
            superLabel.alpha = 1f;
            superHook.text = "[ACF466]√[-]";
            superHook.alpha = 1f;
        }
        UIManager.instance.m_selSuit = suitIndex;

        // Suit 0 hides the bar with the icon and count. Other suits show the stored count from
        // UIStoreManager, or a fixed text on exclusive levels.
        if (suitIndex != 0)
        {
            suitBar.SetActive(true);
            suitIcon.mainTexture = g_SaveData.m_curPlayer.GetSuitType(suitIndex) == SuitType.Super ? upIcons[suitIndex] : normalIcons[suitIndex];
            suitCount.text = g_AllLevels.GetSelLevel().IsExclusiveLevel() ? "免费" : UIStoreManager.instance.GetSuitCount((Gadget)suitIndex) + "个";
        }
        else
        {
            suitBar.SetActive(false);
        }

        // The start button is clickable, labelled and coloured according to whether the current
        // suit is in the level's allowed list. A disallowed suit gets a grey background and a
        // different label.
        startGameBtn.GetComponent<BoxCollider>().enabled = CheckAvailable();
        startGameBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CheckAvailable() ? "开 始" : "本关不能使用";
        startGameBtn.transform.FindChild("Background").GetComponent<UISprite>().color = CheckAvailable() ? new Color(0.27f, 0.51f, 0.85f) : new Color(0.5f, 0.5f, 0.5f);

        // The previous arrow is hidden at suit 0 and the next arrow at the last texture index.
        buttonPre.SetActive(suitIndex > 0);
        buttonNext.SetActive(suitIndex < textures.Length - 1);
    }

    private bool CheckAvailable()
    {
        LevelData level = g_AllLevels.GetSelLevel();
        foreach (var suit in level.m_allowedSuits)
        {
            // Compares the suit enum's integer value with the selected index.
            if ((int)suit == suitIndex)
            {
                return true;
            }
        }

        return false;
    }

    private void ChallengeTextureCallback()
    {
        if (!gridCallEnable)
        {
            return;
        }

        // Reads the suit number from the centred object's name after the first underscore, so
        // "Suit_3" selects 3. Names without a numeric second segment throw.
        suitIndex = Convert.ToInt32(m_challengeMapTextureCenter.centeredObject.name.Split('_')[1]);
        Refresh();
    }

    private void SuitChangeStarted()
    {
    }

    public void ButtonSuitUpgrade()
    {
        // Closing the store later triggers Refresh through the registered store callback.
        UIStoreManager.instance.Show(StoreType.Upgrade);
    }

    public void ButtonNext()
    {
        if (suitIndex < textures.Length)
        {
            suitIndex++;
            Refresh();
        }
    }

    public void ButtonPre()
    {
        if (suitIndex > 0)
        {
            suitIndex--;
            Refresh();
        }
    }
}
