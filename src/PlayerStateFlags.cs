/*
 * The player's state as bit flags, so several states can be held in one value and tested with
 * masks. Each member is a single power of two from 1 to 2097152. The bit between UpAttack and
 * Throw has no member.
 */
using System;

[Serializable]
[Flags]
public enum PlayerStateFlags
{
    /// <summary>
    /// Zero means no state. Enum.HasFlag on zero always returns true, so test for it with equality.
    /// </summary>
    None      = 0,
    Idle      = 1 << 0,   // 1
    RunReady  = 1 << 1,   // 2
    Run       = 1 << 2,   // 4
    AirJump   = 1 << 3,   // 8
    Attack    = 1 << 4,   // 16,   |- (StateType)
    UpAttack    = 1 << 5,   // 32,   |- (StateType)
    Throw     = 1 << 7,   // 128
    Dash      = 1 << 8,   // 256
    DashAttack= 1 << 9,   // 512,  |- (StateType)
    Sit       = 1 << 10,  // 1024
    Climb     = 1 << 11,  // 2048
    ShurikenDash = 1 << 12,  // 4096
    Hit       = 1 << 13,  // 8192
    Falling = 1 << 14, // 16384
    Jump = 1 << 15,   // 32768
    Landing = 1 << 16,    // 65536
    RunBraking = 1 << 17, // 131072
    JumpAttack = 1 << 18, // 262144
    Dead = 1 << 19,   // 524288
    Spawn = 1 << 20,  // 1048576
    /// <summary>
    /// 포행 상태에서 무적 상태로 지형 탈출, 텔레포트
    /// </summary>
    AllIgnore      = 1 << 21, // 2097152
}
