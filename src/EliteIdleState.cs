/*
 * Teleports the boss to a random idle point, offset from its start position, and then plays the
 * idle animation for idleTime seconds. The teleport-out animation is skipped if the previous state
 * asked for that. IsPairing is true from the start until the state stops or succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using VelvaBex.RunTime;
using UnityEngine;

public class EliteIdleState : BossStateNode
{
    [SerializeField]
    [Header("Idle 위치")]
    public List<Vector3> IdlePositions;

    [SerializeField]
    [Header("Idle 시간")]
    private float idleTime;

    protected override void OnStart()
    {
        boss.IsPairing = true;
    }

    protected override void OnStop()
    {
        boss.IsPairing = false;
    }

    protected override void OnSuccess()
    {
        boss.IsPairing = false;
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
            // Clearing the flag means only the first state after it skips the animation.
            boss.SkipTeleport = false;
        }

        // Idle positions are offsets from the boss start position, as in the other states.
        boss.OnTeleport(IdlePositions.PickRandom() + boss.StartPosition);
        boss.Change2TeleportEndAnimation();
        SetHardWall(false);
        yield return CheckAnimationEnd();

        boss.ChangeAnimation(GetAnimationParameter.Idle);
        yield return new MyWaitForSeconds(idleTime);

        Success();
    }
}
