/*
 * Tuning asset for a boss: health, stamina, gravity, lives, thresholds and hit-flash timings read
 * by BossBlackboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
[CreateAssetMenu(fileName = "BossProfile", menuName = "Enemy/Boss/BossProfile", order = 3)]
public class BossProfile : ScriptableObject
{
    /// <summary>
    /// Indexed by weak-point stack count minus one.
    /// </summary>
    public float[] WeakPointRangeScale;
    public float MaxHealth;
    public float MaxStamina = 150;
    public float StaminaRecover = 5;
    public float StaminaCost;
    public float Gravity;
    public float RangeLerpAngleSpeed;
    public float CounterDamagedThreshold;
    public int MaxLife;
    /// <summary>
    /// Health ratios, indexed by the current phase minus one.
    /// </summary>
    public List<float> PhaseChangeHealthPercentages = new();
    public float ShurikenDashHitEffectTime;
    public float DashAttackHitEffectTime;
    public float AttackHitEffectTime;
    public float HitEffectBrightness;
}
