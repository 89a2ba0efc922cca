/*
 * Controls one suit card on a suit-selection screen: its art, title, tabs, colours and depth
 * depend on a card mode and on the suit's saved state. SetupCard is the entry point. It may hide
 * the card during story suit tutorials, refreshes the unlock and super flags, then calls
 * EnterCardMode, which resets the card and sets tabs and depth for Story, Endless or Upgrade mode.
 * RepositionPosZ either applies a depth at once or leaves Update to ease toward it. In Upgrade
 * mode, SuperUnlock swaps to the super art and, after a 0.2 second timer, moves the card back to
 * depth 0.
 */
using UnityEngine;

public class UISuitCard : MonoBehaviour
{
	public Color m_normalColor;
	public Color m_selectedColor;

	private Color m_normalBGSuperColor;
	
	public UISprite m_background;
	public UILabel m_title;
	public Transform m_blueTab;
	public UILabel m_blueTabText;
	public Transform m_greyTab;
	public UILabel m_greyTabText;

	public UIButton m_buttonSelect;
	public UISprite m_borderCard;
	public UISprite m_selectedSprite;
	public Transform m_superUnlockParticles;

	public UITexture m_suitTexture;
	public Texture2D m_suitNormal;
	public Texture2D m_suitSuper;
	private bool m_repositionZ;
	private float m_posZ;
	
    /// <summary>
    /// Added to the capped width in SuitTextureWidth to give the texture's localScale.x.
    /// </summary>
    public int m_suitTextureScreenOffsetH = -136;
    /// <summary>
    /// Caps the aspect-based width; a value of 0 or less removes the cap.
    /// </summary>
    public int m_maxScreenWidth = 1412;
    
	[HideInInspector]
	public UISuitCardMode m_mode;
	public SuitInfo m_info;
	[HideInInspector]
	public bool m_isUnlocked;
	[HideInInspector]
	public bool m_isSuper;
	[HideInInspector]
	public bool m_isSelected;

	
	/// <summary>
	/// Makes the first ResetColors call do nothing.
	/// </summary>
	private bool m_firstStart = true;
	
	/// <summary>
	/// Negative means idle. SuperUnlock sets it to 0.2, and UpdateCardMode counts it down in
	/// Upgrade mode only.
	/// </summary>
	private float m_superUnlockRepositionTimer = -1f;

	void Start()
	{
		// The suit index is the gadget's enum value; SetupCard recomputes this flag.
		m_isSuper = (g_SaveData.m_curPlayer.GetSuitType((int)m_info.m_gadget) == SuitType.Super);

		SuitTextureWidth();
		m_suitTexture.mainTexture = m_isSuper ? m_suitSuper : m_suitNormal;
		m_title.text = m_isSuper ? m_info.GetLocalizedSuperName() : m_info.GetLocalizedName();
	}

	void OnEnable()
    {
        SuitTextureWidth();
    }

    void Update()
	{
		float dt = Time.deltaTime;
		
		if (m_repositionZ)
		{
			Vector3 pos = transform.localPosition;
			// Eases z toward m_posZ at speed 20. InterpolReal caps dt at 1/30, so one step covers
			// at most 2/3 of the gap: from 0 toward -600 at 30 fps, the first frame reaches -400.
			pos.z = g_Misc.InterpolReal(pos.z, m_posZ, 20f, dt);
			transform.localPosition = pos;

			// Snaps the last half unit and stops easing; InterpolReal on its own snaps only within
			// 0.01.
			if (Mathf.Abs(m_posZ - pos.z) < 0.5f)
			{
				pos.z = m_posZ;
				transform.localPosition = pos;
				m_repositionZ = false;
			}

            SuitTextureWidth();
		}

		UpdateCardMode(dt);
	}

	void UpdateCardMode(float dt)
	{
		switch (m_mode)
		{
			case UISuitCardMode.Story:
			case UISuitCardMode.Endless:
				break;
			case UISuitCardMode.Upgrade:
				// When the timer first drops below zero, the card starts easing back to depth 0,
				// once.
				if (m_superUnlockRepositionTimer >= 0f)
				{
					m_superUnlockRepositionTimer -= dt;
					if (m_superUnlockRepositionTimer < 0f)
					{
						RepositionPosZ(0f, false);
					}
				}
				break;
		}
	}
	
	public void SetBorderCardColor(bool selected = false)
	{
		// Yellow marks the recommended suit and overrides the locked and selected colours.
		// suitIndex is one-based, so a suitIndex of 3 matches gadget value 2.
		if(UIManagerMain.m_SetRecommendData != null && (int)m_info.m_gadget == UIManagerMain.m_SetRecommendData.suitIndex - 1)
		{
			m_borderCard.color = Color.yellow;
		}
		else if((int)g_SaveData.m_game.GetSuitState((int)m_info.m_gadget) == (int)SuitState.Locked)
		{
			m_borderCard.color = Color.grey;
		}
		else
		{
			m_borderCard.color = selected ? Color.white : new Color(0.17f,0.50f,0.90f);
		}
	}

	void EnterCardMode(UISuitCardMode newMode)
	{
		// The border is reset before the old mode is left; leaving Endless mode calls
		// SelectSuit(false), which sets the border again.
		SetBorderCardColor(false);
		LeaveCardMode();

		m_mode = newMode;

		LocalizeCard();
		// Skipped on a card's first call, so the first mode entry keeps the button and background
		// colours as they were.
		ResetColors();
		switch (m_mode)
		{
			case UISuitCardMode.Story:
				
				NGUITools.SetActive(m_selectedSprite.gameObject, false);

				if (m_isUnlocked)
				{
					// Unlocked story cards jump straight to depth -600; locked cards jump to 0 and
					// have their button collider turned off.
					RepositionPosZ(-600, true);

					// True when either the game's suit state or the player's suit type is anything
					// other than Locked.
					bool showNew = ((int)g_SaveData.m_game.GetSuitState((int)m_info.m_gadget) != (int)SuitState.Locked ||
									g_SaveData.m_curPlayer.GetSuitType((int)m_info.m_gadget) != SuitType.Locked);
					if (!showNew && !g_AllLevels.GetSelLevel().IsExclusiveLevel())
					{
						NGUITools.SetActive(m_greyTab.gameObject, false);
						NGUITools.SetActive(m_blueTab.gameObject, false);
					}
					else
					{
						m_blueTabText.text = Localization.Localize("Suits_Card_New");
						if (g_AllLevels.GetSelLevel().IsExclusiveLevel())
						{
							m_blueTabText.text = Localization.Localize("Suits_Card_Freepass");
						}
						// The blue tab stays only for an UnlockedNew gadget with a zero challenge
						// count under its enum name plus Normal or Super (for example
						// "ArrowSuper"). Otherwise it shows only on exclusive levels, where its
						// text reads freepass.
						bool notUsedInChallenge = false;
						if((int)m_info.m_gadget != (int)Gadget.None && g_SaveData.m_game.GetSuitState((int)m_info.m_gadget) == SuitState.UnlockedNew)
						{
							if(m_isSuper)
							{
								notUsedInChallenge = ChallengeManager._instance.GetChallengeSuitUsedCount(m_info.m_gadget + "Super") == 0;
							}
							else
							{
								notUsedInChallenge = ChallengeManager._instance.GetChallengeSuitUsedCount(m_info.m_gadget + "Normal") == 0;
							}
						}
						if(notUsedInChallenge)
						{
							NGUITools.SetActive(m_greyTab.gameObject, false);
							NGUITools.SetActive(m_blueTab.gameObject, true);
						}
						else
						{
							NGUITools.SetActive(m_greyTab.gameObject, false);
							NGUITools.SetActive(m_blueTab.gameObject, g_AllLevels.GetSelLevel().IsExclusiveLevel());
						}
					}
				}
				else
				{
					RepositionPosZ(0f, true);

					NGUITools.SetActive(m_greyTab.gameObject, true);
					NGUITools.SetActive(m_blueTab.gameObject, false);
					m_buttonSelect.collider.enabled = false;
				}
				break;
			case UISuitCardMode.Endless:
				// Endless cards always ease to -600 and take their selected look from the player's
				// saved selection.
				RepositionPosZ(-600f, false);
				NGUITools.SetActive(m_greyTab.gameObject, false);

				SelectSuit(g_SaveData.m_curPlayer.IsSuitSelected((int)m_info.m_gadget));
				break;
			case UISuitCardMode.Upgrade:
				NGUITools.SetActive(m_greyTab.gameObject, false);

				// Skipped while a super-unlock timer is pending, so the move back to 0 is not
				// replaced.
				if (m_superUnlockRepositionTimer < 0f)
				{
					bool showNew = (m_info.m_gadget != 0 && g_SaveData.m_game.GetSuitState((int)m_info.m_gadget) == SuitState.UnlockedNew);
					m_blueTabText.text = Localization.Localize("Suits_Card_New");
					NGUITools.SetActive(m_blueTab.gameObject, showNew);
					
					// Super suits sit at depth 0, normal suits at -600.
					if (m_isSuper)
					{
						RepositionPosZ(0f, false);
					}
					else
					{
						RepositionPosZ(-600f, false);
					}
				}
				break;
		}
	}

	void LeaveCardMode()
	{
		switch (m_mode)
		{
			case UISuitCardMode.Story:
				break;
			case UISuitCardMode.Endless:
				// Clears only the selected look; the saved selection is not changed.
				SelectSuit(false);
				break;
			case UISuitCardMode.Upgrade:
				break;
		}
	}


	public void SuitTextureWidth()
    {
        // Width is 2048 scaled by the screen aspect: a 1920×1080 screen gives 3640, which the
        // default cap lowers to 1412; the -136 offset then makes localScale.x equal 1276.
        int new_width = (int)(2048f * Screen.width/Screen.height);

        if (m_maxScreenWidth > 0)
        {
            new_width = Mathf.Min(new_width, m_maxScreenWidth);
        }

        m_suitTexture.transform.localScale = new Vector3(new_width + m_suitTextureScreenOffsetH, m_suitTexture.transform.localScale.y, m_suitTexture.transform.localScale.z);

        // The UV rect is centred and as wide as the scale ratio: at a ratio of 0.8 it starts at
        // 0.1 and spans 0.8, cropping both sides.
        float xScale = m_suitTexture.transform.localScale.x /  m_suitTexture.transform.localScale.y;

        m_suitTexture.uvRect = new Rect((1f - xScale)/2, 0f, xScale, 1f); 
    }
	public void SuperUnlock()
	{
		m_isSuper = true;
						
		m_superUnlockParticles.particleSystem.Play();
		m_suitTexture.mainTexture = m_suitSuper;
		m_title.text = m_info.GetLocalizedSuperName();
		
		// Only Upgrade mode counts this timer down, so in other modes the card does not move.
		m_superUnlockRepositionTimer = 0.2f;
	}
		
	/// <summary>
	/// With repNow, z is set at once, and any easing already running continues toward its previous
	/// target; otherwise Update eases toward posZ.
	/// </summary>
	public void RepositionPosZ(float posZ, bool repNow = false)
	{
		if (repNow)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZ);
		}
		else
		{
			m_posZ = posZ;
			m_repositionZ = true;
		}
	}

	public void SelectSuit(bool selected)
	{
		// A gadget value of 0 never shows the new tab.
		bool showNew = (m_info.m_gadget != 0 && g_SaveData.m_game.GetSuitState((int)m_info.m_gadget) == SuitState.UnlockedNew);
		if (selected)
		{
			m_blueTabText.text = Localization.Localize("Suits_Card_Selected");
			NGUITools.SetActive(m_blueTab.gameObject, true);
		}
		else if (!selected && showNew)
		{
			m_blueTabText.text = Localization.Localize("Suits_Card_New");
			NGUITools.SetActive(m_blueTab.gameObject, true);
		}
		else if (!selected && !showNew)
		{
			// selected is false in this branch, so this hides the blue tab.
			NGUITools.SetActive(m_blueTab.gameObject, selected);
		}

		// All four button state colours get the same value, so hover and press show no separate
		// tint.
		m_buttonSelect.defaultColor = selected ? m_selectedColor : m_normalColor;
		m_buttonSelect.hover = selected ? m_selectedColor : m_normalColor;
		m_buttonSelect.pressed = selected ? m_selectedColor : m_normalColor;
	    m_buttonSelect.disabledColor = selected ? m_selectedColor : m_normalColor;
		
		SetBorderCardColor(selected);
		m_background.color = selected ? m_selectedColor : m_normalColor;
		
		NGUITools.SetActive(m_selectedSprite.gameObject, selected);
		
		m_suitTexture.mainTexture = m_isSuper ? m_suitSuper : m_suitNormal;
	}
	
	public void ResetColors()
	{
		if (m_firstStart)
        {
            m_firstStart = false;
            return;
        }
		
		m_buttonSelect.defaultColor = m_normalColor;
		m_buttonSelect.hover = m_normalColor;
		m_buttonSelect.pressed = m_normalColor;
	    m_buttonSelect.disabledColor = m_normalColor;
		m_background.color = m_normalColor;
	}

	public bool SuitCardPressed(int suitIndex, bool selected, bool isNew)
	{
		// Toggles the selection: the passed flag is the card's current state. The look then
		// follows what the save data reports, and the method always returns true.
		m_isSelected = !selected;
		g_SaveData.m_curPlayer.SuitSelect(suitIndex, m_isSelected);
		SelectSuit(g_SaveData.m_curPlayer.IsSuitSelected(suitIndex));

		return true;
	}

	public void LocalizeCard()
	{
		// Reads the SuitInfo component on this card's own object, not m_info.
		SuitInfo info = transform.GetComponent<SuitInfo>();
		m_title.text = m_isSuper ? info.GetLocalizedSuperName() : info.GetLocalizedName();
	}

	public void SetupCard(UISuitCardMode mode, bool isUnlocked, StorySuitTutorial suitTutorial = StorySuitTutorial.Null)
	{

		//If the tutorial is in antartic, only enable Arrow.
		if(suitTutorial == StorySuitTutorial.Stage_2)
		{
			if(m_info.m_gadget != Gadget.Arrow)
			{
				NGUITools.SetActive(gameObject, false);
				return;
			}
		}
		//If the tutorial is in ice palace, only enable Arrow & NoGadget.
		else if(suitTutorial == StorySuitTutorial.Stage_3)
		{
			if(m_info.m_gadget != Gadget.None && m_info.m_gadget != Gadget.Arrow)
			{
				NGUITools.SetActive(gameObject, false);
				return;
			}
		}
		//If the tutorial is in deep sea, only enable Arrow, NoGadget & Bomb.
		else if(suitTutorial == StorySuitTutorial.Stage_4)
		{
			// On level 4, only the bomb card is forced active. On other levels, the bomb card is
			// hidden until the player's level 4 is unlocked. Either way, the check below then
			// hides every gadget except None, Arrow and Bomb.
			if(g_AllLevels.GetSelLevel().m_levelNum == 4)//Tutorial time
			{
				//Only activate the bomb sticker.
				if(m_info.m_gadget == Gadget.Bomb)
				{
					NGUITools.SetActive(gameObject, true);
				}
			}
			//If the player does not have Volcano progress then deactivate the bomb sticker
			else if (m_info.m_gadget == Gadget.Bomb && !g_SaveData.m_curPlayer.GetLevel(4).IsUnlocked())
			{
				NGUITools.SetActive(gameObject, false);
			}

			// A bomb card hidden above does not return here, so its flags and mode are still set
			// while it is inactive.
			if(m_info.m_gadget != Gadget.None && m_info.m_gadget != Gadget.Arrow && m_info.m_gadget != Gadget.Bomb)
			{
				NGUITools.SetActive(gameObject, false);
				return;
			}
		}
		else
		{
			// Only outside the tutorial stages is every card forced active; in stages 2 and 3 a
			// card that passes the filter keeps its current active state.
			NGUITools.SetActive(gameObject, true);
		}
		m_isUnlocked = isUnlocked;
		m_isSuper = (g_SaveData.m_curPlayer.GetSuitType((int)m_info.m_gadget) == SuitType.Super);
		// Turns back on the collider that locked Story cards disable.
		m_buttonSelect.collider.enabled = true;
		EnterCardMode(mode);
	}
}
