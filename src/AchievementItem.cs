/*
 * Drives one achievement row in the list UI. A caller passes the achievement, its diamond reward
 * and a state to SetAchievementItemInfo, which writes the reward label and then hands off to
 * SetState. SetState sets the claim button, the claimed label, the background sprite and the child
 * label colors for each of three states. Doing and Over share the same blue styling, while
 * Unclaimed shows the claim button with an orange palette.
 */
using PDOID;
using CYVERALoader;
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	public AchievementState CurrentState;

	public Achievement MyAchievement;

	public int AwardDiamondNumber;

	public GameObject GetAwardButton;

	public GameObject AwardOverLabel;

	public UILabel AwardLabel;

	public UISprite BackSprite;

	public GameObject LockedObj;

	private void Start()
	{
	}

	/// <summary>
	/// The fields are stored before SetState runs, so CurrentState and the data stay in step; the
	/// reward text is built by concatenation, so 50 gives "Dia * 50".
	/// </summary>
	public void SetAchievementItemInfo(Achievement achievement, int awardDiamondNumber, AchievementState state)
	{
		MyAchievement = achievement;
		AwardDiamondNumber = awardDiamondNumber;
		AwardLabel.text = "Dia * " + AwardDiamondNumber;
		SetState(state);
	}

	private void SetState(AchievementState state)
	{
		CurrentState = state;
		switch (CurrentState)
		{
		case AchievementState.Doing:
		{
			GetAwardButton.SetActive(false);
			AwardOverLabel.SetActive(false);
			BackSprite.spriteName = "TabRankingSelf";
			BackSprite.color = Color.white;
			// Passing true includes inactive children, so labels under hidden objects are
			// recolored too; only labels named TextDescription or AwardLabel get the text color,
			// while any label with a shadow effect gets the shadow color.
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			foreach (UILabel label in labels)
			{
				if (label.gameObject.name == "TextDescription" || label.gameObject.name == "AwardLabel")
				{
					label.color = new Color(0.7921569f, 0.8862745f, 1f, 1f);
				}
				if (label.effectStyle == UILabel.Effect.Shadow)
				{
					label.effectColor = new Color(0.03529412f, 0.33333334f, 0.72156864f, 1f);
				}
			}
			break;
		}
		case AchievementState.Unclaimed:
		{
			GetAwardButton.SetActive(true);
			AwardOverLabel.SetActive(false);
			BackSprite.spriteName = "DockCounterOrange";
			BackSprite.color = new Color(0.99607843f, 0.8039216f, 0.3882353f, 1f);
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			foreach (UILabel label in labels)
			{
				if (label.gameObject.name == "TextDescription" || label.gameObject.name == "AwardLabel")
				{
					label.color = Color.white;
				}
				if (label.effectStyle == UILabel.Effect.Shadow)
				{
					label.effectColor = new Color(0.8039216f, 0.54901963f, 0f, 1f);
				}
			}
			// The label is found by name under the claim button, so a child named Label carrying a
			// UILabel must exist there.
			Transform buttonLabel = UIManagerMain.Instance.FindTransform("Label", GetAwardButton.transform);
			buttonLabel.GetComponent<UILabel>().text = Localization.Localize("SDKeyAward_KeLing");
			break;
		}
		case AchievementState.Over:
		{
			GetAwardButton.SetActive(false);
			AwardOverLabel.SetActive(true);
			// AwardOverLabel must carry a UILabel for this localized text to be set.
			AwardOverLabel.GetComponent<UILabel>().text = Localization.Localize("SDKeyAward_YiLing");
			BackSprite.spriteName = "TabRankingSelf";
			BackSprite.color = Color.white;
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			foreach (UILabel label in labels)
			{
				if (label.gameObject.name == "TextDescription" || label.gameObject.name == "AwardLabel")
				{
					label.color = new Color(0.7921569f, 0.8862745f, 1f, 1f);
				}
				if (label.effectStyle == UILabel.Effect.Shadow)
				{
					label.effectColor = new Color(0.03529412f, 0.33333334f, 0.72156864f, 1f);
				}
			}
			break;
		}
		}
	}

	public void GetAchievementAward()
	{
	}
}
