/*
 * Declares the enums that the game uses as state and category values: screen states and game
 * modes, in-game, endless, scoring, boot and cutscene steps, enemy behaviors, death modes,
 * gadgets, sharing platforms, store and album states. Most enums take implicit values counting up
 * from zero, so inserting a member in the middle renumbers every later member. Only Platform,
 * DieMode, Gadget, ChallengeType, ChallengeState, FlowerState and RecordTabType give explicit
 * numbers, and those numbers stay fixed if the lines are reordered.
 */
using UnityEngine;

/**
 * 通过C#提供状态控制
 * 定义各种需要使用状态机的枚举
 * 暂时不考虑回退操作
 */
/// <summary>
/// 存储游戏中出现的枚举状态
/// 游戏状态区（0-30）
/// </summary>
public enum GameState
{
    /// <summary>
    /// Null is the first member and equals zero, so a GameState field that is never assigned reads
    /// as Null; InGameState, EndlessState, ScoreState, AlbumState and the sticker status enums
    /// follow the same rule.
    /// </summary>
    Null = 0,
    Intro,
    Announce, //公告
    Start,
    Fall,
    UpChallenges,//上移至 挑战列表
    ChallengeList, //挑战列表
    Lottery, // 神秘盒子
    CheckNet, //与服务器连接等待界面  其实可以不用这种方式 直接弹出对话框（弹出框方式包括：输入框/选择框/确叹号等类型）
    ChallengeMap,
    ChooseSuit,
    ChristmasGift,
    SuitGift,
    FallEndless,
    Settings,
    Map,
    EndlessMode,
    RankingTopFriends,
    RankingsLevel,
    Achievements,
    DialogGeneric,
    DialogEULA,
    Suits, //商店界面
    HelpSuit, //Suit 帮助界面
    UpgradeSuits,
    UpgradeSuitHelp,
    Exit
};

/**
 * 存储游戏中出现的枚举状态
 * 游戏模式选择（0-15）
 */
public enum GameMode
{
    /// <summary>
    /// No member is named Null here, so the default value of a GameMode is Story, the zero member.
    /// </summary>
    Story,
    BonusStage,
    Endless,
    Challenge,
};

/**
 * 存储游戏中出现的枚举状态
 * 游戏内的状态区（0-7）
 */
public enum InGameState
{
    Null = 0,
    Playing,
    Pause,
    Continue,
    EndOfLevelCount,
    EndOfLevelHighScore,
    EndOfLevelRankings,
    EndOfLevelBonus
};

public enum EndlessState
{
    Null = 0,
    Playing,
    Pause,
    Continue,
    EndOfLevelCount,
    EndOfLevelHighScore
};

public enum EndlessGlueType
{
    Bonus,
    PowerUp,
    PowerUp2,
    PowerUp3,
    Treasure
};

/**
 * 存储游戏中出现的枚举状态
 * 游戏分数结算区（0-15）
 */
public enum ScoreState
{
    Null = 0,
    ShowScore,
    CountScore,
    CountXP,
    ShowBonus,
    ShowHearts,
    ShowPoints,
    ShowXP,
    NewHighScore,
};

/**
 * 存储游戏中出现的枚举状态
 * 游戏内切换UI的枚举类型（0-10）
 */
public enum FadeMode
{
	/// <summary>
	/// Null is the last member here, with value 2, so a FadeMode that is never assigned reads as
	/// Exit, not Null.
	/// </summary>
	Exit,
	Enter,
	Null,
};

/**
 * 与FacebookController配合的枚举
 * （0-5）
 */
public enum FacebookState
{
    /// <summary>
    /// Null is 5, the last member, so an unassigned FacebookState starts as AwaitingConnection.
    /// </summary>
    AwaitingConnection,
    RetrievingInfoMyself,
    RetrievingInfoFriends,
    RetrieveInfoServer,
    Ready,
    Null,
};

/**
 * 与HomeController配合的枚举 和BootController
 * 进游戏相关界面
 * （0-6）
 */
enum BootState
{
    /// <summary>
    /// The enum has no access modifier, so it is internal to its assembly. Null is the zero member.
    /// </summary>
    Null,

    // 外部
    CheckAndroidPack,
    GetAndroidPackInfo,
    DownloadAndroidPack,
    ErrorAndroidPack,
    LoadMainMenu,
	ActivateScene,
};

/**
 * levelController
 * level内关卡解锁状态枚举
 * （0-10）
 */
public enum LevelState
{
    Locked,
    UnlockedNew,
    UnlockedNeverPlayed,
    Unlocked,
};

/**
 * SuitController
 * 战士解锁枚举
 * （0-10）
 */
public enum SuitState
{
    Locked,
    UnlockedNew,
    Unlocked,
};

/**
 * 控制Log的显示
 * 对应Cut 04 过场动画
 * （0-20）
 */
public enum CutsceneState
{
    None = 0,
    C1_Stay,
    C1_Dig,
    C1_Fall,
    C2_Move,
    C2_Dig,
    C2_Open,
    C2_End,
    C2_Wait,
    C3_Victory,
    C3_Wait,
    C4_WaitPlayer,
    C4_FocusBoss,
    C4_WaitBoss,
    C4_FocusPlayer,
	CE1_EndlessStart,
	CE2_EndlessEnd
};

// Enums for enemies
public enum EnemyBehavior
{
    SimpleHoriz,
    StopHoriz,
    SimpleVert,
    StopVert,
    SimpleBoth,
    TowerHoriz,
    WallMove,
    Static,
    ZombieHoriz,
    PathMove,
    PathMoveGhost
};

// Enums for maps
public enum LiquidTileType
{
    Air,
    Solid
};

public enum AnimDeathMode
{
    FallForward,
    FallForwardInverse,
    FallDown
};

public enum DieMode
{
	/// <summary>
	/// Every value from 0 to 19 is written out, so each death mode keeps its number if the lines
	/// are reordered.
	/// </summary>
	Null = 0,
	Alone = 1,
	SmashTile = 2,
	SqueezeTile = 3,
	SmashCharacter = 4,
	Bomb = 5,
	Shock = 6,
	Arrow = 7,
	Shot = 8,
	Water = 9,
	Fire = 10,
	Frozen = 11,
	FrozenPlayer = 12,
	GroundSpikes = 13,
	RoofSpikes = 14,
	Hook = 15,
	Bubble = 16,
	Latern = 17,
	TrapSaw = 18,
	Telefrag = 19,
};

public enum Platform
{
    //分享的方式

    SINA = 0,               //分享图片到新浪微博  

    WEIXIN = 1,             //分享图片微信好友
    WEIXIN_CIRCLE = 2,      //分享图片到微信朋友圈

    QQ = 3,
    QZONE = 4,
    RENREN = 5,
    DOUBAN = 6,
    LAIWANG = 7,
    LAIWANG_CIRCLE = 8,
    YIXIN = 9,
    YIXIN_CIRCLE = 10,

    TWITTER = 12,             //分享给推特
    INSTAGRAM = 13,

    /// <summary>
    /// SMS and EMAIL take implicit values that follow INSTAGRAM = 13, which gives 14 and 15.
    /// TENCENT_WEIBO = 16 therefore does not collide with them, and no member uses 11.
    /// </summary>
    SMS,
    EMAIL,


    //增加一个新的平台
    TENCENT_WEIBO = 16,
};

public enum StoreType
{
    Suit,
    Upgrade,
    Diamond,
    Sticker,
}

public enum PanelCenteringMode
{
    Left,
    Center,
    Right,
}

//gadget的名字
public enum Gadget
{
    /// <summary>
    /// Reward.GetRewards picks a member by testing each name from Enum.GetNames for the first three
    /// characters of a reward name, for example 'Arr' matches Arrow. A later match in that loop
    /// replaces an earlier one, so a new name that contains an existing three-letter piece can
    /// change which gadget is chosen.
    /// </summary>
    None = 0,
    Arrow = 1,
    Bomb = 2,
    Wings = 3,
    Snowball = 4,
    Diving = 5,
    Hook = 6,
    Electric = 7,
    Fire = 8,
    Dragon = 9
}
//挑战类型
public enum ChallengeType
{
    /// <summary>
    /// Values start at 1, so default(ChallengeType), which is 0, matches no named member.
    /// </summary>
    normal = 1,
    Christmas = 2
}

public enum ChallengeState
{
    notOpen = 0,       
    locked = 1,        
    unLocked = 2,      
}

//Christmas
internal enum FlowerState
{
	/// <summary>
	/// Like BootState, this enum is internal, and its four values are explicit.
	/// </summary>
	Idle = 0,
	Growing = 1,
	Ready = 2,
	Taken = 3
}

//Enum of Story Suit Tutorial
public enum StorySuitTutorial
{
    Null,
    Stage_2,
	Stage_3,
	Stage_4,
	Stage_5
};

public enum RecordTabType
{
	PlayerRecord=0,
	StatsRecord
}

public enum StarType
{
	None,
	Normal,
	Golden
}

public enum SongType
{
    None,
    Level,
    Boss
};

public enum SetTileFX
{
    None,
    Fall,
    PushLeft,
    PushRight
};

public enum ShowTutorial
{
    None,
    BasicButtons,
    Action,
    Super
};

public enum PlayerRankingsState
{
    Loading,
    Full,
    Empty
};

public enum PlatformAxis
{
    Horiz,
    Vert
};

//albumController 的状态
public enum AlbumState
{
    Null = 0,
    ViewAlbum,
    FirstTutorial,
    ViewNotifications,
    ViewPicture,
    SwipePack,
    OpenPack,
    ShowPack,
    BuyPack,
    TradeSticker,
    ShowSticker,
};

public enum StickerSwapStatus
{
    Null = 0,
    Working,
    Ok,
    Error
};

public enum StickerPackOpenStatus
{
    Null = 0,
    Working,
    Ok,
    Error
};

public enum PlumeType
{
    Points,
    Gems,
    Stamps,
    Key,
    Chest,
    Token,
}

public enum PayType
{
    Money,
    Diamond,
}
