using UnityEngine;

public class EndlessTab : MonoBehaviour
{
	public UILabel m_name;
	public UILabel m_place;
	public UILabel m_distance;

	[HideInInspector]
	public PlayerSaveData m_psd;

	/// <summary>
	/// psd is null when the player is not connected to Facebook: the tab then shows no name.
	/// distance is the number already formatted; it is shown as the end screen shows a distance.
	/// </summary>
	public void SetPlayerSaveData(PlayerSaveData psd, string place, string distance)
	{
		m_psd = psd;

		NGUITools.SetActive(m_name.gameObject, m_psd != null);
		if (m_psd != null)
		{
			m_name.text = m_psd.GetFacebook().GetName();
		}

		m_place.text = place;
		m_distance.text = string.Format(Localization.Localize("Endless_InGame_Distance_Label"), distance);
	}
}
