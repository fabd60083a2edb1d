/*
 * A boss state that teleports to a random ground point and fires projectiles described by a list
 * of EliteGroundAttackInfo entries, in one of three modes. The currentAttackIndex field selects
 * the entry that the attackInfo property returns; OnStart and OnStop reset it to 0, and each mode
 * advances it as shots fire. None fires entries one by one at their animation frames, Player turns
 * toward the player before each shot, and SameTime fires all entries at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using VelvaBex.RunTime;
using UnityEngine;

[Serializable]
public class EliteGroundAttackInfo
{
    /// <summary>
    /// Offset from the boss attack point; its x is mirrored when FlipShootDirection is true.
    /// </summary>
    public Vector2 ProjectilePosition;

    /// <example>
    /// true : left, false : right
    /// </example>
    public bool FlipShootDirection;

    public int AttackFrame;

    public float PostDelay;

    public float Speed;

    public string ProjectileName = "Bullet";
}

public class EliteGroundShootState : BossStateNode
{

    /// <summary>
    /// Why Vector3? 보스의 pivot이 동일하지 높이가 흔들리고 (추측), 땅의 높이를 조절할 경우 몬스터보다 낮게 있어서 이동 불가
    /// </summary>
    [SerializeField]
    [Header("사격 위치들")]
    public List<Vector3> ShootPositions;

    [SerializeField]
    [Header("장전 애니메이션")]
    public bool ReloadAnimation = true;

    [SerializeField]
    [Header("공격 정보들")]
    private List<EliteGroundAttackInfo> attackInfos;

    [SerializeField]
    public ShootType shootType;

    private int currentAttackIndex;

    /// <summary>
    /// The list indexer throws once the index reaches the count, which is why every loop checks the
    /// count before reading it.
    /// </summary>
    private EliteGroundAttackInfo attackInfo => this.attackInfos[this.currentAttackIndex];

    protected override void OnStart()
    {
        currentAttackIndex = 0;
        // Unlike the air state, gravity is set from the profile rather than to 0.
        boss.Gravity = boss.Profile.Gravity;
        boss.IsPairing = false;
        RotationGFX(false);
    }

    protected override void OnSuccess()
    {
        Blackboard.OnPatternSuccess();
        RotationGFX(false);
    }

    protected override IEnumerator OnUpdate()
    {
        if (!boss.SkipTeleport)
        {
            boss.Change2TeleportReadyAnimation();
            SetHardWall(true);
            yield return CheckAnimationEnd();
        }
        else
        {
            boss.SkipTeleport = false;
        }

        // Picks one of ShootPositions at random, as an offset from the start position.
        boss.OnTeleport(ShootPositions.PickRandom() + boss.StartPosition);
        
        boss.Change2TeleportEndAnimation();
        SetHardWall(false);
        yield return CheckAnimationEnd();
        // Reads entry 0, because OnStart reset the index, so the list must not be empty.
        this.boss.Flip(attackInfo.FlipShootDirection);

        yield return CheckAnimationEnd();
        OnLogPosted?.Invoke(new BTLogEntry($"지상공격: {this.currentAttackIndex}", BTLogType.Info));

        yield return Attack();

        if (ReloadAnimation)
        {
            boss.IsPairing = true;
            boss.Change2ReloadAnimation();
            yield return CheckAnimationEnd();
            boss.IsPairing = false;
        }

        this.Success();
    }

    private IEnumerator Attack()
    {
        switch (shootType)
        {
            case ShootType.None:
                {
                    boss.ChangeAnimation(GetAnimationParameter.GroundShot);
                    while (currentAttackIndex < attackInfos.Count)
                    {
                        // Example: FlipShootDirection true and ProjectilePosition (1.5, 0.5) spawn
                        // the shot at (-1.5, 0.5) from the attack point, with a 180 degree z
                        // rotation.
                        var direction = attackInfo.FlipShootDirection ? Vector2.left : Vector2.right;
                        var currentPos = new Vector2(attackInfo.ProjectilePosition.x * direction.x, attackInfo.ProjectilePosition.y).Add(boss.AttackPoint.transform.position);

                        // The position is computed before waiting for the frame; voice and sound
                        // play on every shot.
                        yield return CheckAttackFrame(attackInfo.AttackFrame);

                        this.boss.PlayBossVoice("GroundShotVoice", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

                        Singleton<FmodSfxPool>.Instance.PlaySound("HoleShot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

                        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(attackInfo.ProjectileName);

                        projectile.transform.position = currentPos;
                        projectile.transform.rotation = Quaternion.identity;
                        projectile.transform.localEulerAngles = new(0f, 0f, direction.x == 1 ? 0 : 180);
                        projectile.Shoot(1, attackInfo.Speed, boss);

                        currentAttackIndex++;
                    }

                    // PostDelay is not waited in this mode.
                    yield return CheckAnimationEnd();
                    break;
                }
            case ShootType.Player:
                {
                    boss.ChangeAnimation(GetAnimationParameter.ShotReady);
                    yield return CheckAnimationEnd();
                    this.RotationGFX(true);

                    while (this.currentAttackIndex < this.attackInfos.Count)
                    {
                        // The angle is measured before turning, and the projectile uses that same
                        // rotation, so a player who moves during the turn and confirm animation is
                        // not tracked.
                        var angle = this.PlayerAngle();
                        var rotation = Quaternion.Euler(0f, 0f, angle);

                        // Waits until the graphics turn to the angle; the confirm animation must
                        // then finish before the shot.
                        yield return this.RotationToward(angle);

                        this.boss.ChangeAnimation(GetAnimationParameter.ShotConfirm);
                        yield return this.CheckAnimationEnd();

                        // Only ProjectileName and Speed of the current entry are used in this
                        // mode; positions and flips are ignored.
                        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(this.attackInfo.ProjectileName);

                        projectile.transform.position = this.boss.AttackPoint.transform.position;
                        projectile.transform.rotation = rotation;
                        projectile.Shoot(1, this.attackInfo.Speed, this.boss);

                        Singleton<FmodSfxPool>.Instance.PlaySound($"HoleShot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

                        this.boss.ChangeAnimation(GetAnimationParameter.Shot);
                        yield return this.CheckAnimationEnd();

                        this.currentAttackIndex++;
                    }

                    this.RotationGFX(false);

                    this.boss.ChangeAnimation(GetAnimationParameter.ShotPost);
                    yield return CheckAnimationEnd();
                    break;
                }
            case ShootType.SameTime:
                {
                    // No attack frame is awaited: every entry fires as soon as this branch starts,
                    // each with its own position, direction and speed.
                    foreach (var attackInfo in this.attackInfos)
                    {
                        var direction = attackInfo.FlipShootDirection ? Vector2.left : Vector2.right;
                        var currentPos = new Vector2(attackInfo.ProjectilePosition.x * direction.x, attackInfo.ProjectilePosition.y).Add(this.boss.AttackPoint.transform.position);

                        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(attackInfo.ProjectileName);
                        projectile.transform.position = currentPos;
                        projectile.transform.rotation = Quaternion.identity;
                        projectile.transform.localEulerAngles = new Vector3(0, 0, direction.x == 1 ? 0 : 180);
                        projectile.Shoot(1, attackInfo.Speed, this.boss);

                        Singleton<FmodSfxPool>.Instance.PlaySound("HoleShot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
                    }

                    // The wait below uses Linq Max, which throws on an empty list.
                    yield return this.CheckAnimationEnd();
                    // The longest post delay of the entries fired together.
                    yield return new MyWaitForSeconds(this.attackInfos.Max(info => info.PostDelay));

                    // Marks every entry as fired, so the index matches the end state of the other
                    // modes.
                    this.currentAttackIndex = this.attackInfos.Count;
                    break;
                }
        }
    }

    protected override void OnStop()
    {
        currentAttackIndex = 0;
    }

    public enum ShootType
    {
        None = 0,
        Player = 1,
        SameTime = 2,
    }
}
