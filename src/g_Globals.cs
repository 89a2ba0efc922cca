using UnityEngine;
using System;

public static class g_Globals
{
	//***** Server stuff
	//The main webserver. We wrap the URL to make it harder to find.
    public const string m_masterServerURL = "8D009jiPBlAHQ1Z4yK+YbUmSzq6FNY6ERxflTyN6qhPneHP23Slal5SFj3D4792a";
    public const string m_defaultBaseURL = "sx4eoNMF99ZE7ynWmxkH8r8bX/hUqSKlG9QTrivb1IY=";
	public const string m_billingVersionSuffix = "v2";
	public const string m_billingBaseURL = "com.dratalor.starlit.v2";
	
	//***** Scene indexes.
	public const int m_sceneBoot = 0;
	public const int m_sceneMainMenu = 1;
	public const int m_sceneGameBase = 2;
	public const int m_sceneTutorials = 10;
	public const int m_sceneAlbum = 11;
	public const int m_cutsceneBase = 12;
	public const int m_sceneBonus = 20;
	public const int m_sceneEndless = 21;
	
	//***** Some values.
	//Shared locally and on the server files.
	public const int m_lifeRegenSeconds = 900;
	public const int m_nextOfferSeconds = 172800; //2 days
	public const int m_maxWorlds = 8;
	public const int m_maxLevelsPerWorld = 8;
	public const int m_maxChallenges = 99;
	public const int m_maxLevelsPerChallenge = 8;
	/// <summary>
	/// World and level counts are compile-time constants; changing them changes every array and
	/// save slot sized by them.
	/// </summary>
	public const int m_maxLevels = m_maxWorlds * m_maxLevelsPerWorld; //64
	public const int m_maxSuits = 10;
	public const int m_maxChallengeLevels = m_maxChallenges * m_maxLevelsPerChallenge;
	public const int m_initialTokens = 20;
	public const int m_friendsPacksMax = 10;
	public const int m_albumPages = 12;
	public const int m_albumStickersPerPage = 9;
	public const int m_stickerMax = m_albumPages * m_albumStickersPerPage; //108
	public const int m_stickerMaxRepeated = 3000;
	public const int m_stickerSwapsMaxSaved = 20;
	
	public const int m_stickerPackBuyBaseId = 500;

	public const int m_endlessModeUnlockLevel = 8;
	
	public const int m_xpAchievement = 1000;
	public const int m_xpSticker = 1000;
	public const int m_xpPageAlbum = 10000;
	public const int m_diamondPageAlbum = 50;

	/// <summary>
	/// Base values; MaxLives and InitialHearts add the diamond awards to them.
	/// </summary>
	public static int m_maxLives_Note = 10;
	public static int m_initialHearts_Note = 2;
	
	//***** Game stuff.
	
	//Game and platform strings
	public static string m_gameName = "Starlit Adventures";
	public static string m_gameBundleId = "com.dratalor.starlit";
	public static string m_gameAppleId = "YOUR_APPLE_APP_ID";
	public static string m_gamePlatform = "Android"; //One of: "iOS", "Android", "Windows"
	public static string m_gameVersion = "3.101";
	
	/// <summary>
	/// Indexed by the save's language index, so it needs an entry for every language index.
	/// </summary>
	public static char[] m_languageNumberSep = { ',', '.', '.', '.', '.', '.' }; //Points separator for each language. First is default
	public static string[] m_availableLanguages = { "Chinese", "ChineseTraditional" };

	/// <summary>
	/// Indexed by gadget number. The first three gadgets have no in-app purchase.
	/// </summary>
	public static string[] m_gadgetIAP = { string.Empty,
										   string.Empty,
										   string.Empty,
										   "suit1_flying",
										   "suit2_snow",
										   "suit3_diving",
										   "suit4_hook",
										   "suit5_electric",
										   "suit6_fire",
										   "suit7_dragon" };
	
	//The server base URL
	public static string m_serverBaseURL = string.Empty;
	
	//World configuration.
	public static string[] m_worldNames = { "Parallel Peaks",
											"Snow Mountains",
											"Sunny Falls",
											"Green Woods",
											"Cog Tower",
											"Mirage Desert",
											"Lava Chambers",
											"Shadow Pit" };
	
	/// <summary>
	/// Indexed by world, so each array needs one entry per world, m_maxWorlds in all.
	/// </summary>
	public static int[] m_worldStarPrice = { 0, 14, 30, 48, 68, 88, 108, 128 };
	
	public static int[] m_worldGoldenStarPrice = { 0, 2, 5, 8, 11, 14, 17, 20 };
	
	//**** Gadget configuration for Game.
	public static Gadget m_gadget = Gadget.Arrow;
	public static int[] m_gadgetLevel = { 0, 1 , 3, 4, 4, 4, 4, 4, 4};
	/// <summary>
	/// Indexed by gadget number; GetSuitIndex reverses this lookup.
	/// </summary>
	public static char[] m_gadgetChar = { 'C' // none, Chris
										, 'A' // arrow, Arcia
										, 'B' // bomb, Bapio
										, 'S' // raincoat/flying, Skiin
										, 'W' // snowball, Woogy
										, 'H' // hook, Hellen
										, 'D' // deepsea, Daniel
										, 'F' // electric, Flinx
										, 'E' // calor/fire, Ember
										, 'L' }; // dragon, Loomi
	
	//**** Tokens configuration. Names are used to locate objects in the GUI.
	public static string[] m_stickerTokens = { "stickers_1", "stickers_5", "stickers_10", "stickers_20" };
	//One time offers.
    public static string[] m_promoIAP = new string[2] { "promo1_mega", "promo2_happy" }; //Must match those enums!;

	public static int m_lastGadgetSelected = -1;

    public static string[] suitsName = { "Suits_Name_None", "Suits_Name_Arrow", "Suits_Name_Bomb", "Suits_Name_Wings", "Suits_Name_Snowball", "Suits_Name_Diving", "Suits_Name_Hook", "Suits_Name_Electric", "Suits_Name_Fire" };

	/// <summary>
	/// Unknown letters map to 0, the no-gadget suit.
	/// </summary>
	public static int GetSuitIndex(char suit)
	{
		for (int i = 0; i < m_gadgetChar.Length; i++)
		{
			if (m_gadgetChar[i] == suit)
			{
				return i;
			}
		}
		return 0;
	}

	public static int MaxLives()
	{
		int awardLive = 0;
		
		awardLive = PlayerDiamondManager.Award_Lives;
		
		int lives_max = m_maxLives_Note + awardLive;
		return lives_max;
	}
	
	public static int InitialHearts()
	{
		int awardHeart = 0;
		
		awardHeart = PlayerDiamondManager.Award_Hearts;
		
		int hearts = m_initialHearts_Note + awardHeart;
		return hearts;
	}
	/// <summary>
	/// Throws if the name is not a Gadget member.
	/// </summary>
	public static int GetSuitIndex(string gadget)
	{
		return (int)Enum.Parse(typeof(Gadget), gadget);
	}
}
