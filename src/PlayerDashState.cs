/*
 * Runs a fixed-length dash along a physics curve, during which the player's collider is a trigger
 * and every health change is refused. Enter sizes the dash, plays its sound and dust, and hands
 * StateMachine a curve from the collider centre to a point dashDistance ahead. Update polls until
 * Collision2D.DashRadio reaches 1, spawning afterimage fade-outs and striking interactive walls or
 * objects on the way. excludedAttacks is cleared at the start of Update and filled by
 * DashCollisionCheck, so each struck object interacts at most once per dash. NextState then picks
 * Falling, Idle or Run, and Exit restores the collider.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Player.Animation;
using UnityEngine;
public class PlayerDashState : PlayerState
{
    protected HashSet<Transform> excludedAttacks = new HashSet<Transform>();
    float dashTime;
    float elapsedTime;
    float nextFadeOutTime;

    public override void Enter()
    {
        base.Enter();
        // Dash length comes from whole physics steps: with dashFrame 6 and a 0.02 s fixed step,
        // dashTime is 0.12 s, used both as the curve duration and as the start of the afterimage
        // countdown.
        dashTime = StateMachine.PhysicsProfile.dashFrame * Time.fixedDeltaTime;
        elapsedTime = dashTime;
        nextFadeOutTime = elapsedTime;
        // Trigger mode stays on until Exit sets it back.
        StateMachine.Collision2D.Collider2D.isTrigger = true;
        FmodSfxPool.Instance.PlaySound("Dash", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        StateMachine.CreateEffect("Eff_Player_DashDust", 0f, StateMachine.GetFaceDirection() == -1);
        // The end point is offset only along x, to the right when facing 1 and to the left
        // otherwise: with dashDistance 5 and centre (2, 1, 0) facing left, it is (-3, 1, 0).
        Vector3 endPos = (StateMachine.GetFaceDirection() == 1 ? Vector3.right : Vector3.left) * StateMachine.PhysicsProfile.dashDistance + StateMachine.GetColliderCenter();
        Vector3 startPos = StateMachine.GetColliderCenter();
        StateMachine.SetCurveMovement(startPos, endPos, StateMachine.PhysicsProfile.dashPhysicsCurve, dashTime);
        StateMachine.ChangeAnimation(GetAnimationParameter.Dash, false);
    }

    public override IEnumerator Update()
    {
        excludedAttacks.Clear();
        // Each pass checks collisions, runs the inner wait while the dash animation plays, then
        // waits one more update; the loop ends once DashRadio is approximately 1.
        while (!Mathf.Approximately(StateMachine.Collision2D.DashRadio, 1))
        {
            CheckDoor();
            yield return CheckAnimationEnd(() =>
            {
                if (nextFadeOutTime <= Time.time)
                {
                    // Afterimages are throttled to one per Profile.DashFadeTime seconds, and only
                    // appear while the collision type is Dash and no side wall touches.
                    nextFadeOutTime = Time.time + Profile.DashFadeTime;
                    if (StateMachine.Collision2D.CollisionType == PlayerCollisionType.Dash
                        && !StateMachine.Collision2D.CollisionInfo.left && !StateMachine.Collision2D.CollisionInfo.right)
                    {
                        elapsedTime -= Time.deltaTime;
                        // Each afterimage lowers elapsedTime by the frame's deltaTime, so frame
                        // grows: with dashTime 0.12 and a 0.016 s frame, the first one gets 0.25 +
                        // 0.016 = 0.266.
                        float frame = 0.25f + (dashTime - elapsedTime);
                        GameManager.Instance.ObjectPoolingManager.PlayerRunTimeEffectManager.MakeFadeOut(StateMachine.Collision2D.GetCenter(), "JustDoge",
                            frame, StateMachine.Collision2D.CollisionInfo.faceDir == -1 ? true : false);
                    }
                }
                CheckDoor();
            });
            yield return MyWaitForUpdate.Get();
        }
        yield return NextState();
    }

    private void CheckDoor()
    {
        if (StateMachine.Collision2D.CollisionType == PlayerCollisionType.Dash)
        {
            DashCollisionCheck();
        }
    }

    IEnumerator NextState()
    {
        // Without ground contact the dash ends in Falling; on the ground, no input settles through
        // DashToIdle into Idle, and any input passes through DashToRun into Run.
        if (!StateMachine.Collision2D.CollisionInfo.below)
        {
            StateMachine.ChangeState(PlayerStateType.Falling);
        }
        else
        {   
            if(StateMachine.inputController.InputX == 0)
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.DashToIdle, false);
                // The wait stops early as soon as horizontal input appears, leaving for Idle
                // without finishing the clip.
                while(!StateMachine.CheckAnimationEnd() && StateMachine.inputController.InputX == 0f)
                {
                    yield return MyWaitForUpdate.Get();
                }
                StateMachine.ChangeState(PlayerStateType.Idle);
            }
            else
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.DashToRun, false);
                yield return CheckAnimationEnd();
                StateMachine.ChangeState(PlayerStateType.Run);
            }
        }
            
    }

    public override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Every health change is refused while dashing, whatever isInvisible says.
        return false;
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.Collision2D.Collider2D.isTrigger = false;
    }

    private void DashCollisionCheck()
    {
        // OverlapBox returns a single collider on the interactive wall or object layers, using the
        // collider's centre and size with no rotation, or null when nothing overlaps.
        Collider2D collisionTarget = Physics2D.OverlapBox(StateMachine.GetColliderCenter(),
            StateMachine.Collision2D.ColliderSize, 0f,
            VelvaBex.LayerMask.GetLayerMasks.InteractiveWall |
            VelvaBex.LayerMask.GetLayerMasks.InteractiveObject);

        if (collisionTarget == null || excludedAttacks.Contains(collisionTarget.transform) )
            return;

        excludedAttacks.Add( collisionTarget.transform );

        StateMachine.ObjectInteract(collisionTarget.transform, AttackType.Dash, 10f);
    }

}
