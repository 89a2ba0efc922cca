/*
 * Runs the game to its main menu and checks two kinds of tooling there. A cheat code can be typed
 * after a long touch near the screen's top-right corner, but it is accepted only while the debug
 * build setting is in the environment, and its effect is still there after the save is read back.
 * Editor helpers, run on the menu's UI root through Program.Helper, collect its labels and report
 * sprite use in its atlas.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorAndCheatTests
{
	/// <summary>
	/// Holds a touch 30 pixels in from the right edge and 20 from the top for 120 frames, then
	/// lifts it and runs one more frame with no touch.
	/// </summary>
	static void HoldCornerTouch()
	{
		Input.SetTouch(new Vector2(Screen.width - 30, Screen.height - 20));
		for (int i = 0; i < 120; i++) Engine.Frame();
		Input.EndTouch();
		Engine.Frame();
	}

	[Fact]
	public void ACheatCodeTypedAfterACornerTouchInADevelopmentBuildTakesEffectAndIsSaved()
	{
		// Clears the setting so the first try runs as a release build.
		Environment.SetEnvironmentVariable(Debug.DebugBuildSetting, null);
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		Assert.True(g_SaveData.m_curPlayer.GetLevelsUnlockedCount() < g_Globals.m_maxLevels);

		HoldCornerTouch();
		// Without the setting, the typed code is refused.
		Assert.False(TouchScreenKeyboard.Finish("UnlockAll"));

		Environment.SetEnvironmentVariable(Debug.DebugBuildSetting, "1");
		// The finally block clears the setting even if an assert fails, so later tests run as
		// release builds.
		try
		{
			HoldCornerTouch();
			Assert.True(TouchScreenKeyboard.Finish("UnlockAll"));
			Engine.Frame();
		}
		finally { Environment.SetEnvironmentVariable(Debug.DebugBuildSetting, null); }

		// Rereads the stored preferences and loads the save from them, so the unlock count comes
		// from what was written and not from memory.
		PlayerPrefs.Reload();
		Assert.True(g_SaveData.Load());
		Assert.Equal(g_Globals.m_maxLevels, g_SaveData.m_curPlayer.GetLevelsUnlockedCount());
	}

	[Fact]
	public void AHelperPlacedOnTheMenusUIRootKeepsEveryLabelUnderIt()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));
		GameObject root = GameObject.Find("UI Root");

		var helper = (CollectLabels)Program.Helper("CollectLabels", "CollectSprites", "UI Root", new string[0]);

		Assert.NotEmpty(helper.m_labelList);
		// The helper keeps every label under the root, inactive ones included, in the same order
		// GetComponentsInChildren returns them.
		Assert.Equal(root.GetComponentsInChildren<UILabel>(true), helper.m_labelList);
	}

	[Fact]
	public void TheHelpersKeepWhatTheyCollectedAndReadTheMenusAtlasAndFont()
	{
		Player.Start();
		Assert.True(Player.RunUntil(() => Application.loadedLevel == g_Globals.m_sceneMainMenu));

		var labels = (CollectLabels)Program.Helper("CollectLabels", "CollectSprites", "UI Root", new[] { "m_labelFontConsider=true", "m_labelFont=UI Root/Font" });
		// A second call by the same name gives back the same instance. After it, every kept
		// label's symbol style is Colored.
		Assert.Same(labels, Program.Helper("CollectLabels", "SetSymbolStyle", "UI Root", new string[0]));
		Assert.Equal(GameObject.Find("UI Root").GetComponentsInChildren<UILabel>(true).Length, labels.m_labelList.Count);
		Assert.All(labels.m_labelList, l => Assert.Equal(UIFont.SymbolStyle.Colored, l.symbolStyle));

		// the daily sign-in's buttons show the atlas's ButtonOrange
		Assert.True(Player.RunUntil(() => GameObject.Find("UI Root").GetComponentsInChildren<UISprite>(true).Any(s => s.spriteName == "ButtonOrange")));
		var atlas = (CheckAtlasUsage)Program.Helper("CheckAtlasUsage", "CollectSprites", "UI Root", new[] { "atlas=UI Root/Atlas" });
		Assert.Contains(atlas.usageList, u => u.spriteName == "ButtonOrange" && u.count > 0);
	}
}
