/*
 * Shows a countdown badge for the suit currently on discount. On enable it hides itself unless
 * level 4 is unlocked, that suit is flagged as discounted, server time is available and the server
 * day is not Sunday. Otherwise it sets the target to the next midnight, refreshes the label every
 * second, and places itself next to the suit after 0.2 s.
 */
using System;
using PDOID;
using PDOIO;
using UnityEngine;

public class DiscountManager : MonoBehaviour
{
	public DateTime TargetDateTime;

	public UILabel TimeLabel;

	public UIManagerMain UIMain;

	private int MyDiscountSuitIndex;

	private void Start()
	{
		if (UIMain == null)
		{
			UIMain = UIManagerMain.Instance;
		}
	}

	public void SetTimeLabel()
	{
		TimeSpan timeSpan = TargetDateTime - SystemTimeManager.Instance.GetCurrentTime();
		// The parts are not zero-padded and days are dropped, so 5 h 3 min 9 s shows as "5:3:9".
		string text = timeSpan.Hours + ":" + timeSpan.Minutes + ":" + timeSpan.Seconds;
		TimeLabel.text = text;
	}

	public void SetTarget()
	{
		Transform transform = UIMain.m_suitPrefabs[MyDiscountSuitIndex];
		base.transform.localPosition = transform.localPosition + new Vector3(205f, -700f, -350f);
	}

	public void OnEnable()
	{
		MyDiscountSuitIndex = PlayerDiamondManager.Instance.DiscountSuitIndex;
		bool isAvailable = g_SaveData.m_curPlayer.GetLevel(4).IsUnlocked();
		if (isAvailable)
		{
			// Each check runs only if the one before it passed, so the discount list is read only
			// once level 4 is unlocked.
			isAvailable = PlayerDiamondManager.Instance.IsDiscountList[MyDiscountSuitIndex];
		}
		if (isAvailable)
		{
			isAvailable = SystemTimeManager.Instance.hasServerDateTime();
		}
		if (!isAvailable || SystemTimeManager.Instance.GetCurrentTime().DayOfWeek == DayOfWeek.Sunday)
		{
			base.gameObject.SetActive(false);
			return;
		}
		TargetDateTime = DateTime.Now.AddDays(1.0).Date;
		InvokeRepeating("SetTimeLabel", 0f, 1f);
		Invoke("SetTarget", 0.2f);
	}

	public void OnDisable()
	{
		CancelInvoke("SetTimeLabel");
	}
}
