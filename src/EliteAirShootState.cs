/*
 * A boss state that teleports the boss to a fixed point and fires a pattern of pooled projectiles
 * described by one EliteAirAttackInfo. OnUpdate plays the teleport animations, runs Attack,
 * optionally plays the reload animation and then reports success. OnStart resets the one-based
 * shot counter that Attack advances. Upper and Side fire the entries one by one, each at its own
 * animation frame. SameTime fires them all after the first entry's frame and then waits the
 * pattern's post delay.
 */
using System.Collections;
using System.Linq;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using VelvaBex.RunTime;
using UnityEngine;

public class EliteAirShootState : BossStateNode
{
    [SerializeField]
    [Header("사격 위치")]
    public EliteTeleportInfo ShootPoistionInfo;

    [SerializeField]
    [Header("공격 정보")]
    private EliteAirAttackInfo attackInfo;

    [SerializeField]
    [Header("사격 타입")]
    public ShootType shootType;

    [SerializeField]
    [Header("사격 각도")]
    public float RangeRotation;

    [SerializeField]
    [Header("사격 위아래반전")]
    public bool FlipShootVerticalDirection;

    [SerializeField]
    [Header("사격 좌우반전")]
    public bool FlipShootDirection;

    [SerializeField]
    [Header("사격 각도")]
    public float RangeAngle = 180f;

    [SerializeField]
    [Header("장전 애니메이션")]
    public bool ReloadAnimation = true;

    [FoldoutGroup("Debug", "")]
    public float ShootDistance = 50f;

    public EliteAirAttackInfo AttackInfo => attackInfo;

    /// <summary>
    /// One-based: shot n uses list entry n - 1, and the loop ends once it passes the list count.
    /// </summary>
    private int currentAttackIndex = 1;
    private float attackAngle;
    private float stepAngle;

    protected override void OnStart()
    {
        this.currentAttackIndex = 1;
        this.boss.Gravity = 0f;
        this.boss.IsPairing = false;

        // At least two shots are counted, so one entry does not divide by zero.
        var totalAttacks = Mathf.Max(2, AttackInfo.AttackFrameList.Count);
        // With RangeAngle 180 and five entries, stepAngle is 180 / 4 = 45; with zero or one entry
        // the divisor is 1, giving 180.
        stepAngle = RangeAngle / (totalAttacks - 1);
        RotationGFX(false);
    }

    protected override void OnStop()
    {
        this.PrintLog("AirShoot Stop");
        RotationGFX(false);
    }

    protected override void OnSuccess()
    {
        RotationGFX(false);
        this.Blackboard.OnPatternSuccess();
    }

    protected override IEnumerator OnUpdate()
    {
        // The previous state can set SkipTeleport to skip the teleport-out animation; the flag is
        // cleared here, so only this one run skips it.
        if (!this.boss.SkipTeleport)
        {
            this.boss.Change2TeleportReadyAnimation();
            this.SetHardWall(true);
            yield return this.CheckAnimationEnd();
        }
        else
        {
            this.boss.SkipTeleport = false;
        }

        this.boss.OnTeleport((Vector3)this.ShootPoistionInfo.Position + this.boss.StartPosition);

        this.boss.Change2TeleportEndAnimation();
        this.SetHardWall(false);

        yield return this.CheckAnimationEnd();
        this.OnLogPosted?.Invoke(new BTLogEntry($"공중공격: {this.currentAttackIndex}", BTLogType.Info));

        yield return Attack();

        if (this.ReloadAnimation)
        {
            // IsPairing is true only for the length of the reload animation.
            boss.IsPairing = true;
            this.boss.Change2ReloadAnimation();

            yield return this.CheckAnimationEnd();
            boss.IsPairing = false;
        }

        this.Success();
    }

    private IEnumerator Attack()
    {
        switch (shootType)
        {
            case ShootType.Upper:
            case ShootType.Side:
                {
                    // The vertical flip drives both the animator's Flip parameter and, below, the
                    // reversed order in which entries are fired.
                    this.boss.Animator.SetBool(GetAnimationParameter.Flip, this.FlipShootVerticalDirection);
                    this.boss.ChangeAnimation(this.shootType == ShootType.Upper
                        ? GetAnimationParameter.AirShot
                        : GetAnimationParameter.SideShot);

                    this.boss.Flip(this.FlipShootDirection);

                    if (this.shootType == ShootType.Upper)
                    {
                        this.boss.PlayBossVoice("AirShotVoice", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
                    }
                    else
                    {
                        this.boss.PlayBossVoice("SlideShotVoice", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
                    }

                    var endIndex = this.attackInfo.AttackFrameList.Count;
                    // Compares the zero-based entry index against the count, so each entry fires
                    // once.
                    while (this.currentAttackIndex - 1 < endIndex)
                    {
                        var realIndex = this.currentAttackIndex - 1;

                        if (this.FlipShootVerticalDirection)
                        {
                            // Reverses the order: with three entries, shots 1, 2 and 3 use entries
                            // 2, 1 and 0.
                            realIndex = endIndex - this.currentAttackIndex;
                        }

                        // This local shadows the field: it is the single entry, while
                        // this.attackInfo still names the whole pattern for speed and projectile
                        // name.
                        var attackInfo = this.attackInfo.AttackFrameList[realIndex];
                        // A horizontal flip mirrors both the direction and the offset by negating
                        // x; y is kept.
                        float flipMultiplier = this.FlipShootDirection ? -1f : 1f;

                        Vector3 currentDirection = attackInfo.Direction;
                        currentDirection.x *= flipMultiplier;

                        var initialAttackOffset = attackInfo.AttackOffset;
                        initialAttackOffset.x *= flipMultiplier;

                        // The spawn point is taken relative to the collider center before waiting
                        // for the attack frame.
                        var attackPosition = initialAttackOffset + this.boss.Collision2D.GetCenter();

                        // Angle in degrees of the mirrored direction, used as the projectile's z
                        // rotation; direction (1, 1) gives 45, and after a flip (-1, 1) gives 135.
                        float initialAngle = Mathf.Atan2(currentDirection.y, currentDirection.x) * Mathf.Rad2Deg;

                        // Timing comes from the same entry as the shot data.
                        yield return CheckAttackFrame(attackInfo.AttackFrame);

                        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(this.attackInfo
                            .ProjectileName);

                        projectile.transform.position = attackPosition;
                        projectile.transform.rotation = Quaternion.Euler(0, 0, initialAngle);
                        projectile.Shoot(1, this.attackInfo.Speed, boss);

                        Singleton<FmodSfxPool>.Instance.PlaySound("HoleShot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

                        this.currentAttackIndex++;
                    }

                    // This branch does not wait for PostDelay; only SameTime does.
                    yield return CheckAnimationEnd();
                    break;
                }

            case ShootType.SameTime:
                {
                    this.boss.ChangeAnimation(GetAnimationParameter.HoleShot);
                    // Only the first entry's AttackFrame is used here, so the list needs at least
                    // one entry.
                    yield return CheckAttackFrame(this.attackInfo.AttackFrameList[0].AttackFrame);
                    // The horizontal flip is applied after the attack frame, just before the
                    // volley.
                    this.boss.Flip(this.FlipShootDirection);
                    Singleton<FmodSfxPool>.Instance.PlaySound("HoleShotVoice", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
                    // Every entry is fired, all on the same frame.
                    while (this.currentAttackIndex <= this.attackInfo.AttackFrameList.Count)
                    {
                        var attackInfo = this.attackInfo.AttackFrameList[this.currentAttackIndex - 1];
                        float flipMultiplier = this.FlipShootDirection ? -1f : 1f;

                        Vector3 currentDirection = attackInfo.Direction;
                        currentDirection.x *= flipMultiplier;

                        var initialAttackOffset = attackInfo.AttackOffset;
                        initialAttackOffset.x *= flipMultiplier;

                        var attackPosition = initialAttackOffset + this.boss.Collision2D.GetCenter();

                        float initialAngle = Mathf.Atan2(currentDirection.y, currentDirection.x) * Mathf.Rad2Deg;

                        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(this.attackInfo.ProjectileName);

                        projectile.transform.position = attackPosition;
                        projectile.transform.rotation = Quaternion.Euler(0, 0, initialAngle);
                        projectile.Shoot(1, this.attackInfo.Speed, boss);

                        Singleton<FmodSfxPool>.Instance.PlaySound("HoleShot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

                        this.currentAttackIndex++;
                    }

                    yield return CheckAnimationEnd();
                    // PostDelay is read from the pattern, not from the entries.
                    yield return new MyWaitForSeconds(this.attackInfo.PostDelay);
                    break;
                }
        }
    }

    /// <summary>
    /// Upper and Side share one branch and differ only in animation and voice; SameTime fires the
    /// whole list at once.
    /// </summary>
    public enum ShootType
    {
        Upper = 0,
        Side = 1,
        SameTime = 2,
    }
}
