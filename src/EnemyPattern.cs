/*
 * Pattern objects plug into an enemy state and decide what the state does next. The base class
 * holds optional callbacks: CheckPattern first runs EnterEvent as a nested coroutine, Exit runs
 * ExitEvent, and Enter clears a set of transforms. The door pattern box-casts ahead of the enemy
 * for an interactive wall. If it finds a targetable door, it plays an attack sequence that damages
 * the door, then resumes the chase. The two check patterns test attack range and leash range
 * against the player and request the next state through LateChangeState; the first also tests for
 * walls between the enemy and the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelvaBex.RunTime;
using Enemy.State;
using Enemy.StateMachine;
using UnityEngine;

public abstract class EnemyPattern
{
    public Func<EnemyState, IEnumerator> EnterEvent { get; set; }
    public Action<EnemyState> LogicEvent { get; set; }
    public Action<EnemyState> ExitEvent { get; set; }
    /// <summary>
    /// Emptied on every Enter, so its contents last for a single stay in a state.
    /// </summary>
    protected HashSet<Transform> excludedHashSet = new HashSet<Transform>();

    public virtual void Enter(EnemyStateMachine stateMachine, EnemyState state)
    {
        excludedHashSet.Clear();
    }

    public virtual void Exit(EnemyStateMachine stateMachine, EnemyState state)
    {
        ExitEvent?.Invoke(state);
    }

    public virtual IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
    {
        if (EnterEvent != null)
            yield return EnterEvent(state);
    }
}

public class EnemyCheckDoorPattern : EnemyPattern
{
    public bool IsSkippAttackReady { get; set; }
    public bool IsSkippAttackConfirm { get; set; }
    public Func<EnemyState, IEnumerator> AttackEvent { get; set; }
    /// <summary>
    /// One-slot buffer, so the box cast stores at most one hit.
    /// </summary>
    protected RaycastHit2D[] raycastHitBuffer = new RaycastHit2D[1];

    public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
    {
        yield return base.CheckPattern(stateMachine, state);

        Vector2 size = stateMachine.Collision2D.ColliderSize;
        // Shifts the cast origin one collider width forward in the facing direction; for example,
        // faceDir -1 and size (2,3) give offset (-2,0).
        Vector3 offset = Vector2.right * stateMachine.Collision2D.CollisionInfo.faceDir * size;

        // A distance of 0 means only the shifted box itself is tested against the interactive-wall
        // layer.
        int hit = Physics2D.BoxCastNonAlloc(stateMachine.GetColliderCenter() + offset, size, 0, new Vector2(stateMachine.Collision2D.CollisionInfo.faceDir, 0), raycastHitBuffer, 0, VelvaBex.LayerMask.GetLayerMasks.InteractiveWall);

        // The path is cleared on every check, whether or not a door is found.
        stateMachine.PathRoot.Clear();
        if (hit > 0)
        {
            // The door entity is looked up from the hit collider's parent transform.
            ObjectInGameEntity door = Singleton<GameManager>.Instance.GetEntity<ObjectInGameEntity>(raycastHitBuffer[0].collider.transform.parent);
            if (door != null && door.IsTargetable)
            {
                // Marking the door untargetable first means a later check fails the IsTargetable
                // test and starts no second attack on it.
                door.IsTargetable = false;
                stateMachine.SetTargetMoveSpeed(0);
                // The ready and confirm animations can be skipped independently through the two
                // flags.
                if (!IsSkippAttackReady)
                {
                    stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackReady);
                    yield return state.CheckAnimationEnd();
                }
                if (!IsSkippAttackConfirm)
                {
                    stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackConfirm);
                    yield return state.CheckAnimationEnd();
                }

                // Fixed damage of 10, with knockback in the enemy's facing direction.
                door.RequestDamage(new DamageInfo
                {
                    Amount = 10,
                    Source = stateMachine.Entity,
                    AttackType = AttackType.CommonAttack,
                    KnockbackInfo = new KnockbackInfo
                    {
                        DirectionX = stateMachine.Collision2D.CollisionInfo.faceDir
                    }
                });

                if (AttackEvent != null)
                    yield return AttackEvent(state);

                var move = stateMachine.AttackInfo.AttackMovementInfo;
                stateMachine.CurveMovement(move.Curve, move.Distance, move.Time);
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Attack);

                // Waits until both the curve movement and the attack animation are done, whichever
                // finishes later.
                while (stateMachine.IsCurveMovement || !stateMachine.CheckAnimationEnd())
                {
                    yield return MyWaitForUpdate.Get();
                }

                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackPost);
                yield return state.CheckAnimationEnd();
                // Returns to the chase animation and restores chase speed, undoing the stop set
                // before the attack.
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase, true);
                stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_ChaseSpeed);
            }
        }

    }
}


public class EnemyStateWallCheckPattern : EnemyPattern
{
    public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
    {
        yield return base.CheckPattern(stateMachine, state);
        // CheckWallPoint receives the player's collider center. When it returns false, attack
        // range is tested before leash range; otherwise only leash range is tested. If no test
        // passes, the state is left unchanged.
        if (!state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
        {
            if (state.CheckCenterSightRange(stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player))
            {
                stateMachine.LateChangeState(EnemyStateType.AttackReady);
                yield break;
            }
            else if (Physics2D.OverlapCircle(stateMachine.transform.position, stateMachine.Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player) || stateMachine.Profile.LeashRange <= 0)
            {
                stateMachine.LateChangeState(EnemyStateType.Chase);
                yield break;
            }
        }
        else
        {
            if (Physics2D.OverlapCircle(stateMachine.transform.position, stateMachine.Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player) || stateMachine.Profile.LeashRange <= 0)
            {
                stateMachine.LateChangeState(EnemyStateType.Chase);
                yield break;
            }
        }
    }
}

public class EnemyStateWallIgnoreCheckPattern : EnemyPattern
{
    public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
    {
        yield return base.CheckPattern(stateMachine, state);
        // Walls are not tested, and a player in attack range goes straight to AttackConfirm
        // without AttackReady.
        if (state.CheckCenterSightRange(stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player))
        {
            stateMachine.LateChangeState(EnemyStateType.AttackConfirm);
            yield break;
        }

        if (Physics2D.OverlapCircle(stateMachine.transform.position, stateMachine.Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player) || stateMachine.Profile.LeashRange <= 0)
        {
            stateMachine.LateChangeState(EnemyStateType.Chase);
            yield break;
        }

        // Falls back to Idle when the player is in neither range.
        stateMachine.LateChangeState(EnemyStateType.Idle);
    }
}
