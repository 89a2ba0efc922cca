// Stand-in for the Umeng share SDK's Social class (ShareDelegate, OpenShareWithImagePath). No
// share service is reached here: each share is logged and answered through the delegate as
// failed. The delegate takes the game's own Platform enum (src/EnumState.cs), so this file is
// compiled into the game's assembly, not into Stubs (Game.csproj includes it and defines
// GAME_ASSEMBLY). Being a global class there, it hides UnityEngine.Social in every game file, so
// it also hands on Unity's localUser (GameCenter reads Social.localUser).
#if GAME_ASSEMBLY
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Social
{
	public const int c_failedCode = -1;

	public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);

	public static ILocalUser localUser { get { return UnityEngine.Social.localUser; } }

	public static void OpenShareWithImagePath(Platform[] platforms, string text, string imagePath, ShareDelegate callback)
	{
		Debug.Log("Social.OpenShareWithImagePath(" + text + ", " + imagePath + "): no share service");
		if (callback == null || platforms == null) return;
		foreach (Platform platform in platforms)
			callback(platform, c_failedCode, "no share service");
	}
}
#endif
