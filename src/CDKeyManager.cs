/*
 * Turns a gift key passed to onGiftCallback into a reward and a confirmation panel. Six fixed keys
 * map to suit indices 3 to 8, which unlock a suit and take its display name, while a key starting
 * with 'H' grants diamonds instead. SetUICentent then formats a localized message with that name.
 * The object survives scene loads.
 */
using System;
using PDOID;
using CYVERALoader;
using UnityEngine;

public class CDKeyManager : MonoBehaviour
{
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
	}

	public void onGiftCallback(string key)
	{
		int suitIndex = 0;
		string centent = string.Empty;
		switch (key)
		{
		case "S_WINGS":
			suitIndex = 3;
			break;
		case "S_SNOWBALL":
			suitIndex = 4;
			break;
		case "S_DIVING":
			suitIndex = 5;
			break;
		case "S_HOOK":
			suitIndex = 6;
			break;
		case "S_ELECTRIC":
			suitIndex = 7;
			break;
		case "S_FIRE":
			suitIndex = 8;
			break;
		default:
			// Example: "H120" splits on 'H' into "" and "120", so 120 diamonds are added; any
			// other unknown key leaves suitIndex at 0 and the award name empty.
			if (key[0] == 'H')
			{
				string[] parts = key.Split('H');
				int diamonds = int.Parse(parts[1]);
				PlayerDiamondManager.Instance.AddDiamond(diamonds);
				centent = diamonds + "钻石";
			}
			break;
		}
		// Zero means no suit was chosen, so the diamond path skips the unlock.
		if (suitIndex != 0)
		{
			g_SaveData.m_curPlayer.SuitUnlock(g_Globals.m_gadgetChar[suitIndex]);
			centent = UIManagerMain.Instance.m_suitPrefabs[suitIndex].GetComponent<SuitInfo>().m_name;
		}
		SetUICentent(centent);
	}

	public void SetUICentent(string awardName)
	{
		string orgStr = string.Empty;
		string orgStr2 = Localization.Localize("SDKeyAward_Content");
		orgStr = string.Format(orgStr2, awardName);
		UIManagerMain.Instance.OpenCDKeyCallBackPanel(orgStr);
	}
}
