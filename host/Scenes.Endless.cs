// The scene table's part for the endless mode and the bonus stage: the menu's endless screen, the
// endless world (scene 21) and the bonus stage (scene 20).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The menu's endless screen: a suit card per gadget, each its own button named after its suit, and the start.</summary>
	static void EndlessMenu(Transform menu)
	{
		Transform screen = Node(menu, "EndlessMode", false);
		foreach (Gadget suit in System.Enum.GetValues(typeof(Gadget)))
		{
			var card = Node(screen, "SuitCard" + suit, true, typeof(UISuitCard), typeof(SuitInfo), typeof(UIButton), typeof(BoxCollider)).GetComponent<UISuitCard>();
			card.m_info = card.GetComponent<SuitInfo>();
			card.m_info.m_gadget = suit;
			card.m_buttonSelect = card.GetComponent<UIButton>();
		}
		Node(screen, "ButtonStartEndless", true, typeof(BoxCollider));
	}

	/// <summary>Scene 21: the blocks of a round, the sky columns, the power-up, the record tab and the endless screens.</summary>
	static void Endless(GridWorldEndless world)
	{
		world.m_numberOfBlocks = 2;
		Transform sky = Prefab("EndlessSky", LayerTerrain, typeof(MeshRenderer));
		sky.localScale = new Vector3(world.m_bgRepHeight, world.m_bgRepHeight, 1f);
		world.m_endlessBackgrounds = new[] { sky };
		world.m_bonusSuitPower = Prefab("BonusSuitPower", LayerBonus, typeof(ControlSuitsPower), typeof(Rigidbody), typeof(SphereCollider));
		var power = world.m_bonusSuitPower.GetComponent<ControlSuitsPower>();
		power.m_visual = Child(world.m_bonusSuitPower, "Visual", typeof(MeshRenderer));
		power.m_suitTextures = Textures(g_Globals.m_maxSuits);
		world.m_recordTabPrefab = Prefab("RecordTab", LayerTerrain, typeof(AnimRecordTab));

		var ui = world.m_userInterface.GetComponent<UIManagerEndless>();
		Node(ui.transform, "InGameHUD_EndlessMode", false);
		Transform pause = Node(ui.transform, "InGamePause_EndlessMode", false);
		Node(pause, "CheckboxSFX", true, typeof(UICheckbox));
		Node(pause, "CheckboxMusic", true, typeof(UICheckbox));
		Node(Node(Node(ui.transform, "ScreenContinue_EndlessMode", false), "ButtonContinue"), "LabelPrize2", true, typeof(UILabel));
		Transform cleared = Node(ui.transform, "ScreenLevelCleared_EndlessMode", false);
		ui.m_endOfLevelRankingGrid = Node(cleared, "RankingGrid", true, typeof(UIGrid));
		ui.m_endOfLevelRankingTabSelf = Prefab("RankingTabSelf", LayerTerrain, typeof(EndlessTab));
	}

	/// <summary>Scene 20: the end trigger across the landing row of the bonus level (row 12, above its floor); its gems hang where they are placed.</summary>
	static void Bonus(GridWorld world)
	{
		var trigger = Root("EndingDetector", typeof(EndingDetector), typeof(BoxCollider)).GetComponent<BoxCollider>();
		trigger.transform.position = new Vector3(0f, -12f, 0f);
		trigger.size = new Vector3(8f, 1f, 1f);
		trigger.isTrigger = true;
		world.m_bonusGem.GetComponent<Rigidbody>().useGravity = false;
	}
}
