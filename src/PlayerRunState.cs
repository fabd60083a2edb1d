/*
 * Keeps the run going while there is horizontal input and no wall on either side, then hands off
 * to RunBraking. Each update it spawns a run dust effect whenever the looping clip passes either
 * step frame, and keeps the walk sound loop driven by the animator.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerRunState : PlayerGroundState
{
    /// <summary>
    /// Starts at 1, so the first update cannot count as a step crossing; it is not reset on Enter.
    /// </summary>
    float lastNormalizedTime = 1f;
    /// <summary>
    /// Step frame positions in the run clip; dividing by the clip's frame count turns them into
    /// normalized times.
    /// </summary>
    float firstStepFrame = 3f;
    float secondStepFrame = 15f;
    public override void Enter()
    {
        base.Enter();
        StateMachine.Animator.SetBool(GetAnimationParameter.IsRun, true);
        StateMachine.ChangeAnimation(GetAnimationParameter.MoveX, false);
    }

    public override IEnumerator Update()
    {
        while (StateMachine.InputDir.x != 0 && !StateMachine.Collision2D.CollisionInfo.right && !StateMachine.Collision2D.CollisionInfo.left)
        {
            if (!CheckGround())
            {
                yield break;
            }

            AnimationClip clip = StateMachine.Animator.GetCurrentAnimatorClipInfo(0)[0].clip;
            float totalFrames = clip.length * clip.frameRate;
            float normalizedTime = StateMachine.GetCurrentAnimationNormalizedTime() % 1;
            // A step fires when the previous and current normalized times straddle a threshold:
            // for a 1 s clip at 24 fps the thresholds are 3/24 = 0.125 and 15/24 = 0.625, and a
            // wrap from 0.95 to 0.05 fires nothing.
            if (lastNormalizedTime < firstStepFrame / totalFrames && normalizedTime >= firstStepFrame / totalFrames
                || lastNormalizedTime < secondStepFrame / totalFrames && normalizedTime >= secondStepFrame / totalFrames)
            {
                StateMachine.CreateEffect("Eff_Player_Run", 0, GetFaceDirection() < 1);
            }

            lastNormalizedTime = normalizedTime;

            FmodSfxPool.Instance.SoundProfile.Player.TryGetValue("Walk", out FMODUnity.EventReference walkSound);
            FmodSfxPool.Instance.PlayLoopSound(StateMachine.Animator, new() { 15f, 35f }, walkSound, StateMachine.transform);

            yield return MyWaitForUpdate.Get();
        }

        StateMachine.ChangeState(PlayerStateType.RunBraking);
    }
}
