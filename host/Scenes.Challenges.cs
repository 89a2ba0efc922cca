// The scene table's part for the main menu's challenges, lottery, daily sign-in and achievements:
// each screen under the UI root's panel named after its GameState (or dialog), with the children,
// arrays and templates that its code reads.
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void MenuChallenges(Transform menu)
	{
		// the challenge list: a tab per challenge of ChallengeInfo (its picture by textureIndex, a state mark per ChallengeState, a mark per level reached)
		XElement[] challenges = XDocument.Parse(Resources.Load<TextAsset>("ChallengeInfo").text).Root.Elements().ToArray();
		var list = Node(menu, "ChallengeList", false, typeof(ChallengeList)).GetComponent<ChallengeList>();
		list.parent = Node(list.transform, "Tabs");
		list.panelChristmas = Node(list.transform, "PanelChristmas", false, typeof(ChristmasTab)).gameObject;
		Transform tab = Prefab("ChallengeTab", LayerTerrain, typeof(ChallengeTab), typeof(BoxCollider));
		var challengeTab = tab.GetComponent<ChallengeTab>();
		challengeTab.textures = Textures(challenges.Max(c => (int)c.Attribute("textureIndex")) + 1);
		challengeTab.states = System.Enum.GetNames(typeof(ChallengeState)).Select(s => Child(tab, s).gameObject).ToArray();
		challengeTab.gridOns = Enumerable.Range(0, g_Globals.m_maxLevelsPerChallenge).Select(i => Child(tab, "GridOn" + i).gameObject).ToArray();
		list.prefab = tab.gameObject;

		// a challenge's map: a picture "Map_i" per normal challenge in a centred grid, and its level buttons
		var map = Node(menu, "ChallengeMap", false, typeof(ScreenChallengeMap)).GetComponent<ScreenChallengeMap>();
		Transform grid = Node(Node(map.transform, "Maps", true, typeof(UIDraggablePanel)), "Grid", true, typeof(UIGrid), typeof(UICenterOnChild));
		for (int i = 0; i < challenges.Count(c => (int)c.Attribute("type") == (int)ChallengeType.normal); i++)
			Node(Node(grid, "Map_" + i, true, typeof(UITexture)), "ButtonChallengesPortrait" + i, true, typeof(BoxCollider));
		map.m_challengeMapTextureGrid = grid.GetComponent<UIGrid>();
		map.m_challengeMapTextureCenter = grid.GetComponent<UICenterOnChild>();
		map.panelLocked = Node(map.transform, "PanelLocked").gameObject;
		map.LockedDesLabel = Node(map.panelLocked.transform, "LabelLocked", true, typeof(UILabel)).GetComponent<UILabel>();
		map.panelLevelList = Node(map.transform, "PanelLevelList").gameObject;
		map.challengeButtonLevels = Enumerable.Range(0, g_Globals.m_maxLevelsPerChallenge).Select(i => ChallengeLevel(map.panelLevelList.transform, i)).ToArray();
		map.starReward = StarReward(map.transform).gameObject;

		// the lottery's result: a code and password won, or nothing
		var lottery = Node(menu, "Lottery", false, typeof(LotteryOutComePanel)).GetComponent<LotteryOutComePanel>();
		lottery.success = Node(lottery.transform, "Success").gameObject;
		foreach (string label in new[] { "LabelTextFlow", "LabelTextCode", "LabelTextPwd" }) Node(lottery.success.transform, label, true, typeof(UILabel));
		lottery.fail = Node(lottery.transform, "Fail", true, typeof(UILabel)).gameObject;
		foreach (string panel in new[] { "CheckNet", "ChristmasGift" }) Node(menu, panel, false);

		// the achievements: a tab per achievement, its XP button telling the menu that it is read
		var main = menu.GetComponent<UIManagerMain>();
		main.m_achievementList = Node(Node(menu, "Achievements", false), "Grid", true, typeof(UIGrid));
		Transform achievement = Prefab("AchievementTab", LayerTerrain, typeof(AchievementTab));
		Transform xp = Child(achievement, "ButtonXP", typeof(UIButtonMessage), typeof(BoxCollider));
		xp.GetComponent<UIButtonMessage>().functionName = "ButtonAchievementRead";
		achievement.GetComponent<AchievementTab>().m_xpButton = xp;
		main.m_achievementTab = achievement.gameObject;

		// the daily sign-in: an item per day of SignInList, built from the template; the orange mark is the button that takes today's reward
		var signIn = Node(menu, "DialogSignIn", false, typeof(SignInManager)).GetComponent<SignInManager>();
		signIn.grid = Node(signIn.transform, "Grid", true, typeof(UIGrid)).GetComponent<UIGrid>();
		Transform item = Node(signIn.transform, "SignInItem", false);
		foreach (string label in new[] { "LabelData", "LabelAward1", "LabelAward2", "LabelAward3", "LabelState" }) Node(item, label, true, typeof(UILabel));
		foreach (string potion in new[] { "Potion2", "Potion3" }) Node(item, potion, true, typeof(UITexture));
		Node(item, "Background", true, typeof(UISprite));
		Node(item, "CarvingOrange", true, typeof(UISprite), typeof(BoxCollider), typeof(UIButtonMessage)).GetComponent<UIButtonMessage>().functionName = "getAward";
		item.GetComponentInChildren<UIButtonMessage>(true).target = signIn.gameObject;
		signIn.origilSignInItem = item.gameObject;
	}

	/// <summary>A level button of the challenge map: its level index, the locked and open marks, and a star per star of a level.</summary>
	static ChallengeButtonLevel ChallengeLevel(Transform parent, int index)
	{
		var button = Node(parent, "ButtonChallengeLevel" + (index + 1).ToString("D2"), true, typeof(ChallengeButtonLevel), typeof(BoxCollider)).GetComponent<ChallengeButtonLevel>();
		button.index = index;
		button.locked = Node(button.transform, "Locked").gameObject;
		button.unLocked = Node(button.transform, "Unlocked").gameObject;
		button.stars = Node(button.transform, "Stars").gameObject;
		button.starsOn = Enumerable.Range(0, 3).Select(i => Node(button.stars.transform, "StarOn" + i, true, typeof(UISprite)).gameObject).ToArray();
		return button;
	}

	/// <summary>The star gates of the challenge map: three rewards at a third of its 24 stars each, two rewards apiece, and the progress bar.</summary>
	static Progress StarReward(Transform map)
	{
		var progress = Node(map, "StarReward", true, typeof(Progress)).GetComponent<Progress>();
		string[] rewards = { "Diamond*10,Arrow*1", "Diamond*20,Bomb*1", "Diamond*30,Wings*1" };
		for (int i = 0; i < rewards.Length; i++)
		{
			var reward = Node(progress.transform, "Reward" + (i + 1), true, typeof(Reward), typeof(UIButton)).GetComponent<Reward>();
			reward.starNum = 8 * (i + 1);
			reward.reward = rewards[i];
			Transform gate = Node(reward.transform, "StarGate", true, typeof(TweenPosition));
			Node(gate, "Sprite", true, typeof(UISprite));
			Node(gate, "Label", true, typeof(UILabel));
			for (int r = 1; r <= 2; r++)
			{
				Transform icon = Node(reward.transform, "r" + r);
				Node(icon, "Label", true, typeof(UILabel));
				Node(icon, "Texture", true, typeof(UITexture));
			}
		}
		Node(progress.transform, "ProgressBar", true, typeof(UITexture));
		return progress;
	}
}
