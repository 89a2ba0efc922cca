/*
 * Game-wide enumerations for suits, teleport colors, enemy tentacle states, tile moves and pushes,
 * trap rotation and sides, tips, tutorial steps, world unlock states and suit card modes.
 */
using UnityEngine;

#region Suits

public enum SuitType
{
    Locked = 0,
    Normal = 1,
    Super = 2,
}

#endregion

#region World Teleports

public enum TeleportColor
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Yellow = 3,

    /// <summary>
    /// Max follows the last color, so its value equals the number of colors before it, 4.
    /// </summary>
    Max,
}

#endregion

#region Enemies

public enum TentacleState
{
    /// <summary>
    /// Each zero member such as Null or None is the default value that an unassigned field of its
    /// enum holds.
    /// </summary>
    Null = 0,
    Searching,
    Waiting,
    AttackForward,
    AttackStay,
    AttackBackward,
    BossHit,
    Resting
}

#endregion

#region Tiles

public enum TileMove
{
    None = 0,
    Fall,
    Left,
    Right,
}

public enum TilePush
{
    None = 0,
    Left,
    Right,
}

public enum TilePushResult
{
    Ok = 0,
    Denied,
    TryDig,
}

#endregion

#region Traps

public enum TrapRot
{
    ClockWise = 0,
    CounterClockWise
}

public enum TrapSide
{
    Bottom = 0,
    Left,
    Top,
    Right,
}

#endregion

public enum TipType
{
    tipSuit = 0,
    tipDiamond,
    tipCost,
    tipSticker,
}

#region Tutorial

public enum TutorialState
{
    Null = 0,
    HoldDevice,
    Star,
    SpecialStar,
    Sticker,
    SuitPower,
}

#endregion

#region Upgrades

public enum WorldState
{
    Locked = 0,
    UnlockedNew,
    Unlocked,
}

#endregion

public enum UISuitCardMode
{
    Null = 0,
    Story,
    Endless,
    Upgrade,
}
