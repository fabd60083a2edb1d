/*
 * Plays the melee attack for the current attack index. While the animation frame lies inside the
 * configured hit window, it checks a box in front of the enemy for the player and interactive
 * walls. Each hit transform is recorded in the exclusion set on its first hit and skipped
 * afterwards. The player takes plain damage or damage with knockback, and an interactive wall's
 * parent entity takes a fixed amount. The loop also waits out any curve movement before handing
 * off to CheckNextState.
 */
using Enemy.StateMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyMeleePattern : EnemyAttackPattern
    {
        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, stateMachine.AttackIndex);

            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Attack);

            // The loop keeps going after the clip ends while a curve movement is still running, so
            // that movement finishes before the next state is chosen.
            while (!stateMachine.CheckAnimationEnd() || stateMachine.IsCurveMovement)
            {
                LogicEvent?.Invoke(state);

                // The start frame is inclusive and the end frame exclusive; e.g. start 3 and end 6
                // checks frames 3, 4 and 5.
                if (stateMachine.GetCurrentAnimationFrame() >= stateMachine.AttackInfo.AttackCheckInfo.AttackCheckStartFrame
                    && stateMachine.GetCurrentAnimationFrame() < stateMachine.AttackInfo.AttackCheckInfo.AttackCheckEndFrame)
                {
                    // With zero distance, the cast acts as an overlap test of a box sized by
                    // AttackRange at the attack offset point.
                    var results = Physics2D.BoxCastAll(stateMachine.GetAttackOffsetPoint(),
                          stateMachine.AttackInfo.AttackCheckInfo.AttackRange, 0,
                          new Vector2(stateMachine.Collision2D.CollisionInfo.faceDir, 0),
                          0,
                          VelvaBex.LayerMask.GetLayerMasks.Player | VelvaBex.LayerMask.GetLayerMasks.InteractiveWall);
                    foreach (var item in results)
                    {
                        if (!excludedHashSet.Contains(item.transform))
                        {
                            excludedHashSet.Add(item.transform);
                            // Damage and knockback are read from Profile.AttackInfoList at
                            // AttackIndex.
                            var damage = stateMachine.Profile.AttackInfoList[stateMachine.AttackIndex].AttackCheckInfo.MeleeDamage;
                            if (GameManager.Instance.PlayerStateMachine.transform == item.transform)
                            {
                                // A knockback duration of exactly zero means plain damage with no
                                // knockback.
                                if (stateMachine.Profile.AttackInfoList[stateMachine.AttackIndex].AttackCheckInfo.KnockBackMovementInfo.Duration == 0.0f)
                                {
                                    GameManager.Instance.PlayerStateMachine.Entity.RequestDamage(damage, stateMachine.Entity);
                                }
                                else
                                {
                                    var knockback = stateMachine.Profile.AttackInfoList[stateMachine.AttackIndex].AttackCheckInfo.KnockBackMovementInfo;
                                    var knockbackInfo = new KnockbackInfo { Power = knockback.Power, Curve = knockback.Curve, Duration = knockback.Duration };
                                    // Knockback pushes along the enemy's facing direction.
                                    knockbackInfo.DirectionX = stateMachine.Collision2D.CollisionInfo.faceDir;
                                    GameManager.Instance.PlayerStateMachine.Entity.RequestDamage(new DamageInfo()
                                    {
                                        Amount = damage,
                                        KnockbackInfo = knockbackInfo,
                                        Source = stateMachine.Entity,
                                    });
                                }
                            }
                            else if (item.transform.gameObject.layer == VelvaBex.LayerMask.GetLayer.InteractiveWall)
                            {
                                // Interactive walls are damaged through the entity registered for
                                // their parent transform; without one, the hit is only recorded in
                                // the exclusion set.
                                if (GameManager.Instance.GetEntity(item.transform.parent) != null)
                                {
                                    GameManager.Instance.GetEntity(item.transform.parent).RequestDamage(10.0f , stateMachine.Entity);
                                }
                            }
                        }
                    }
                }
                yield return MyWaitForUpdate.Get();
            }
            yield return CheckNextState(stateMachine, state);
        }
    }
}
