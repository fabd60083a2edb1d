/*
 * Handles wall and ceiling hanging. Enter picks wall or ceiling from the collision info and plays
 * the start effect and sound, and Update picks a climb animation each frame from vertical velocity
 * and contacts until neither climbing flag is set. The slide-down loop sound is one pooled
 * instance held in a field, borrowed while sliding and returned by every other branch and by Exit.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.LayerMask;
using VelvaBex.Player.Animation;

public class PlayerClimbState : PlayerState
{
    private bool isWall;
    private FMOD.Studio.EventInstance wallDownLoop;

    
    public override void Enter()
    {
        base.Enter();
        // Anything not flagged as ceiling climbing counts as a wall, and this choice stays fixed
        // for the state's run.
        this.isWall = !StateMachine.Collision2D.CollisionInfo.climbingCeil;
        StateMachine.ChangeAnimation(isWall ? GetAnimationParameter.Climb : GetAnimationParameter.ClimbCeiling, false);
        // Start dust is skipped when OnClimbThrow is set, and the flag is cleared right after so
        // it affects only this entry.
        if (StateMachine.OnClimbThrow == false)
        {
            if (isWall == false)
            {
                // Ceiling dust is rotated 90 degrees; wall dust is mirrored when faceDir is below
                // zero.
                StateMachine.CreateEffect("Eff_Player_ClimbStartDust", angleZ: 90f);
            }
            else
            {
                StateMachine.CreateEffect("Eff_Player_ClimbStartDust", angleY: (StateMachine.Collision2D.CollisionInfo.faceDir < 0));

            }
        }
        StateMachine.OnClimbThrow = false;

        Singleton<FmodSfxPool>.Instance.PlaySound("WallHang", StateMachine.transform,
            Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
    }

    public override IEnumerator Update()
    {
        // 올라가는 중일 때와 벽에 매달려 있을 때
        while (StateMachine.Collision2D.CollisionInfo.climbingWall || StateMachine.Collision2D.CollisionInfo.climbingCeil)
        {
            // The up and down branches need free space above, so the corner and plain hang
            // branches are reached only with zero vertical velocity or something above.
            if (StateMachine.Collision2D.CollisionInfo.above == false && StateMachine.Velocity.y > 0)
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.ClimbUp, true);
                
                Singleton<FmodSfxPool>.Instance.SoundProfile.Player.TryGetValue("WallUp", out var wallUp);
                // 탈 때만 강제 재생
                Singleton<FmodSfxPool>.Instance.PlayLoopSound(StateMachine.Animator, 
                    new List<float> { 3f, 8f }, wallUp, StateMachine.transform);
                StopWallDownLoopSound();
            }
            // 내려가는 중
            else if (StateMachine.Collision2D.CollisionInfo.above == false && StateMachine.Velocity.y < 0)
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.ClimbDown, true);

                // The down-slide loop is borrowed once and reused while valid. It stops in the
                // climb-up, corner and hang branches or on Exit.
                if (!wallDownLoop.isValid())
                {
                    Singleton<FmodSfxPool>.Instance.SoundProfile.Player.TryGetValue("WallDownLoop", out var wallDownLoopRef);
            
                    wallDownLoop = Singleton<FmodSfxPool>.Instance.Borrow(
                        wallDownLoopRef, StateMachine.transform, stoppable: true);
                    wallDownLoop.start();
                }
            }
            // 벽 모서리 부분에서 매달려 있는 상태
            else if ((StateMachine.Collision2D.CollisionInfo.left && !StateMachine.Collision2D.CollisionInfo.bottomLeft)
                     || (StateMachine.Collision2D.CollisionInfo.right && !StateMachine.Collision2D.CollisionInfo.bottomRight))
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.ClimbCorner, true);
                StopWallDownLoopSound();
            }
            else
            {
                StateMachine.ChangeAnimation(isWall ? GetAnimationParameter.Climb : GetAnimationParameter.ClimbCeiling, true);
                StopWallDownLoopSound();
            }
            
            yield return MyWaitForUpdate.Get();
        }
        
        // 벽을 타고 있다가 바닥에 닿을 시 
        // while 루프가 종료되어 State가 Update만 호출하고 종료됨

        if (StateMachine.Velocity.y > 0)
        {
            StateMachine.LateChangeState(PlayerStateType.Jump);
        }
        else
        {
            StateMachine.LateChangeState(PlayerStateType.Falling);
        }
    }

    private void StopWallDownLoopSound()
    {
        if (wallDownLoop.isValid())
        {
            Singleton<FmodSfxPool>.Instance.Return(wallDownLoop, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            // Resetting to default makes isValid false, so the next slide borrows a fresh
            // instance.
            wallDownLoop = default;
        }
    }

    public override void Exit()
    {
        base.Exit();
        // Stops the slide sound so it does not keep playing after the state ends.
        StopWallDownLoopSound();
    }
}
