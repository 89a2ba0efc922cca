using UnityEngine;

/// <summary>
/// The first-use tutorial of each suit's action: whether the player has passed it is kept in
/// PlayerPrefs, one key per gadget.
/// </summary>
public static class NewTutorialManager
{
	// While set, enemies stand still and the player can only use the action button.
	public static bool tutorialPause = false;

	public static bool GetTutorialPass(Gadget gadget)
	{
		return PlayerPrefs.GetInt("TutorialPass" + gadget, 0) == 1;
	}

	public static void SetTutorialPass(Gadget gadget)
	{
		PlayerPrefs.SetInt("TutorialPass" + gadget, 1);
		PlayerPrefs.Save();
	}
}
