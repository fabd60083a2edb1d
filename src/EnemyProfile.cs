/*
 * Per-enemy-type tuning asset, plus three serializable helper classes that it nests. The profile
 * carries sight, attack, leash and movement values, a list of attacks, ranged and retreat
 * settings, and defence and blocking settings. The helpers describe one attack, a curve-driven
 * movement, and an attack's timing, damage and hit box. IsDebug and EnemyStateMachine are marked
 * NonSerialized, so they hold only runtime values and are never saved with the asset.
 */
using System;
using System.Collections.Generic;
using VelvaBex.RunTime;
using Enemy.StateMachine;
using Rito.InspectorAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyScriptableObject", menuName = "Enemy/EnemyScriptableObject", order = 3)]
[Serializable]
public class EnemyProfile : ScriptableObject
{
    public EnemyType EnemyType;
    public Vector2 v2_SightRange;
    public Vector2 v2_BackSightRange;
    /// <summary>
    /// Three entries, one for each possible weak-point count.
    /// </summary>
    public float[] WeakPointRangeScale = new float[3] { 1f, 2f, 3f };
    public Vector2 AttackRange;

    public float f_maximumHealth;
    public float MaximumDefence;
    public float RefundStamina;
    public float RefundSkillPoint;
    public float f_StunDamage;
    /// <summary>
    /// A value of zero or below makes the check patterns treat the player as always within leash.
    /// </summary>
    public int LeashRange;
    public float f_PatrolSpeed;
    /// <summary>
    /// The door pattern restores this speed after its attack.
    /// </summary>
    public float f_ChaseSpeed;
    public float PatrolWaitTime;
    public float LeashWaitTime;
    /// <summary>
    /// 공격 정보
    /// </summary>
    public List<EnemyAttackInfo> AttackInfoList = new List<EnemyAttackInfo>();
    /// <summary>
    /// 상급 몹 정보
    /// </summary>
    public string ProjectileName;
    public float ProjectileSpeed;
    public float RangeLerpAngleSpeed;
    public float RangeCloseDistance;
    /// <summary>
    /// float : 도망갈 가중치, int : 추가 거리
    /// </summary>
    public EnemyMovementInfo BackStepMovementInfo = new EnemyMovementInfo();
    public float BackStepWeight = 30;
    public float RunAwayWeight;
    public int RunAwayDistance;
    public int RangeAttackLimit;

    /// <summary>
    /// 방어 정보
    /// </summary>
    public int ShurikenBlockingFrame = 4;
    public Vector2 ShurikenBlockingRange = Vector2.zero;
    public Vector2 ShurikenBlockingPoint = Vector2.zero;
    public float DefenceTime;
    /// <summary>
    /// float : 추가 방어 시간, Vector2 : 방어 성공 판정 범위
    /// </summary>
    public float DefenceWeight;
    public float GroggyTime;

    [NonSerialized] public bool IsDebug;
    [NonSerialized] public EnemyStateMachine EnemyStateMachine;

    public int RangeRotationFrame = 10;
    public float RunAwaySpeed = 15;
    public float RunAwayOffset = 2;
    public int AlarmDistance = 10;
    public float ExplosionTime = 0.5f;
    public float TargetResetMoveSpeed = 10;
    public float ThrowGravity = 15;
    public float ThrowHeight = 15;
    public float RetargetTime = 0.5f;
    public float AttackConfirmTimeScale = 1;
    public Vector2 AttackConfirmBlitRange = new Vector2(0, 0.2f);
    public float DefenceStaminaCost;
    public float DisappearDelayTime = 20;
}
[Serializable]
public class EnemyAttackInfo
{
    public EnemyAttackType AttackType;
    public EnemyAttackCheckInfo AttackCheckInfo;
    /// <summary>
    /// Initialized so that a new attack entry never holds a null movement block.
    /// </summary>
    public EnemyMovementInfo AttackMovementInfo = new EnemyMovementInfo();
}
[Serializable]
public class EnemyMovementInfo
{

    /// <summary>
    /// The door pattern reads this block as CurveMovement(Curve, Distance, Time).
    /// </summary>
    public float Distance;
    public float Time;
    public AnimationCurve Curve;
}
[Serializable]
public class EnemyAttackCheckInfo
{
    public float MeleeDamage;
    public float RangeDamage;
    public float AttackReadyTime;
    public float AttackConfirmTime;
    public int AttackCheckStartFrame;
    public int AttackCheckEndFrame;
    public float AttackPostDelayTime;
    public Vector2 AttackRange;
    public Vector2 AttackPoint;
    public bool IsFacingPlayer;

    public KnockbackInfo KnockBackMovementInfo = new KnockbackInfo();
}
