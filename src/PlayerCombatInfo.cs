/*
 * Holds the player's combat tuning as serializable data: one ScriptableObject asset made from the
 * Player menu, plus nested classes for individual attacks. PlayerCombatProfile collects the global
 * values and embeds a PlayerWeakPointAttackInfo. Each PlayerAttackInfo combines a hit window
 * (PlayerAttackCheckInfo), a lunge (PlayerMovementInfo), knockback and gamepad rumble
 * (PlayerGamePadHapticInfo). PlayerAttackInfos groups the ground, jump and strong attack lists.
 * None of these classes hold logic; for example, PlayerRunTimeData reads the stamina and skill
 * point values, and PlayerInputController plays the rumble data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerAttackInfos
{
    public List<PlayerAttackInfo> AttackInfos = new List<PlayerAttackInfo>();
    public List<PlayerAttackInfo> JumpAttackInfos = new List<PlayerAttackInfo>();
    public List<PlayerAttackInfo> StrongAttackInfos = new List<PlayerAttackInfo>();
    /// <summary>
    /// Unlike the attack lists, these two start as null rather than empty when the class is built
    /// in code.
    /// </summary>
    public List<float> ChromaticAberrationTime = null;
    public List<float> ChromaticAberrationIntensity = null;
}

[System.Serializable]
[CreateAssetMenu(fileName = "PlayerCombatScriptableObject", menuName = "Player/PlayerCombatScriptableObject", order = 5)]
public class PlayerCombatProfile : ScriptableObject
{
    public PlayerAttackProfile AttackProfile;
    public PlayerWeakPointAttackInfo WeakPointAttackInfo = new PlayerWeakPointAttackInfo();

    public PlayerGamePadHapticInfo ShurikenDashHapticInfo = new PlayerGamePadHapticInfo();
    public float ShurikenDashCamStopTime;

    public float DashFadeTime = 0.05f;
    public float DashCoolTime;

    public float AirAttackCoolTime;
    public float InvisibleTime;
    public float InvisibleTerm;
    public float WeakPointSize;

    public float ThrowShurikenCoolTime;
    /// <summary>
    /// PlayerRunTimeData.Initialize copies MaxStamina and MaxSkillPoint from here and starts
    /// stamina at the maximum.
    /// </summary>
    public float MaxStamina = 100f;
    /// <summary>
    /// AddStamina in PlayerRunTimeData compares each gain against this value. Only a gain strictly
    /// above it raises the extra charge event: with 10, a gain of 10 does not and a gain of 12
    /// does.
    /// </summary>
    public float StaminaIncreaseAmount = 10f;
    public float StaminaDefaultCost = 5f;

    public float ShurikenDashBufferTime = 0.2f;
    public float ShurikenThrowBufferTime = 0.2f;
    public float ShurikenDashDamage;
    public float ShurikenMaxDistance;
    public float ShurikenAiringDistance;
    public float ShurikenStackDisappearTime;

    public float CombatIdleTime;
    /// <summary>
    /// Both values are int frame counts, kept separately for ground and air shuriken dashes.
    /// </summary>
    public int GroundShurikenDashFrameStopAmount;
    public int AirShurikenDashFrameStopAmount;

    public float MutipleThrowTimeScale = 0.1f;
    public float MutipleThrowAnimationSpeed = 0.5f;
    public float MutipleThrowDecreaseAmount = 10f;
    public float MutipleThrowMinWaitTime = 0.1f;
    public float MutipleThrowMaxWaitTime = 0.25f;

    public float MutipleThrowShurikenDashDamage = 100f;
    public float MultipleThrowShurikenCameraDis = 30f;
    public float MultipleThrowShurikenDamping = 1f;

    public Vector2 ClosestEnemyCeckBoxSize;
    public float ShurikenDamage;
    public float AirAttackDistance = 0.5f;

    public float MaxSkillPoint = 100f;
    /// <summary>
    /// SetPlayerHp in PlayerRunTimeData clamps HP to OutGameData.StoryModeHp, not to this field.
    /// </summary>
    public int MaxHp = 5;

    public int DashTargetBufferFrame = 5;

    public float AssistHpRecoveryTerm = 10f;
    public float gamePadSnapAssistRadius = 100;
    public float gamePadSnapReleaseDistance = 120;
    public float gamePadSnapReleaseAngle = 30;
    public float gamePadSnapAcquireAngle = 60;
    public float gamePadPlatformAssistDistance = 50;
    public float gamePadPlatformAssistRadius = 10;
    public float gamePadPlatformAssistSpeed = 5;
    public float gamePadPlatformReleaseAngle = 60;
    public float gamePadPlatformReleaseDistance = 60;
    public float gamePadAimRenderTime = 5f;
    public float WindBuffBlinkDuration;
    public float[] WindBuffSpeeds;
    public float[] WindBuffDurations;
}

[System.Serializable]
public class PlayerAttackInfo
{
    public PlayerAttackCheckInfo AttackCheckInfo = new PlayerAttackCheckInfo();
    public PlayerMovementInfo AttackMovementInfo = new PlayerMovementInfo();
    public KnockbackInfo AttackKnockBackInfo = new KnockbackInfo();
    public PlayerGamePadHapticInfo GamePadHapticInfo = new PlayerGamePadHapticInfo();
    public float Damage = 1f;
    public float AddStamina = 0f;
	public float InputBuffer = 0.4f;
    public float PostBuffer = 0.4f;
}

[System.Serializable]
public class PlayerMovementInfo
{
    public float Distance;
    public float Time;
    public float PostTime;
    public AnimationCurve Curve;
}

[System.Serializable]
public class PlayerAttackCheckInfo
{
    /// <summary>
    /// The hit check is active between these two frame numbers. AttackRange and AttackOffset give
    /// the box size and its offset.
    /// </summary>
    public int AttackCheckStartFrame;
    public int AttackCheckEndFrame;
    public Vector2 AttackRange;
    public Vector2 AttackOffset;
}

[System.Serializable]
public class PlayerGamePadHapticInfo
{
    /// <summary>
    /// PlayGamePadMotor multiplies both frequencies by the player's vibration setting and clamps
    /// each to 0..1 before running the motors for Duration.
    /// </summary>
    public float LowFrequency;
    public float HighFrequency;
    public float Duration;
}

[System.Serializable]
public class PlayerWeakPointAttackInfo
{
    /// <summary>
    /// Damages, FrameStop and Offset default to three entries each, matching the three slots of
    /// KnockbackInfos.
    /// </summary>
    public float[] Damages = new float[] { 1f, 1f, 1f };

    public int[] FrameStop = new int[] {3,6,9};
    public float[] Offset = new float[] { 7, 10, 15 };
    public float PostDelay = 0.25f;

    public PlayerAttackCheckInfo AttackCheckInfo = new PlayerAttackCheckInfo();
    public PlayerMovementInfo AttackMovementInfo = new PlayerMovementInfo();
    public KnockbackInfo[] KnockbackInfos = new KnockbackInfo[3];
    public PlayerGamePadHapticInfo GamePadHapticInfo = new PlayerGamePadHapticInfo();
}
