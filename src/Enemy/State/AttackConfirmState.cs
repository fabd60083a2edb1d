/*
 * Holds the enemy in place during the attack-confirm animation and then keeps it there for an
 * extra confirm delay before queuing Attack. Enter loads that delay from the current attack info,
 * and CheckPattern spends it only after the clip has ended, scaled by movement speed, firing the
 * logic event every frame while it waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class AttackConfirmState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyAttackConfirmPattern();
    }

    public class EnemyAttackConfirmPattern : EnemyPattern
    {
        protected float attackConfirmTimeBuffer;
        public bool IsAttackConfirm { get; set; }

        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            IsAttackConfirm = false;
            attackConfirmTimeBuffer = stateMachine.AttackInfo.AttackCheckInfo.AttackConfirmTime;
        }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackConfirm);
            stateMachine.SetMoveX(0);
            // The loop runs while the clip is still playing or delay remains; e.g. a 0.5 s delay
            // at MovementSpeed 2 is used up about 0.25 s after the clip ends.
            while (!stateMachine.CheckAnimationEnd() || attackConfirmTimeBuffer > 0)
            {
                if (stateMachine.CheckAnimationEnd())
                {
                    attackConfirmTimeBuffer -= Time.deltaTime * stateMachine.MovementSpeed;
                }

                LogicEvent?.Invoke(state);
                yield return MyWaitForUpdate.Get();
            }
            stateMachine.LateChangeState(EnemyStateType.Attack);
        }
    }
}
