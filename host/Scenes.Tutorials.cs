// The scene table's part for the tutorials (scene 10) and the worlds' closing cutscenes (12-19).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The pages that UIManagerTutorials shows by the name of its TutorialState, the star and
	/// sticker pages with the labels of their texts.</summary>
	static void Tutorials(UIManagerTutorials tutorials)
	{
		Transform ui = tutorials.transform;
		Dialogs(ui);
		Node(ui, "TutorialHoldDevice", false);
		Node(ui, "TutorialSuitPower", false);
		Transform star = Node(ui, "TutorialStar", false), special = Node(ui, "TutorialSpecialStar", false), sticker = Node(ui, "TutorialSticker", false);
		tutorials.m_tutorialStarTitleLabel = Node(star, "LabelTitle", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialStarMsg1Label = Node(star, "LabelMsg1", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialStarMsg2Label = Node(star, "LabelMsg2", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialSpecialStarTitleLabel = Node(special, "LabelTitle", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialSpecialStarMsg1Label = Node(special, "LabelMsg1", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialSpecialStarMsg2Label = Node(special, "LabelMsg2", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialStickerTitleLabel = Node(sticker, "LabelTitle", true, typeof(UILabel)).GetComponent<UILabel>();
		tutorials.m_tutorialStickerMsg1Label = Node(sticker, "LabelMsg1", true, typeof(UILabel)).GetComponent<UILabel>();
	}

	/// <summary>A world's closing cutscene, named after its scene. No file gives a cutscene's length:
	/// each plays ten seconds, then the menu comes back.</summary>
	static void Cutscene(UIManagerCutscene cutscene, int index)
	{
		cutscene.m_totalTime = 10f;
		cutscene.m_cutsceneName = Names[index];
	}
}
