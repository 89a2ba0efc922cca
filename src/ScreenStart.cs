using UnityEngine;

/// <summary>
/// The start screen of the main menu. Its challenge button shows a "new" mark until the player
/// has entered the challenges, and a lock until they are bought.
/// </summary>
public class ScreenStart : MonoBehaviour
{
	public static ScreenStart instance;

	[SerializeField]
	private GameObject m_challengeNew;
	[SerializeField]
	private GameObject m_challengeLock;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (ChallengeManager._instance == null)
			return;

		NGUITools.SetActive(m_challengeNew, !ChallengeManager._instance.HasEnterChallenge);
		NGUITools.SetActive(m_challengeLock, !ChallengeManager._instance.ChallengeBuyed);
	}
}
