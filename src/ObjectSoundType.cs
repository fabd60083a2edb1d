/// <summary>
/// Sound cues for world objects, UI and pickups, each given an explicit value from 0 to 31 with no
/// gaps. Blank lines split the values into groups: general objects, moving platforms, timer events
/// and UI.
/// </summary>
public enum ObjectSoundType
{
    DoorBreak = 0,
    ShurikenBalloonBreak = 1,
    DoorOpen = 2,
    DoorClose = 3,
    SoulEffect = 4,
    SoulEffectDestroy = 5,
    ShurikenHitHardWall = 6,
    ShurikenHitWall = 7,
    SpawnStamp = 8,
    SteamTrap = 9,
    FoxPurr = 10,
    SkillPointGet = 11,
    CashPackHit = 12,
    ShurikenStickBalloon = 13,
    CannonBombExplosion = 14,
    Lever = 15,
    IceMachineLoop = 16,
    IceMachineStart = 17,
    RifleSpawn = 18,

    MovingPlatform = 19,
    TrapPlatform = 20,
    Elevator = 21,

    TimerAct = 22,
    TimerLoop = 23,
    TimerTick = 24,
    TimerOver = 25,
    TimerEnd = 26,
    TimerCameraMove = 27,

    Hover = 28,
    Click = 29,
    GameStart = 30,

    ImugiGet = 31,
}
