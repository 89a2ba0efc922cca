// The scene table: what Unity's build settings and scene files would give. Index, name and the
// root objects with their components, taken from the code's own clues (g_Globals' scene indexes,
// the names compared with Application.loadedLevelName). Inspector fields that no scene file
// fills get blank placeholders from the engine stand-in.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] Names =
	{
		"Boot", "MainMenu",
		"World1", "World2", "World3", "World4", "World5", "World6", "World7", "World8",
		"Tutorials", "Album",
		"Cutscene1", "Cutscene2", "Cutscene3", "Cutscene4", "Cutscene5", "Cutscene6", "Cutscene7", "Cutscene8",
		"World_Bonus", "Endless",
	};

	/// <summary>Hands the table to the engine stand-in and loads scene 0, as the player does at start.</summary>
	public static void Start()
	{
		Engine.SceneNames = Names;
		Engine.SceneBuilder = Build;
		Engine.SceneFilled = index => { if (index == g_Globals.m_sceneMainMenu) Art(GameObject.Find("UI Root").transform); };
		Resources.PrefabBuilder = Resource;
		Physics.IgnoreLayerCollision(LayerPlayer, LayerBonus);
		Physics.IgnoreLayerCollision(LayerPlayer, LayerEnemy);
		Engine.LoadSceneNow(0);
	}

	static GameObject Root(string name, params System.Type[] components)
	{
		return new GameObject(name, components);
	}

	static void Build(int index)
	{
		GameObject camera = Root("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		switch (index)
		{
			case 0:
				Root("UI Root", typeof(UIManagerBoot));
				Root("Localization", typeof(Localization)).GetComponent<Localization>().languages = new[] { Resources.Load<TextAsset>("Chinese") };
				// the cheat codes (kept for the run with the save): the names of the OnCheatCode methods that they broadcast
				Root("SaveGame", typeof(SaveGame), typeof(CheatCodes)).GetComponent<CheatCodes>().m_cheatCodes = new[] { "UnlockAll", "ResetSave", "ResetProfile", "SL", "Ach", "RA", "RL", "DS", "STS", "KB", "ConnectFB", "DisconnectFB", "PageFill", "PageClear" };
				Root("SyncGame", typeof(SyncGame));
				// the SDK objects ride on the object that the native side calls back and that keeps itself for the run
				Root("ExternalSDKTools", typeof(ExternalSDKTools), typeof(SDKManager), typeof(VideoADSAward));
				// the suits of the daily discount (DiscountSuitIndex, Monday to Saturday: the suits from 3)
				Root("PlayerDiamondManager", typeof(PlayerDiamondManager)).GetComponent<PlayerDiamondManager>().IsDiscountList = Enumerable.Range(0, 9).Select(i => i > 2).ToList();
				Root("SystemTimeManager", typeof(SystemTimeManager));
				Root("ChallengeManager", typeof(ChallengeManager));
				Root("ClientAndSerManager", typeof(ClientAndSerManager));
				Store(Root("UIStoreManager", typeof(UIStoreManager)).GetComponent<UIStoreManager>());
				Root("ShareManager", typeof(ShareManager));
				Root("CDKeyManager", typeof(CDKeyManager));
				Root("ADInit", typeof(ADInit));
				break;
			case 1:
				camera.AddComponent<AudioSource>();
				Menu(Root("UI Root", typeof(UIManagerMain)).transform);
				break;
			case 10:
				camera.AddComponent<SoundMan>();
				Tutorials(Root("UI Root", typeof(Camera), typeof(UIManagerTutorials)).GetComponent<UIManagerTutorials>());
				break;
			case 11:
				Album(Root("UI Root", typeof(Camera), typeof(UICamera), typeof(UIManagerAlbum)));
				break;
			case 20:
				Level(camera, typeof(GridWorldBonusLevel), typeof(UIManagerInGame));
				Bonus(camera.GetComponent<GridWorld>());
				break;
			case 21:
				Level(camera, typeof(GridWorldEndless), typeof(UIManagerEndless));
				Endless(camera.GetComponent<GridWorldEndless>());
				break;
			default:
				if (index >= g_Globals.m_cutsceneBase) Cutscene(Root("UI Root", typeof(Camera), typeof(UIManagerCutscene)).GetComponent<UIManagerCutscene>(), index);
				else
				{
					Level(camera, typeof(GridWorld), typeof(UIManagerInGame));
					Vignette(camera.transform);
					Bosses(camera.GetComponent<GridWorld>(), index - 1);
				}
				break;
		}
	}

	/// <summary>The main menu's screens, each under the panel named after its GameState.</summary>
	static void Menu(Transform menu)
	{
		Dialogs(menu);
		Node(menu, "Start", false, typeof(ScreenStart));
		// the lives' and tokens' counters and the next life's timer, labels
		var main = menu.GetComponent<UIManagerMain>();
		main.m_lifesCounter = Node(menu, "m_lifesCounter", true, typeof(UILabel));
		main.m_lifesCounter2 = Node(menu, "m_lifesCounter2", true, typeof(UILabel));
		main.m_tokensCounter = Node(menu, "m_tokensCounter", true, typeof(UILabel));
		main.m_lifeTimer = Node(menu, "m_lifeTimer", true, typeof(UILabel));

		// the XP bar of the start, map and endless screens: the bar with the XP and the level, the level-up button in its place, the welcome line, the buttons and the achievements' counter
		var xp = Node(menu, "ExpBar", true, typeof(UIExpBar)).GetComponent<UIExpBar>();
		xp.m_expBarType = ExpBarType.Static;
		xp.m_barPanel = Node(xp.transform, "BarPanel", false);
		xp.m_expBarSprite = Node(xp.m_barPanel, "Bar", true, typeof(UISprite)).GetComponent<UISprite>();
		xp.m_expLabel = Node(xp.m_barPanel, "LabelXP", true, typeof(UILabel)).GetComponent<UILabel>();
		xp.m_levelLabel = Node(xp.m_barPanel, "LabelLevel", true, typeof(UILabel)).GetComponent<UILabel>();
		xp.m_startPlayerLabel = Node(Node(xp.transform, "Welcome", false), "LabelPlayer", true, typeof(UILabel)).GetComponent<UILabel>();
		xp.m_startLevelUpButton = Node(xp.transform, "ButtonLevelUp", false);
		xp.m_startLevelUpLabel = Node(xp.m_startLevelUpButton, "LabelLevelUp", true, typeof(UILabel)).GetComponent<UILabel>();
		xp.m_startRankingButton = Node(xp.transform, "ButtonRanking", false);
		xp.m_mapReturnButton = Node(xp.transform, "ButtonMapBack", false);
		xp.m_mapAchievementsButton = Node(xp.transform, "ButtonAchievements", false);
		xp.m_counterAchievementsPanel = Node(xp.transform, "CounterAchievements", false);
		xp.m_counterAchievementsLabel = Node(xp.m_counterAchievementsPanel, "LabelCount", true, typeof(UILabel)).GetComponent<UILabel>();
		main.m_expBarStatic = xp;
		// the bar that the achievements' XP counts up in, on its panel (else the field would take the one above)
		main.m_expBarNotification = menu.Find("NotificationBarXP").gameObject.AddComponent<UIExpBar>();

		Transform map = Node(menu, "Map", false);
		for (int w = 1; w <= g_Globals.m_maxWorlds; w++) Node(map, "ButtonWorld" + w.ToString("D2"));
		for (int l = 1; l <= g_Globals.m_maxLevelsPerWorld; l++)
		{
			Transform button = Node(map, "ButtonLevel" + l.ToString("D2"));
			Node(button, "Locked");
			Transform open = Node(button, "Unlocked");
			Node(open, "LabelStars", true, typeof(UILabel));
			Node(open, "LabelScore", true, typeof(UILabel));
		}

		// the suit choice: a scrolled grid with one picture "x_N" per suit, and the start button
		var suits = Node(menu, "ChooseSuit", false, typeof(SuitChoosePanel)).GetComponent<SuitChoosePanel>();
		Transform grid = Node(Node(suits.transform, "SuitsScroll", true, typeof(UIDraggablePanel)), "Grid", true, typeof(UIGrid), typeof(UICenterOnChild));
		suits.m_challengeMapTextureGrid = grid.GetComponent<UIGrid>();
		suits.m_challengeMapTextureCenter = grid.GetComponent<UICenterOnChild>();
		suits.textures = Enumerable.Range(0, g_Globals.m_maxSuits).Select(i => Node(grid, "x_" + i, true, typeof(UITexture)).GetComponent<UITexture>()).ToArray();
		suits.upTextures = Textures(g_Globals.m_maxSuits);
		suits.normalTextures = Textures(g_Globals.m_maxSuits);
		suits.upIcons = Textures(g_Globals.m_maxSuits);
		suits.normalIcons = Textures(g_Globals.m_maxSuits);
		Transform start = Node(suits.transform, "ButtonStart", true, typeof(BoxCollider), typeof(UIButtonMessage));
		start.GetComponent<UIButtonMessage>().target = menu.gameObject;
		start.GetComponent<UIButtonMessage>().functionName = "ButtonStartLevel";
		Node(start, "Label", true, typeof(UILabel));
		Node(start, "Background", true, typeof(UISprite));
		suits.startGameBtn = start.gameObject;
		MenuChallenges(menu);
		EndlessMenu(menu);
		MenuStore(menu);
	}

	/// <summary>The menu's atlas and font, blank as no art is written: the atlas lists the sprite names that the code gives the
	/// menu's sprites, and every label of the menu, those of its unset fields too, is drawn with the font.</summary>
	static void Art(Transform ui)
	{
		Node(ui, "Atlas", true, typeof(UIAtlas)).GetComponent<UIAtlas>().spriteList = new[] { "ButtonOrange", "TabRankingSelf", "DockCounterOrange" }.Select(s => new UIAtlas.Sprite { name = s }).ToList();
		UIFont font = Node(ui, "Font", true, typeof(UIFont)).GetComponent<UIFont>();
		foreach (UILabel label in ui.GetComponentsInChildren<UILabel>(true)) label.font = font;
	}

	/// <summary>The dialogs and bars that every screen's UIManager shows by name.</summary>
	static void Dialogs(Transform ui)
	{
		Transform bar = Node(ui, "AchievementBar", false);
		foreach (string label in new[] { "TextName", "TextDescription", "Index" }) Node(bar, label, true, typeof(UILabel));
		Node(bar, "Sound", true, typeof(AudioSource));
		Transform refill = Node(ui, "DialogRefillLives", false);
		Node(refill, "LabelCount", true, typeof(UILabel));
		Node(refill, "FreeLifeButton");
		Node(refill, "PopupBackground");
		Transform error = Node(ui, "DialogError", false);
		Node(error, "LabelTitle", true, typeof(UILabel));
		Node(error, "LabelText", true, typeof(UILabel));
		foreach (string panel in new[] { "DialogBuyTokens", "NotificationBarXP", "LivesBar", "ConnectingOverlay" }) Node(ui, panel, false);
	}

	/// <summary>The in-game UI: its screens, HUD and the arrays that it indexes, sized for the most hearts (3) and the stars of a level (3).</summary>
	static void InGameUI(UIManagerHUD hud)
	{
		Transform ui = UICameraRoot(hud.gameObject);
		// behind the level, so that its buttons' colliders meet none of the level's bodies
		ui.position = new Vector3(0f, 0f, 100f);
		Dialogs(ui);
		hud.m_suitIcons = Textures(g_Globals.m_maxSuits);
		Node(Node(ui, "InGameHUD", false), "CircleSmall_dock");
		// the touch buttons at the screen's bottom: left and right on its left, dig and action on its right
		Transform buttons = Node(ui, "InGameButtons", false);
		hud.m_buttonLeftCollider = TouchButton(hud.m_buttonLeft = Node(buttons, "ButtonLeft").gameObject, -540f);
		hud.m_buttonRightCollider = TouchButton(hud.m_buttonRight = Node(buttons, "ButtonRight").gameObject, -340f);
		hud.m_buttonDigCollider = TouchButton(hud.m_buttonDig = Node(buttons, "ButtonDig").gameObject, 340f);
		hud.m_buttonActionCollider = TouchButton(hud.m_buttonAction = Node(buttons, "ButtonAction").gameObject, 540f);
		foreach (string panel in new[] { "InGameHUD_Stars", "InGameHUD_Boss", "InGameTitle", "Settings", "ScreenLevelRankings", "ScreenLevelBonus", "InGameTutorial01", "InGameTutorial02", "InGameTutorial03" })
			Node(ui, panel, false);
		Transform pause = Node(ui, "InGamePause", false);
		Node(pause, "CheckboxSFX", true, typeof(UICheckbox));
		Node(pause, "CheckboxMusic", true, typeof(UICheckbox));
		Node(pause, "ButtonRestart", true, typeof(UIButton), typeof(BoxCollider));
		Transform continueScreen = Node(ui, "ScreenContinue", false);
		Node(Node(continueScreen, "ButtonContinue"), "LabelPrize2", true, typeof(UILabel));
		foreach (string child in new[] { "ButtonRecommend", "FreeResurrection", "PopupBackground" }) Node(continueScreen, child);
		Transform cleared = Node(ui, "ScreenLevelCleared", false);

		hud.m_lifePoints = Enumerable.Range(0, 3).Select(i => Node(Node(ui, "LifePoint" + i), "On", true, typeof(TweenAlpha)).parent).ToArray();
		hud.m_keys = new[] { Node(ui, "Key", true, typeof(UISprite)).GetComponent<UISprite>() };
		var energy = Node(cleared, "EnergyScore", true, typeof(EnergyScore)).GetComponent<EnergyScore>();
		energy.m_energy = Enumerable.Range(0, 3).Select(i => Node(energy.transform, "Energy" + i)).ToArray();
		energy.m_particles = energy.m_energy.Select(e => Node(e, "Particles", true, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
		hud.m_energyScore = energy;
		var inGame = hud as UIManagerInGame;
		if (inGame == null) return;
		inGame.m_stars = Enumerable.Range(0, 3).Select(i => Star(Node(ui, "Star" + i))).ToArray();
		inGame.m_endOfLevelStars = Enumerable.Range(0, 3).Select(i => Star(Node(cleared, "Star" + i))).ToArray();
		inGame.m_recommendLabel = Node(Node(cleared, "Recommend"), "LabelRecommend", true, typeof(UILabel)).GetComponent<UILabel>();
		Transform sticker = Node(cleared, "StickerCheck");
		Node(sticker, "Yes");
		Node(sticker, "No");
		inGame.m_endOfLevelStickerCheck = sticker;
	}

	/// <summary>A touch button 100 pixels over the screen's bottom and x pixels from its middle, with the collider that ControlPlayer raycasts.</summary>
	static GameObject TouchButton(GameObject button, float x)
	{
		button.transform.localPosition = new Vector3(x, 100f - Screen.height / 2, 0f);
		var collider = Node(button.transform, "Collider", true, typeof(BoxCollider)).GetComponent<BoxCollider>();
		collider.size = new Vector3(180f, 180f, 1f);
		return collider.gameObject;
	}

	/// <summary>A UI root's camera as NGUI sets one: orthographic, half the screen's height one unit, the root scaled so that a widget's unit is a pixel.</summary>
	static Transform UICameraRoot(GameObject root)
	{
		var camera = root.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.nearClipPlane = -10f;
		camera.farClipPlane = 10f;
		root.transform.localScale = Vector3.one * 2f / Screen.height;
		return root.transform;
	}

	/// <summary>A star of the HUD or of the results: a checkbox with its "On" and "Background" sprites.</summary>
	static UICheckbox Star(Transform star)
	{
		Node(star, "On", true, typeof(UISprite));
		Node(star, "Background", true, typeof(UISprite));
		return star.gameObject.AddComponent<UICheckbox>();
	}

	static Texture2D[] Textures(int count)
	{
		return Enumerable.Range(0, count).Select(i => new Texture2D(1, 1)).ToArray();
	}

	/// <summary>A level scene: the main camera carries the level engine, its sound and water; the UI root its in-game UI.</summary>
	static void Level(GameObject camera, System.Type world, System.Type userInterface)
	{
		camera.AddComponent(typeof(SoundMan));
		camera.AddComponent(typeof(WaterSim));
		var grid = (GridWorld)camera.AddComponent(world);
		grid.m_userInterface = Root("UI Root", typeof(Camera), userInterface);
		InGameUI(grid.m_userInterface.GetComponent<UIManagerHUD>());

		// the tile cubes: solid on the layer that the terrain masks test
		grid.m_cubeStatic = Tile("CubeStatic");
		grid.m_cubeEarth = Tile("CubeEarth");
		grid.m_cubeStone = Tile("CubeStone");
		grid.m_cubeBoulder = Tile("CubeBoulder", typeof(ControlStone));
		grid.m_cubeCrate = Tile("CubeCrate", typeof(ControlStone));
		grid.m_cubeCrystal = Tile("CubeCrystal", typeof(ControlStone));
		grid.m_cubeSponge = Tile("CubeSponge", typeof(ControlSponge));
		grid.m_cubeIce = Tile("CubeIce", typeof(ControlStone));
		grid.m_cubeIcePlayer = Tile("CubeIcePlayer", typeof(ControlStone));
		grid.m_cubeFrozenWater = Tile("CubeFrozenWater", typeof(ControlFrozenWater));
		grid.m_cubeDrum = Tile("CubeDrum", typeof(ControlDrum));
		grid.m_cubeDrain = Tile("CubeDrain", typeof(ControlDrain));
		grid.m_cubeBonus = Tile("CubeBonus");
		grid.m_cubeSpikesUp = Tile("CubeSpikesUp");
		grid.m_cubeSpikesDown = Tile("CubeSpikesDown");
		grid.m_cubeTeleport = Tile("CubeTeleport", typeof(ControlTeleport));

		// the entities: each its Control class, with the body and collider that it uses
		grid.m_bonusGem = Pickup("BonusGem", typeof(ControlBonusGem), typeof(Rigidbody), typeof(SphereCollider));
		grid.m_bonusStar = Pickup("BonusStar", typeof(ControlBonusStar), typeof(Rigidbody), typeof(SphereCollider));
		grid.m_bonusStarGolden = Pickup("BonusStarGolden", typeof(ControlBonusStar), typeof(Rigidbody), typeof(SphereCollider));
		grid.m_bonusStarGolden.GetComponent<ControlBonusStar>().m_isGolden = true;
		// a star's points, as many as the saw gives
		grid.m_bonusStar.GetComponent<ControlBonusStar>().m_givePoints = grid.m_bonusStarGolden.GetComponent<ControlBonusStar>().m_givePoints = 500;
		grid.m_bonusKey = Pickup("BonusKey", typeof(ControlBonusKey), typeof(Rigidbody), typeof(SphereCollider));
		grid.m_bonusStamps = Pickup("BonusStamps", typeof(ControlBonusStamps), typeof(Rigidbody), typeof(SphereCollider));
		grid.m_bonusChest = Pickup("BonusChest", typeof(ControlBonusChest));
		grid.m_bonusFlower = Pickup("BonusFlower", typeof(ControlBonusFlower));
		grid.m_bonusToken = Pickup("BonusToken", typeof(ControlBonusToken));
		grid.m_checkpoint = Prefab("Checkpoint", LayerBonus, typeof(ControlCheckpoint));
		grid.m_checkpoint.GetComponent<ControlCheckpoint>().m_visual = Child(grid.m_checkpoint, "Visual", typeof(Animation));
		grid.m_enemy = Prefab("Enemy", LayerEnemy, typeof(ControlEnemy), typeof(Rigidbody), typeof(SphereCollider));
		Child(grid.m_enemy, "Visual", typeof(Animation));
		grid.m_plat = Prefab("Plat", LayerPlat, typeof(ControlPlat), typeof(Rigidbody), typeof(BoxCollider));
		grid.m_cloud = Prefab("Cloud", LayerCloud, typeof(ControlCloud), typeof(Rigidbody), typeof(BoxCollider));
		grid.m_trapSaw = Prefab("TrapSaw", LayerEnemy, typeof(ControlTrapSaw), typeof(SphereCollider));
		grid.m_sarcophagus = Prefab("Sarcophagus", LayerEnemy, typeof(ControlSarcophagus), typeof(BoxCollider));
		var sarcophagus = grid.m_sarcophagus.GetComponent<ControlSarcophagus>();
		sarcophagus.m_mummy = Child(grid.m_sarcophagus, "Mummy", typeof(ControlEnemy), typeof(Rigidbody), typeof(SphereCollider)).GetComponent<ControlEnemy>();
		sarcophagus.m_prefab = Child(grid.m_sarcophagus, "Parts");
		Child(sarcophagus.m_prefab, "Enemy_MangoMummy_SarcFront", typeof(BoxCollider), typeof(AnimDeath));
		Child(sarcophagus.m_prefab, "Enemy_MangoMummy_SarcBack", typeof(AnimDeath));
		Child(sarcophagus.m_prefab, "Particle_DustSarcophagus", typeof(ParticleSystem));
		Powers(grid);
	}

	/// <summary>The story level's vignette before the camera: its opening animation (blank curves, as no art is written).</summary>
	static void Vignette(Transform camera)
	{
		var vignette = Node(camera, "Vignette", true, typeof(MeshRenderer), typeof(ControlVignette)).GetComponent<ControlVignette>();
		vignette.m_vignetteFix = Node(vignette.transform, "VignetteFix", true, typeof(MeshRenderer)).gameObject;
		vignette.m_animations = new[] { new VignetteAnim { m_scale = AnimationCurve.Linear(0f, 1f, 1f, 1f), m_alpha = AnimationCurve.Linear(0f, 1f, 1f, 0f) } };
	}

	/// <summary>A pick-up on the bonus layer, which the player passes through, with its "Visual" child.</summary>
	static Transform Pickup(string name, params System.Type[] components)
	{
		Transform pickup = Prefab(name, LayerBonus, components);
		Child(pickup, "Visual", typeof(Animation));
		return pickup;
	}

	// the layers that the code's masks test: terrain 0, 21 and 22 (the player's ground rays), enemies 8, the player 10;
	// pick-ups lie on a layer of their own that does not collide with the player; the player and the enemies pass into
	// each other, and meet by the enemies' own contact test (a stomp from above, or the player's death)
	const int LayerTerrain = 0, LayerEnemy = 8, LayerPlayer = 10, LayerBonus = 14, LayerPlat = 21, LayerCloud = 22;

	/// <summary>A named scene object under another, inactive where the code switches it on.</summary>
	static Transform Node(Transform parent, string name, bool active = true, params System.Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go.transform;
	}

	static Transform Prefab(string name, int layer, params System.Type[] components)
	{
		return Engine.Prefab(name, layer, components).transform;
	}

	static Transform Child(Transform parent, string name, params System.Type[] components)
	{
		Transform child = Prefab(name, parent.gameObject.layer, components);
		child.SetParent(parent, false);
		return child;
	}

	static Transform Tile(string name, params System.Type[] components)
	{
		return Prefab(name, LayerTerrain, new[] { typeof(BoxCollider) }.Concat(components).ToArray());
	}

	/// <summary>The prefabs that the code loads from Resources, by path.</summary>
	static GameObject Resource(string path)
	{
		Transform prefab = null;
		if (path.StartsWith("Suits/Player"))
		{
			// each suit: the player's body, a ball of its hit radius (0.45, as the spike tests expect), and the "Visual" child that its animations play on
			prefab = Prefab(path.Substring("Suits/".Length), LayerPlayer, typeof(ControlPlayer), typeof(Rigidbody), typeof(SphereCollider));
			prefab.GetComponent<SphereCollider>().radius = prefab.GetComponent<ControlPlayer>().m_damageHitRadius;
			Child(prefab, "Visual", typeof(Animation));
			SuitPowers(prefab.GetComponent<ControlPlayer>(), path.EndsWith("Super"));
		}
		else if (path == "Fly/GameScreenLogic") prefab = Prefab("GameScreenLogic", LayerTerrain, typeof(GameScreenLogic));
		return prefab?.gameObject;
	}
}
