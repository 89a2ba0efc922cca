// The scene table: what Unity's build settings and scene files would give. Index, name and the
// root objects with their components, taken from the code's own clues (g_Globals' scene indexes,
// the names compared with Application.loadedLevelName). Inspector fields that no scene file
// fills get blank placeholders from the engine stand-in.
using System.Linq;
using UnityEngine;

public static class Scenes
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
		Resources.PrefabBuilder = Resource;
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
				Root("PlayerDiamondManager", typeof(PlayerDiamondManager));
				Root("SystemTimeManager", typeof(SystemTimeManager));
				Root("ChallengeManager", typeof(ChallengeManager));
				Root("ClientAndSerManager", typeof(ClientAndSerManager));
				Root("UIStoreManager", typeof(UIStoreManager));
				Root("ShareManager", typeof(ShareManager));
				Root("CDKeyManager", typeof(CDKeyManager));
				Root("ADInit", typeof(ADInit));
				break;
			case 1:
				camera.AddComponent<AudioSource>();
				Transform menu = Root("UI Root", typeof(UIManagerMain)).transform;
				Transform map = Node(menu, "Map", false);
				for (int i = 1; i <= g_Globals.m_maxLevelsPerWorld; i++) Node(map, "ButtonLevel" + i.ToString("D2"));
				Root("ScreenStart", typeof(ScreenStart));
				Root("ScreenChallengeMap", typeof(ScreenChallengeMap));
				Root("ChallengeList", typeof(ChallengeList));
				Root("ScreenSuitsManager", typeof(ScreenSuitsManager));
				Root("TipsPanelUI", typeof(TipsPanelUI));
				break;
			case 10:
				camera.AddComponent<SoundMan>();
				Root("UI Root", typeof(Camera), typeof(UIManagerTutorials));
				break;
			case 11:
				Root("UI Root", typeof(Camera), typeof(UIManagerAlbum));
				break;
			case 20:
				Level(camera, typeof(GridWorldBonusLevel), typeof(UIManagerInGame));
				break;
			case 21:
				Level(camera, typeof(GridWorldEndless), typeof(UIManagerEndless));
				break;
			default:
				if (index >= g_Globals.m_cutsceneBase) Root("UI Root", typeof(Camera), typeof(UIManagerCutscene));
				else Level(camera, typeof(GridWorld), typeof(UIManagerInGame));
				break;
		}
	}

	/// <summary>A level scene: the main camera carries the level engine, its sound and water; the UI root its in-game UI.</summary>
	static void Level(GameObject camera, System.Type world, System.Type userInterface)
	{
		camera.AddComponent(typeof(SoundMan));
		camera.AddComponent(typeof(WaterSim));
		var grid = (GridWorld)camera.AddComponent(world);
		grid.m_userInterface = Root("UI Root", typeof(Camera), userInterface);

		// the tile cubes: solid on the layer that the terrain masks test
		grid.m_cubeStatic = Tile("CubeStatic");
		grid.m_cubeEarth = Tile("CubeEarth");
		grid.m_cubeStone = Tile("CubeStone");
		grid.m_cubeBoulder = Tile("CubeBoulder");
		grid.m_cubeCrate = Tile("CubeCrate");
		grid.m_cubeCrystal = Tile("CubeCrystal");
		grid.m_cubeSponge = Tile("CubeSponge");
		grid.m_cubeIce = Tile("CubeIce");
		grid.m_cubeIcePlayer = Tile("CubeIcePlayer");
		grid.m_cubeFrozenWater = Tile("CubeFrozenWater");
		grid.m_cubeDrum = Tile("CubeDrum");
		grid.m_cubeDrain = Tile("CubeDrain");
		grid.m_cubeBonus = Tile("CubeBonus");
		grid.m_cubeSpikesUp = Tile("CubeSpikesUp");
		grid.m_cubeSpikesDown = Tile("CubeSpikesDown");
		grid.m_cubeTeleport = Tile("CubeTeleport", typeof(ControlTeleport));
	}

	const int LayerTerrain = 0, LayerPlayer = 10;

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
			// each suit: the player's body, one unit tall, and the "Visual" child that its animations play on
			prefab = Prefab(path.Substring("Suits/".Length), LayerPlayer, typeof(ControlPlayer), typeof(Rigidbody), typeof(CapsuleCollider));
			prefab.GetComponent<CapsuleCollider>().height = 1f;
			prefab.GetComponent<CapsuleCollider>().radius = 0.45f;
			Child(prefab, "Visual", typeof(Animation));
		}
		else if (path == "Fly/GameScreenLogic") prefab = Prefab("GameScreenLogic", LayerTerrain, typeof(GameScreenLogic));
		return prefab?.gameObject;
	}
}
