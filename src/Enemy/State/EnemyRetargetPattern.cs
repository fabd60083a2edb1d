/*
 * Runs the full run-away movement and then turns the enemy back to attack.
 */
using Enemy.StateMachine;
using System.Collections;

namespace Enemy.State
{
    //¸ďŔÔŔ˝ ±â°č¸Ç Ăß°ˇ µę ~7/26
    public class EnemyRetargetPattern : EnemyRunAwayPattern
    {
        /// <summary>
        /// The base CheckPattern is the whole run-away loop, which ends by requesting Idle. This
        /// override then follows any path that is left, with the same door handling, and requests
        /// AttackReady afterward.
        /// </summary>
        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);

            while (true)
            {
                if (!stateMachine.CheckPathRoot(out int result))
                {
                    stateMachine.SetMoveX(result);

                    InGameEntity door = state.CheckDoor();
                    if (door != null && door.IsTargetable)
                    {
                        stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        yield return checkDoorPattern.CheckPattern(stateMachine, state);
                    }
                }
                else
                {
                    // The path is done, so control falls through to the AttackReady request.
                    break;
                }

                yield return MyWaitForUpdate.Get();
            }

            stateMachine.LateChangeState(EnemyStateType.AttackReady);
        }
    }
}
