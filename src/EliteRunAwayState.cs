/*
 * Teleports the boss to the point, offset from its start position, that lies farthest from where
 * it stands, then plays the reload animation and waits postDelay. It always plays the teleport-out
 * animation and does not read SkipTeleport.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Elite;
using VelvaBex.RunTime;
using UnityEngine;

public class EliteRunAwayState : BossStateNode
{
    public List<EliteTeleportInfo> TeleportPoints = new();

    [SerializeField]
    private float postDelay;

    private Vector3 direction;

    private EliteTeleportInfo currentTeleportInfo;

    protected override void OnStart()
    {
        var maxDistance = 0f;

        foreach (EliteTeleportInfo teleportInfo in TeleportPoints)
        {
            var sqrDistance = (teleportInfo.Position + (Vector2)boss.StartPosition).Add(-boss.transform.position).sqrMagnitude;

            // Strict comparison keeps the earlier point on ties. currentTeleportInfo is not reset
            // here, so if no point lies any distance away, the previous run's choice is kept.
            if (sqrDistance <= maxDistance)
            {
                continue;
            }

            maxDistance = sqrDistance;
            currentTeleportInfo = teleportInfo;
        }
    }

    protected override void OnStop()
    {
        boss.IsPairing = false;
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        boss.Change2TeleportReadyAnimation();
        SetHardWall(true);

        yield return CheckAnimationEnd();

        boss.OnTeleport((Vector3)currentTeleportInfo.Position + boss.StartPosition);

        boss.Change2TeleportEndAnimation();
        SetHardWall(false);

        yield return CheckAnimationEnd();

        boss.Change2ReloadAnimation();

        yield return CheckAnimationEnd();

        yield return new MyWaitForSeconds(postDelay);

        Success();
    }
}
