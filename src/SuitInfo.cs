/*
 * Holds a suit's gadget and name, and looks up localized names keyed by the gadget's enum name.
 */
using UnityEngine;

public class SuitInfo : MonoBehaviour
{
	public Gadget m_gadget;
	public string m_name;

	public string GetLocalizedName()
	{
		return Localization.Localize("Suits_Name_" + m_gadget);
	}

	public string GetLocalizedSuperName()
	{
		return Localization.Localize("Suits_Name_Super_" + m_gadget);
	}
}
