/*
 * A boss pattern that teleports through a list of points and fires one shot at the player from
 * each point. For each entry it plays the teleport-ready animation, moves to the entry's Position
 * offset from the boss's StartPosition, and plays the teleport-end and shot-ready animations. It
 * then aims at the player, fires a pooled projectile on the attack frame and waits postDelay.
 * After the last point it may play a reload animation with IsPairing set, and then succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelvaBex.Elite.Animation;
using UnityEngine;

public class EliteTeleportShootState : BossStateNode
{
    [SerializeField, Header("애니메이션 리로드")]
    private bool ReloadAnimation = true;

    [SerializeField, Header("텔레포트 위치정보")]
    public List<EliteTeleportInfo> TeleportInfos;

    [SerializeField]
    private string ProjectileName = "Bullet";

    [SerializeField]
    private float speed;

    [SerializeField]
    private float postDelay;

    [SerializeField]
    private int attackFrame;

    /// <summary>
    /// Kept across updates and reset only in OnStart.
    /// </summary>
    private int currentTeleportIndex;

    protected override void OnStart()
    {
        currentTeleportIndex = 0;
    
        // Gravity is set to zero when the pattern starts.
        boss.Gravity = 0;
    }

    protected override void OnStop()
    {
        RotationGFX(false);
    }

    protected override void OnSuccess()
    {
        RotationGFX(false);

        Blackboard.OnPatternSuccess();
    }

    protected override IEnumerator OnUpdate()
    {
        // With an empty list the loop is skipped and the pattern goes straight to the optional
        // reload.
        while (currentTeleportIndex < TeleportInfos.Count)
        {
            OnLogPosted?.Invoke(new BTLogEntry($"텔레포트: {currentTeleportIndex}", BTLogType.Info));
        
            boss.Change2TeleportReadyAnimation();
            yield return CheckAnimationEnd();
        
            boss.OnTeleport((Vector3)TeleportInfos[currentTeleportIndex].Position + boss.StartPosition);
        
            boss.Change2TeleportEndAnimation();
            yield return CheckAnimationEnd();
        
            boss.ChangeAnimation(GetAnimationParameter.ShotReady);
            yield return CheckAnimationEnd();

            // The rotating graphics are turned on only while aiming and shooting.
            RotationGFX(true);
            yield return Attack();
            RotationGFX(false);

            yield return new MyWaitForSeconds(postDelay);

            currentTeleportIndex++;
        }

        if (ReloadAnimation)
        {
            boss.IsPairing = true;
            boss.Change2ReloadAnimation();
            yield return CheckAnimationEnd();
            boss.IsPairing = false;
        }

        Success();
    }

    private void InstiateArrow()
    {
        // Taken again at fire time, so the shot aims at where the player is on the attack frame.
        // The projectile uses this raw angle, not the folded one used for the graphics.
        float angle = PlayerAngle();

        Quaternion angleAxis = Quaternion.Euler(0, 0, angle);

        Projectile projectile =
            GameManager.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(ProjectileName);

        projectile.transform.position = boss.AttackPoint.transform.position;
        projectile.transform.rotation = angleAxis;
        projectile.Shoot(1, speed, boss);
    }

    private IEnumerator Attack()
    {
        // The boss first turns to the player, then plays the shot and waits for the attack frame
        // before spawning, and ends when the animation finishes.
        yield return CheckRotation(PlayerAngle());

        boss.ChangeAnimation(GetAnimationParameter.Shot);
        yield return CheckAttackFrame(attackFrame);
        InstiateArrow();
        yield return CheckAnimationEnd();
    }
}
