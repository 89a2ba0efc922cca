// The scene table: what Unity's build settings and scene files would give. Index, name and the
// root objects with their components, taken from the code's own clues (g_Globals' scene indexes,
// the names compared with Application.loadedLevelName). Inspector fields that no scene file
// fills get blank placeholders from the engine stand-in.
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
				Root("SaveGame", typeof(SaveGame));
				Root("SyncGame", typeof(SyncGame));
				Root("ExternalSDKTools", typeof(ExternalSDKTools));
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
				Root("UI Root", typeof(UIManagerMain));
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
	}
}
