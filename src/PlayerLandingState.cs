/*
 * Marks landing on the animator and plays either the run clip or the land clip, by current input,
 * along with a landing sound, before base.Enter starts Update. While the clip plays, losing ground
 * defers to CheckGround's switch to Falling, and any horizontal input switches to Run; a finished
 * clip leads to Idle.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerLandingState : PlayerGroundState
{
    AnimatorStateInfo animInfo;
    public override void Enter()
    {
        StateMachine.Animator.SetBool(GetAnimationParameter.IsLand, true);
        if (StateMachine.InputDir.x != 0)
        {
            StateMachine.ChangeAnimation(GetAnimationParameter.IsRun, false);
        }
        else
        {
            StateMachine.ChangeAnimation(GetAnimationParameter.Land, false);
        }
        FmodSfxPool.Instance.PlaySound("Land", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);

        base.Enter();
    }

    public override IEnumerator Update()
    {
        while (!StateMachine.CheckAnimationEnd())
        {
            if (!CheckGround())
                yield break;

            if (StateMachine.InputDir.x != 0)
            {
                StateMachine.ChangeState(PlayerStateType.Run);
                yield break;
            }

            yield return MyWaitForUpdate.Get();
        }
        StateMachine.ChangeState(PlayerStateType.Idle);
    }
}
