using System;
using System.Collections.Generic;
using UnityEngine;

#region Observer

#pragma warning disable

/// <summary>
/// Plain codes, not bits; only Hover and Changed carry a value, as their notes say.
/// </summary>
public enum ViewEventType
{
    Default = 0,   // 기본 호출

    // Input, 입력관련
    Click   = 1,   // none         : 클릭 시
    Drag    = 2,   // none         : 드래그 시작
    Drop    = 3,   // none         : 드래그 종료
    Select  = 4,   // none         : 선택 상태의 켜질 시
    Deselect= 5,   // none         : 선택 상태가 꺼질 시
    Hover   = 6,   // bool         : toggle 방식으로 마우스가 올라올 시
    Changed = 7,   // newValue(any): 변경 여부 (InputField 등에서 사용하며, 타입에 따라 변경이 필요한 경우가 있음)
}

#endregion

/*
 *  유니티 전용 Enum 및 인터페이스
 */
public enum PlayMode : int
{
    /// <summary>
    /// Explicit int values 0 to 4; keep them fixed wherever modes are stored or compared as ints.
    /// </summary>
    GameMode = 0,
    MenuMode = 1,
    CutSceneMode = 2,
    InGameCutSceneMode = 3,
    PauseMode = 4,
    Testing = 5
}
/*
 * PlayerModel관련
 */


public enum PlayerSkillType
{
    Default,
    MultiThrow,
    TestOption1,
    TestOption2,
    None
}
/// <summary>
/// Serializable so it can be set in the Unity Inspector; key and value are both plain strings.
/// </summary>
[Serializable]
public struct PlayerDataInjectConfig
{
    public string DataKey;
    public string DataValue;
}


public enum PlayerCollisionType
{
    Idle,
    Jump,
    AirJump,
    Falling,
    Dash,
    DashAttack,
    ClimbJump,
    Airing,
    Sit,
    Attack,
    UpCornerJump,
    Hit
}
/// <summary>
/// Ground and Air are separate bits, so both or neither may be set; e.g. Ground | DirectionMove =
/// 5.
/// </summary>
[Flags]
public enum PlayerPhysicsFlags
{
    Ground = 1 << 0,  // 1
    Air = 1 << 1,  // 2
    DirectionMove = 1 << 2,  // 4
    GravityDirectionMove = 1 << 3   // 8
}

public enum PlayerSoundType
{
    Run,
    Jump,
    Dash,
    AirJump,
    ThrowShuriken,
    RunReady,
    Land,
    WallHang,
    WallJump,
    WallUp,
    WallDown,
    WallFallDown,
    ShurikenDash,
    ShurikenEnemyDash,
    Hit,
    ShurikenAttack1,
    ShurikenAttack2,
    ShurikenDashFail,
    Revival,
    JumpAttack,
    StrongAttack,
    DieSnapShot,
}

/// <summary>
/// text and textLocKey have gamepad counterparts, and autoHideSeconds goes with autoHide.
/// </summary>
[Serializable]
public struct NoticeConfig
{
    public string text;
    public string textLocKey;
    public string gamepadText;
    public string gamepadTextLocKey;
    public bool darkenOnComplete;
    public bool canvasOverride;
    public bool blockInput;
    public bool autoHide;
    public float autoHideSeconds;
    public int anchorIndex;
    public bool replacePrevious;
}

/// <summary>
/// A struct holding a List reference, so copies share the same pages list.
/// </summary>
[Serializable]
public struct PopUpConfig
{
    public float delayBeforeShow;
    public List<PopUpPageData> pages;
}

/// <summary>
/// StateName is a plain string such as IdleState, so the state is named, not typed.
/// </summary>
[Serializable]
public struct StateInjectConfig
{
    public string TargetID;
    public string StateName;    // IdleState, MoveState...
}

[Serializable]
public struct InvincibleEntityConfig
{
    public string TargetID;
    public bool Invincible;     // 무적 여부...
}

/***************************************
 *  적 캐릭터 전용 Flags
 ***************************************/
namespace Enemy
{
    /// <summary>
    /// Implementations must use these member names exactly, including RogicUpdate.
    /// </summary>
    public interface IEnemyState
    {
        void Enter();
        void Exit();
        void HandleInput();

        void RogicUpdate();
        void PhysicsUpdate();
    }
}

namespace Enemy.StateMachine
{
    /// <summary>
    /// Unity stores the integer value, so keep Peaceful, Neutral and Wild in this order.
    /// </summary>
    [Serializable]
    public enum e_EnemyCharacterType
    {
        Peaceful,   // 온순
        Neutral,    // 중립
        Wild,       // 난폭
        NonAction,
        CCTV
    }
}
#pragma warning restore
