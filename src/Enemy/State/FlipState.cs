/*
 * Stops the enemy, plays the turn animation to its end, applies the flip and then returns to Idle.
 */
using Enemy.State;
using System.Collections;

namespace Enemy.State
{
    public class FlipState : EnemyState
    {
        public override void Enter()
        {
            // Movement is zeroed before the base Enter runs.
            StateMachine.SetMoveX(0);
            base.Enter();
        }
        
        public override IEnumerator Update()
        {
            StateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.FlipStart, false);
            yield return CheckAnimationEnd();
            // CheckFlip runs only after FlipStart has finished, so the facing changes at the end
            // of the turn animation.
            StateMachine.CheckFlip();
            StateMachine.ChangeState(EnemyStateType.Idle);
        }
    }
}
