using UnityEngine;

// a HUD tab at the height of a record distance of the endless level: it follows that spot of the
// level on the screen and grows in when it is made
public class AnimRecordTab : MonoBehaviour
{
	public UILabel		m_recordLabel;
	public UILabel		m_nameLabel;
	public float		m_scaleTime = 0.5f;

	private Camera		m_worldCamera;
	private Camera		m_uiCamera;
	private Vector3		m_worldPos;
	private Vector3		m_scale;
	private float		m_scaleTimer = -1.0f;

	/// <summary>
	/// recordValue is a distance of the endless run: the grid row it is reached at, counted from
	/// the start of the current round (GridWorld.m_distanceOffset). psd null shows no name.
	/// </summary>
	public void Config(RecordTabType type, int recordValue, PlayerSaveData psd, Camera worldCamera, Camera uiCamera)
	{
		m_worldCamera	= worldCamera;
		m_uiCamera		= uiCamera;
		m_worldPos		= new GridPos(0, recordValue - GridWorld.m_distanceOffset).GridToVector3();

		m_recordLabel.text = string.Format(Localization.Localize("Endless_InGame_Distance_Label"), g_Misc.PointsToString(recordValue));

		bool showName = type == RecordTabType.PlayerRecord && psd != null;
		NGUITools.SetActive(m_nameLabel.gameObject, showName);
		if (showName)
		{
			m_nameLabel.text = psd.GetFacebook().GetName();
		}

		// DoScale
		m_scale					= transform.localScale;
		transform.localScale	= Vector3.zero;
		m_scaleTimer			= 0.0f;

		UpdatePosition();
	}

	void LateUpdate()
	{
		if (m_scaleTimer >= 0.0f)
		{
			m_scaleTimer += Time.deltaTime;
			transform.localScale = Vector3.Lerp(Vector3.zero, m_scale, Mathf.Clamp01(m_scaleTimer / m_scaleTime));
			if (m_scaleTimer >= m_scaleTime)
			{
				m_scaleTimer = -1.0f;
			}
		}

		UpdatePosition();
	}

	// keeps the tab's side of the screen, takes the height of its spot in the level
	void UpdatePosition()
	{
		if (m_worldCamera == null || m_uiCamera == null)
		{
			return;
		}

		Vector3 screenPos	= m_worldCamera.WorldToScreenPoint(m_worldPos);
		Vector3 uiPos		= m_uiCamera.ScreenToWorldPoint(screenPos);
		transform.position	= new Vector3(transform.position.x, uiPos.y, transform.position.z);
	}
}
