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
		switch (index)
		{
			case 0:
				Root("Main Camera", typeof(Camera)).tag = "MainCamera";
				Root("SystemTimeManager", typeof(SystemTimeManager));
				Root("ADInit", typeof(ADInit));
				break;
			default:
				Root("Main Camera", typeof(Camera)).tag = "MainCamera";
				break;
		}
	}
}
