/*
 * Drives a ranged enemy that lobs a projectile along a ballistic arc at the player by adding
 * handlers to the base state machine's per-state patterns. AttackReady and AttackConfirm call
 * TargetingPlayer, which predicts a landing point and has TrajectoryIsValid solve the launch
 * velocity into shared fields. AttackConfirm then turns the rotation part to the solved angle, and
 * Attack copies those fields into the throw pattern. Any step that finds the player too close, or
 * finds no valid arc, falls back to ReTarget, which queues RunAway. RunAway clears the lock-on,
 * and the post-attack exit resets the attack index and re-allows running away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelvaBex;
using VelvaBex.Enemy.Animation;
using Enemy.State;
using Enemy.StateMachine;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Enemy
{
    public class EnemyGunMan : EnemyStateMachine
    {
        #region BuiltIn

        [SerializeField, FoldoutGroup("[빌트인 정보]", "[빌트인 정보]")]
        private RotationPart rotationPart;

        [SerializeField, FoldoutGroup("[빌트인 정보]", "[빌트인 정보]")]
        private GameObject attackPointObject;

        // 탄도 계산
        private float attackGravity;
        /// <summary>
        /// Launch velocity and gravity scale, written only by TrajectoryIsValid and read when
        /// Attack is entered.
        /// </summary>
        private Vector2 attackVelocity;
        // 조준
        private float currentAttackAngle;
        private float startAngle;
        private float targetAngle;

        /// <summary>
        /// Set when a weak point changes during AttackReady or AttackConfirm; on Attack entry it
        /// makes the enemy re-face the target, and it is cleared on Attack exit.
        /// </summary>
        private bool isChangedWeakPoint;
        /// <summary>
        /// Set on AttackConfirm entry to lock facing. While true, TargetingPlayer recomputes the
        /// angle but no longer flips; RunAway entry clears it.
        /// </summary>
        private bool isTargeted;
        /// <summary>
        /// Landing point after wall, edge and tile snapping, handed to the throw pattern on Attack
        /// entry.
        /// </summary>
        private Vector3 targetPosition;

        private readonly RaycastHit2D[] rayBuffer = new RaycastHit2D[1];
        #endregion

        protected override void Start()
        {
            // Base Start must run first so the state dictionary exists. The patterns for
            // AlarmAction, AttackPost and RunAway are replaced before any event is attached, so
            // the RunAway logic handler below lands on the new pattern.
            base.Start();

            // 원거리 적 경고 제스쳐
            if (Dic_States[EnemyStateType.AlarmAction] is AlarmActionState AlarmActionState)
            {
                AlarmActionState.Pattern = new EnemyRangeAlarmActionPattern();
            }

            // postAttack
            if (Dic_States[EnemyStateType.AttackPost] is AttackPostState attackPostState)
            {
                attackPostState.Pattern = new EnemyStateWallIgnoreCheckPattern();
                attackPostState.Pattern.ExitEvent += OnAttackPostExit;
            }

            // runAway
            if (Dic_States[EnemyStateType.RunAway] is RunAwayState runAwayState)
            {
                EnemyThrowRetargetPattern runAwayPattern = new EnemyThrowRetargetPattern();
                runAwayPattern.EnterEvent += OnRunAwayEnter;
                runAwayPattern.RetargetTime = Profile.RetargetTime;

                runAwayState.Pattern = runAwayPattern;
            }

            // idle
            Dic_States[EnemyStateType.Idle].Pattern.EnterEvent += OnIdleEnter;

            // Attack Ready
            Dic_States[EnemyStateType.AttackReady].Pattern.EnterEvent += OnAttackReadyEnter;
            Dic_States[EnemyStateType.AttackReady].Pattern.LogicEvent += OnAttackReadyLogicUpdate;

            // AttackConfirm
            Dic_States[EnemyStateType.AttackConfirm].Pattern.EnterEvent += OnAttackConfirmEnter;
            // AttackConfirm reuses the AttackReady close-range check, so the player closing in
            // during the turn also triggers ReTarget.
            Dic_States[EnemyStateType.AttackConfirm].Pattern.LogicEvent += OnAttackReadyLogicUpdate;

            // RunAway
            Dic_States[EnemyStateType.RunAway].Pattern.LogicEvent += OnRunAwayLogicUpdate;

            // Attack
            Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
            Dic_States[EnemyStateType.Attack].Pattern.ExitEvent += OnAttackExit;

            // Chase
            Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
        }

        private void OnRunAwayLogicUpdate(EnemyState obj)
        {
            FMODUnity.EventReference district;
            Singleton<FmodSfxPool>.Instance.SoundProfile.CanonMan.TryGetValue("Chase", out district);
            
            // Runs on every RunAway logic tick, passing the Chase event and the listed values to
            // the pool's loop-sound call.
            Singleton<FmodSfxPool>.Instance.PlayLoopSound(Animator, new List<float>{4f, 10f}, district, transform);
        }

        protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
        {
            if (isChangedWeakPoint == false)
            {
                // Only weak-point changes during aiming mark the flag; changes in other states
                // leave it untouched.
                if (CurrentStateType == EnemyStateType.AttackReady || CurrentStateType == EnemyStateType.AttackConfirm)
                {
                    isChangedWeakPoint = true;
                }
            }

            base.OnWeakPointChanged(weakPointInfo);
        }
        
        protected override void OnDamaged(DamageInfo damageInfo)
        {
            base.OnDamaged(damageInfo);
        }

        private IEnumerator OnIdleEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);

            yield break;
        }

        private IEnumerator OnChaseEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            
            yield return MyWaitForUpdate.Get();
        }

        private void OnAttackExit(EnemyState enemyState)
        {
            IsAttacking = false;
            isChangedWeakPoint = false;
        }

        private IEnumerator OnAttackReadyEnter(EnemyState enemyState)
        {
            Singleton<GameManager>.Instance.EnemyManager.RangedPositioningRule.Execute(Singleton<GameManager>.Instance);

            // 너무 가까운 경우 포지셔닝 - runAway여부 판단
            if (CheckClosePoint() && (UnityEngine.Object)Target != (UnityEngine.Object)Singleton<GameManager>.Instance.PlayerStateMachine)
            {
                // The integer overload gives 0 to 99, so a RunAwayWeight of 30 passes for 30 of
                // the 100 values.
                float weight = UnityEngine.Random.Range(0, 100);
                if (IsCanRunAway && weight < Profile.RunAwayWeight &&
                    (UnityEngine.Object)Target == (UnityEngine.Object)Singleton<GameManager>.Instance.PlayerStateMachine.Entity)
                {
                    // The change is deferred and the coroutine stops, so the attack index and
                    // AttackInfo are left unchanged.
                    LateChangeState(EnemyStateType.RunAway);
                    yield break;
                }
            }

            // Each aiming cycle starts from the first entry of the profile's attack list.
            AttackIndex = 0;
            AttackInfo = Profile.AttackInfoList[AttackIndex];
            
            TargetingPlayer();
        }

        private void TargetingPlayer()
        {
            // Finds the ground under the player, searching up to 10 units. Without ground there is
            // nothing to aim at, so the enemy retargets.
            var groundPoint = Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.GetGroundPoint(0, 10f);
            if (!groundPoint.HasValue)
            {
                ReTarget();
                
                return;
            }

            // Leads the target by a quarter second of horizontal speed: a player moving at 8 units
            // per second is aimed 2 units ahead.
            Vector3 targetPosition = groundPoint.Value + Vector3.right * (Singleton<GameManager>.Instance.PlayerStateMachine.Velocity.x * 0.25f);
            if (TrajectoryIsValid(targetPosition))
            {
                // 발사각도 계산 - 타겟팅 여부 판단
                targetAngle =
                    Mathf.Atan2(attackVelocity.y, attackVelocity.x) * Mathf.Rad2Deg - 30f; // Mathf.Rad2Deg 라디안에서 각도로변환, 45도 >> 30도 스프라이트 위치 보정
                if (isTargeted == false)
                {
                    // A value above 60 means the raw launch angle is above 90°, which is a
                    // leftward shot, so the body and rotation part are flipped.
                    bool flip = targetAngle > 60f;
                    
                    Flip(flip);
                    rotationPart.SetFlip(flip, flip);
                }
            }
            else
            {
                ReTarget();
            }
        }

        private IEnumerator OnRunAwayEnter(EnemyState enemyState)
        {
            if (isTargeted)
            {
                isTargeted = false;
                
                FMODUnity.EventReference district;
                Singleton<FmodSfxPool>.Instance.SoundProfile.CanonMan.TryGetValue("AttackReady", out district);
                Singleton<FmodSfxPool>.Instance.Borrow(district, transform, true, false, false).start();

                rotationPart.ActivateRotationHolder(false);
                ChangeAnimation(GetAnimationParameter.ReTarget);

                yield return new WaitForBoolean(CheckAnimationEnd);
            }
        }

        // 탄도 계산
        private bool TrajectoryIsValid(Vector3 targetPos)
        {
            var centerPos = GetColliderCenter();
            Vector3 dir = targetPos - centerPos;
            float dirX = Mathf.Sign(dir.x);

            // Clamps the predicted point against walls and ground edges along the firing
            // direction. The point is then snapped to a tile and lowered by half a unit, so the
            // arc aims at a cell-aligned spot.
            Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.CheckWallAndGroundEdgePoint(ref targetPos, Vector3.right * dirX, Collision2D.SkinWidth * 4f);

            targetPos = (Vector3)Collision2D.GetTilePoint(targetPos);
            targetPos.y -= 0.5f;

            dir = targetPos - GetColliderCenter();
            float dx = dir.x;
            float dy = dir.y;
            float absDx = Mathf.Abs(dir.x);

            // Physics2D gravity is normally negative. The square roots below are real only while
            // this product is negative and dy does not exceed throwHeight.
            float gravity = Profile.ThrowGravity * UnityEngine.Physics2D.gravity.y;
            float throwHeight = Profile.ThrowHeight;

            // 너무 가깝거나 높이가 낮으면 경유지가 되도록 날아가지 않음
            if (absDx < Profile.RangeCloseDistance || dir.y > throwHeight)
            {
                return false;
            }

            // 상승 시간 + 하강 시간 
            float timeToApex = Mathf.Sqrt((-2f * throwHeight) / gravity);
            // dy - throwHeight is zero or negative here, and dividing by negative gravity makes it
            // non-negative.
            float timeFromApexToTarget = Mathf.Sqrt(2f * (dy - throwHeight) / gravity);
            float totalTime = timeToApex + timeFromApexToTarget;

            // 최고점에서 수직 속도 벡터값
            float vy = Mathf.Sqrt(-2f * gravity * throwHeight) * -Mathf.Sign(gravity);

            // 총 시간으로 수평이동속도 역산
            float velocityX = dx / totalTime;

            attackGravity = Profile.ThrowGravity;
            attackVelocity = new Vector2(velocityX, vy);
            this.targetPosition = targetPos; // targetPos는 틸맵 격자에 고정됨

            return true;
        }

        private void OnAttackReadyLogicUpdate(EnemyState enemyState)
        {
            // The attack index 1 is exempt inside CheckClosePoint, so only other indices abort
            // here.
            if (CheckClosePoint())
            {
                ReTarget();

                return;
            }
        }

        private IEnumerator OnAttackConfirmEnter(EnemyState enemyState)
        {
            // Recomputes the arc on confirmation; a failed solve queues RunAway but the rest of
            // this coroutine still runs.
            TargetingPlayer();

            float throwHeight = Profile.ThrowHeight;
            float gravity = Profile.ThrowGravity * UnityEngine.Physics2D.gravity.y;
            isTargeted = true;

            // 돌려져 있는 각도를 고려한 공격 포인트 보정
            Vector3 dir = attackPointObject.transform.position - GetColliderCenter();

            float timeToApex = Mathf.Sqrt((-2f * throwHeight) / gravity);
            float timeFromApexToTarget = Mathf.Sqrt(2f * (dir.y - throwHeight) / gravity);
            float time = timeToApex + timeFromApexToTarget;

            // Reuses the arc timing with the muzzle's height offset and takes its horizontal
            // offset per unit time off the solved speed. This corrects for the shot starting at
            // the muzzle instead of the center.
            attackVelocity.x -= dir.x / time;

            rotationPart.ActivateRotationHolder(true);

            yield return CheckRotation();
            // Written only after the turn finishes, so the animator gets the final delta angle.
            Animator.SetFloat(GetAnimationParameter.Angle, rotationPart.DeltaRotationAngle);
        }

        private IEnumerator CheckRotation()
        {
            // The Animator stays disabled for the whole turn and is switched back on only once the
            // angle is reached.
            Animator.enabled = false;

            while (Math.Abs(rotationPart.RotationAngle - targetAngle) > 0.01f)
            {
                
                // The side is decided from the current angle each step, using the same 60°
                // threshold as TargetingPlayer.
                bool isRightMode = rotationPart.RotationAngle > 60f;

                // Steps at most RangeLerpAngleSpeed × fixedDeltaTime degrees per update. At 180
                // and 0.02 that is 3.6°, so a 45° turn takes 13 updates.
                float angle = Mathf.MoveTowardsAngle(rotationPart.RotationAngle, targetAngle,
                    Profile.RangeLerpAngleSpeed * Time.fixedDeltaTime);
                
                Flip(isRightMode? -1f : 1f);

                rotationPart.SetRotation(angle, isRightMode);

                yield return MyWaitForUpdate.Get();
            }

            Animator.enabled = true;
        }

        private IEnumerator OnAttackEnter(EnemyState enemyState)
        {
            var state = GetState<AttackState>(EnemyStateType.Attack);
            var enemyThrowPattern = state.Pattern as EnemyThrowPattern;

            // The shoot sound plays only for the first attack index.
            if (AttackIndex == 0)
            {
                FMODUnity.EventReference district;
                Singleton<FmodSfxPool>.Instance.SoundProfile.CanonMan.TryGetValue("Shoot", out district);
                Singleton<FmodSfxPool>.Instance.Borrow(district, transform, true, false, false).start();
            }
            // attackPoint 보정
            if (isChangedWeakPoint)
            {
                var pos = Target.transform.position;
                Flip(pos.x - transform.position.x);
            }

            // CreateEffect Cannon Smoke
            var smoke = CreateEffect("Eff_Enemy_CopperTank_CannonSmoke", 0f, false, true);
            smoke.transform.position = attackPointObject.transform.position;
            // The smoke faces the same way as the barrel, using the current rotation plus the
            // part's fixed offset.
            smoke.transform.rotation = Quaternion.Euler(0, 0, rotationPart.RotationAngle + rotationPart.RotationOffset);

            // The solved values are handed over only when the Attack state's pattern is a throw
            // pattern; with any other pattern they are not passed on.
            if (enemyThrowPattern != null)
            {
                enemyThrowPattern.InitialVelocity = attackVelocity;
                enemyThrowPattern.gravityScale = attackGravity;
                enemyThrowPattern.TargetPosition = targetPosition;
                enemyThrowPattern.StartPosition = attackPointObject.transform.position;
            }

            yield return MyWaitForUpdate.Get();
        }

        private void OnAttackPostExit(EnemyState enemyState)
        {
            AttackIndex = 0;
            // Re-allows the run-away roll for the next AttackReady.
            IsCanRunAway = true;
        }

        private void ApplyAttackMovement()
        {
            EnemyMovementInfo attackMovementInfo = AttackInfo.AttackMovementInfo;

            if (attackMovementInfo != null)
            {
                CurveMovement(attackMovementInfo.Curve, attackMovementInfo.Distance, attackMovementInfo.Time);
            }
        }

        /// <summary>
        /// Hides the aiming holder at once, while the switch to RunAway is deferred.
        /// </summary>
        private void ReTarget()
        {
            rotationPart.ActivateRotationHolder(false);
            LateChangeState(EnemyStateType.RunAway);
        }

        private bool CheckClosePoint()
        {
            // Measures the distance between the two collider centers, not the transforms.
            return AttackIndex != 1 && Vector3.Distance(Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.GetCenter(), Collision2D.GetCenter()) <
                Profile.RangeCloseDistance;
        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            // Hides the aiming part and plays the death voice, then deactivates the object before
            // the base death handling runs.
            rotationPart.ActivateRotationHolder(false);
            Singleton<FmodSfxPool>.Instance.PlaySound("DeadVoice", transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.CanonMan);
            
            gameObject.SetActive(false);
            
            base.OnDead(damageInfo);
        }
    }
}
