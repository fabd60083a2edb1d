/*
 * A boss state that teleports straight to one of several points, aims at the player and fires one
 * pooled projectile from the counter attack point. OnStart picks the point. OnUpdate teleports,
 * shoots and sets SkipTeleport so the next state skips its teleport-out animation.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using VelvaBex.RunTime;
using UnityEngine;

public class EliteCounterShootState : BossStateNode
{
    public List<EliteTeleportInfo> TeleportPoints = new List<EliteTeleportInfo>();

    [SerializeField]
    private float speed;

    [SerializeField]
    private float postDelay;

    [SerializeField]
    private string ProjectileName = "Bullet";

    [SerializeField]
    private int attackFrame;

    /// <summary>
    /// Kept across runs of this node, so successive runs cycle through the points until all have
    /// been used.
    /// </summary>
    private readonly HashSet<EliteTeleportInfo> visitedTeleportInfos = new HashSet<EliteTeleportInfo>();

    private float angle;

    private Vector3 direction;

    private EliteTeleportInfo currentTeleportInfo;

    protected override void OnStart()
    {
        // Once every point has been used, the record is cleared and all points become eligible
        // again.
        if (this.visitedTeleportInfos.Count >= this.TeleportPoints.Count) this.visitedTeleportInfos.Clear();

        var maxDistance = 0f;
        this.currentTeleportInfo = null;

        this.RotationGFX(false);
        this.boss.Gravity = 0f;

        // 먼 곳을 먼저 방문
        foreach (var teleportInfo in this.TeleportPoints)
        {
            if (this.visitedTeleportInfos.Contains(teleportInfo))
            {
                continue;
            }

            var sqrDistance = (teleportInfo.Position + (Vector2)this.boss.StartPosition).Add(-this.boss.transform.position).sqrMagnitude;

            // Strict comparison: ties keep the earlier point in list order, and a point at
            // distance zero is never picked here.
            if (sqrDistance > maxDistance)
            {
                maxDistance = sqrDistance;
                this.currentTeleportInfo = teleportInfo;
            }
        }

        // 근데 다 방문했으면 그냥 아무 곳을 방문 시키는 코드 ;;
        if (this.currentTeleportInfo == null)
        {
            foreach (var teleportInfo in this.TeleportPoints)
            {
                var sqrDistance = (teleportInfo.Position + (Vector2)this.boss.StartPosition).Add(-this.boss.transform.position).sqrMagnitude;

                if (sqrDistance <= maxDistance)
                {
                    continue;
                }

                maxDistance = sqrDistance;
                this.currentTeleportInfo = teleportInfo;
            }

            this.visitedTeleportInfos.Clear();
        }

        this.visitedTeleportInfos.Add(this.currentTeleportInfo);
    }

    protected override void OnStop()
    {
        this.boss.IsPairing = false;
        this.RotationGFXImmediately(0f);
    }

    protected override void OnSuccess()
    {
        RotationGFXImmediately(0f);
    }

    protected override IEnumerator OnUpdate()
    {
        // No teleport-ready animation plays here; the boss appears at the point at once.
        this.boss.OnTeleport((Vector3)this.currentTeleportInfo.Position + this.boss.StartPosition);

        this.boss.ChangeAnimation(GetAnimationParameter.AimShot);

        yield return Attack();

        yield return this.CheckAnimationEnd();

        this.boss.SkipTeleport = true;
        this.Success();
    }

    private void InstiateArrow()
    {
        var rotation = Quaternion.Euler(0, 0, this.angle);

        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(this.ProjectileName);

        projectile.transform.position = this.boss.AttackPointCounter.transform.position;
        projectile.transform.rotation = rotation;
        projectile.Shoot(1, this.speed, this.boss);
    }

    private IEnumerator Attack()
    {
        angle = PlayerAngle();
        // The graphics turn to the aim angle at once, and the same angle is reused for the
        // projectile at the attack frame, so the aim does not follow the player after this.
        RotationGFXImmediately(angle);

        yield return CheckAttackFrame(this.attackFrame);

        InstiateArrow();
        Singleton<FmodSfxPool>.Instance.PlaySound("Shot", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

        yield return CheckAnimationEnd();
    }

}
