/*
 * Freezes an enemy in hit stun for AddHitTime and then sends it to Chase or Idle, or to Die when
 * health has dropped below zero. Enter copies the stun time, resets physics, stops the animator
 * and cuts the enemy's stoppable sounds. Update counts the stun down with the enemy's movement
 * speed as a scale. Exit clears AddHitTime and the Hit flag and sets the animator speed back to 1.
 */
using VelvaBex.Enemy.Animation;
using Enemy;
using Enemy.State;
using Enemy.StateMachine;
using FMOD.Studio;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class HitState : EnemyState
    {
        /// <summary>
        /// Remaining stun, copied from AddHitTime on Enter and counted down in Update.
        /// </summary>
        private float hitTime;

        public override void Enter()
        {
            base.Enter();

            hitTime = StateMachine.AddHitTime;
            StateMachine.ResetPhysics();

            StateMachine.Animator.speed = 0f;

            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(StateMachine.transform, STOP_MODE.IMMEDIATE);
        }

        public override IEnumerator Update()
        {
            while (hitTime > 0f)
            {
                // Only health below zero counts as death, so a health of exactly 0 does not
                // trigger it here.
                if (StateMachine.Entity.Health < 0)
                {
                    StateMachine.ChangeState(EnemyStateType.Die);
                    yield break;
                }

                // Set again each frame so the pose stays frozen for the whole stun.
                StateMachine.Animator.speed = 0f;

                // Scaled by MovementSpeed. Example: a stun of 0.3 at MovementSpeed 0.5 lasts 0.6
                // seconds, and a MovementSpeed of 0 keeps the countdown from moving.
                hitTime -= Time.deltaTime * StateMachine.MovementSpeed;

                yield return MyWaitForUpdate.Get();
            }

            // A CCTV enemy leaves hit stun only through the health check below.
            if (StateMachine.CharacterType != e_EnemyCharacterType.CCTV)
            {
                // As in OnDamaged, a LeashRange of 0 or less means no limit.
                Collider2D find = Physics2D.OverlapCircle(StateMachine.transform.position, Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player);

                if (Profile.LeashRange <= 0f || find)
                {
                    StateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                    StateMachine.ChangeState(EnemyStateType.Chase);
                }
                else
                {
                    StateMachine.ChangeState(EnemyStateType.Idle);
                }
            }

            // Checked again after the move to Chase or Idle. A health below zero then requests Die
            // as the last change.
            if (StateMachine.Entity.Health < 0)
            {
                StateMachine.ChangeState(EnemyStateType.Die);
            }
        }

        public override void Exit()
        {
            base.Exit();
            // Cleared so the next hit starts from its own stun time.
            StateMachine.AddHitTime = 0f;
            StateMachine.Animator.SetBool(GetAnimationParameter.Hit, false);
            StateMachine.Animator.speed = 1f;
        }
    }
}
