/*
 * Lets a checking enemy walk the patrol pattern, and when it is hurt, lets any enemy except a CCTV
 * turn on the player if the player is near enough to it.
 */
using Enemy.StateMachine;
using UnityEngine;

namespace Enemy.State
{
    public class CheckState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyPatrolPattern();

        public override void OnDamaged(DamageInfo damageInfo)
        {
            base.OnDamaged(damageInfo);

            if (StateMachine.CharacterType != e_EnemyCharacterType.CCTV)
            {
                Collider2D find = Physics2D.OverlapCircle(StateMachine.transform.position, Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player);
                // A LeashRange of 0 or less makes the chase happen no matter where the player is.
                // Otherwise the player's collider must overlap a circle of that radius around the
                // enemy.
                if (Profile.LeashRange <= 0f || find)
                {
                    StateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                    StateMachine.ChangeState(EnemyStateType.Chase);
                }
            }
        }
    }
}
