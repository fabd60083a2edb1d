/*
 * Drives a rifle enemy through a reload, aim, fire and recover cycle by hooking handlers onto the
 * shared state machine's per-state enter, logic and exit events in Start. AttackReady plays the
 * reload, AttackConfirm aims a laser line at the player and blinks it, Attack fires a ray along
 * the stored angle, and AttackPost clears the aim. currentAttackAngle, isReload and AttackIndex
 * carry the aim and reload progress across these states. If the player comes within the close
 * range during reload or aim, the enemy switches to RunAway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using VelvaBex.Enemy.Animation;
using VelvaBex.LayerMask;
using VelvaBex.RunTime;
using UnityEngine;
using Enemy.State;
using Enemy.StateMachine;
using FMODUnity;

namespace Enemy
{
    public class EnemyRifleMan : EnemyStateMachine
    {
        [FoldoutGroup("래퍼런스들", "[인간 라이플 전용 빌트인 정보]")]
        [SerializeField] public RotationPart rotationPart;
        [FoldoutGroup("래퍼런스들", "[인간 라이플 전용 빌트인 정보]")]
        [SerializeField] private GameObject AttackPointObject;
        [FoldoutGroup("래퍼런스들", "[인간 라이플 전용 빌트인 정보]")]
        [SerializeField] private LineRenderer LineRenderer;
        [FoldoutGroup("래퍼런스들", "[인간 라이플 전용 빌트인 정보]")]
        [SerializeField] private LineRenderer AttackRangeLineRenderer;
        
        /// <summary>
        /// Aim angle in facing-relative degrees, where 0 points straight ahead; TargetingMotion
        /// updates it and OnAttackEnter turns it into a world angle.
        /// </summary>
        private float currentAttackAngle;
        /// <summary>
        /// Countdown that spaces out aim updates in TargetingMotion so the angle is not recomputed
        /// on every tick.
        /// </summary>
        private float rotationTime;
        /// <summary>
        /// Set when the reload animation finishes in AttackReady; the next AttackReady then skips
        /// straight to AttackConfirm, and firing clears it.
        /// </summary>
        private bool isReload;
        private float hitTime;
        private float hitTimeRatio;
        /// <summary>
        /// Time.time until which AttackConfirm keeps tracking the player; after it the aim stays
        /// fixed for the rest of the confirm.
        /// </summary>
        private float rotationTimeBuffer;
        
        /// <summary>
        /// Handle of the blink coroutine, so OnAttackConfirmExit knows whether there is anything to
        /// stop and reset.
        /// </summary>
        private Coroutine attackCoroutine;
        
        protected override void Start()
        {
            // base.Start runs first so Dic_States is filled before any handler is attached.
            base.Start();
            Dic_States[EnemyStateType.AttackReady].Pattern.EnterEvent += OnAttackReadyEnter;
            Dic_States[EnemyStateType.AttackReady].Pattern.LogicEvent += OnAttackReadyLogicUpdate;
            Dic_States[EnemyStateType.AttackReady].Pattern.ExitEvent += OnAttackReadyExit;
            
            Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
            Dic_States[EnemyStateType.Attack].Pattern.ExitEvent += OnAttackExit;
            
            Dic_States[EnemyStateType.AttackConfirm].Pattern.EnterEvent += OnAttackConfirmEnter;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.LogicEvent += OnAttackConfirmLogicUpdate;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.ExitEvent += OnAttackConfirmExit;
                
            Dic_States[EnemyStateType.AttackPost].Pattern.EnterEvent += OnAttackPostEnter;
            Dic_States[EnemyStateType.AttackPost].Pattern.ExitEvent += OnAttackPostExit;
                
            Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
            Dic_States[EnemyStateType.RunAway].Pattern.LogicEvent += OnRunAwayLogicUpdate;
            Dic_States[EnemyStateType.Idle].Pattern.EnterEvent += OnIdleEnter;
            
            // When running away, the door check skips both AttackReady and AttackConfirm.
            if (Dic_States[EnemyStateType.RunAway].Pattern is EnemyRunAwayPattern enemyRunAwayPattern)
            {
                enemyRunAwayPattern.checkDoorPattern.IsSkippAttackConfirm = true;
                enemyRunAwayPattern.checkDoorPattern.IsSkippAttackReady = true;
            }
            Dic_States[EnemyStateType.RunAway].Pattern.EnterEvent += OnRunAwayEnter;
            
            // When chasing, the door check skips only AttackConfirm, so the reload in AttackReady
            // still plays.
            if (Dic_States[EnemyStateType.Chase].Pattern is EnemyChasePattern pattern)
            {
                var checkDoorPattern = pattern.CheckDoorPattern;

                if (checkDoorPattern != null)
                {
                    checkDoorPattern.IsSkippAttackConfirm = true;
                    checkDoorPattern.IsSkippAttackReady = false;
                }
            }
          
            
            // Gives the laser its own material copy, which BlitAttackRange and OnAttackConfirmExit
            // recolour.
            LineRenderer.material = new Material(LineRenderer.material);
        }

        private void OnRunAwayLogicUpdate(EnemyState obj)
        {
            // Runs on each RunAway logic tick and passes the "Chase" entry of the rifleman sound
            // profile to the pool's looping player, tied to the Animator.
            var success = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Chase", out EventReference sound);
            Singleton<FmodSfxPool>.Instance.PlayLoopSound(Animator, new List<float>{6, 16}, sound, transform);
        }
        
        private IEnumerator OnChaseEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            yield return MyWaitForUpdate.Get();
        }

        protected override void OnDamaged(DamageInfo damageInfo)
        {
            base.OnDamaged(damageInfo);

            if (damageInfo.AttackType == AttackType.CommonAttack)
            {
                var success = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Hit", out EventReference sound);
                Singleton<FmodSfxPool>.Instance.Borrow(sound, transform).start();
            }
        }

        private IEnumerator OnIdleEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            yield return MyWaitForUpdate.Get();
        }
        
        private void OnAttackExit(EnemyState enemyState)
        {
            IsAttacking = false;
        }
        
        private IEnumerator OnAttackReadyEnter(EnemyState enemyState)
        {
            Singleton<GameManager>.Instance.EnemyManager.RangedPositioningRule.Execute(Singleton<GameManager>.Instance);

            // On a fresh reload the aim is reset to 0 and the first attack entry is loaded. If the
            // previous AttackReady already finished reloading, the state is handed straight to
            // AttackConfirm.
            if (!isReload)
            {
                currentAttackAngle = 0;
                
                rotationPart.ActivateRotationHolder(false);
                AttackIndex = 0;
                AttackInfo = Profile.AttackInfoList[AttackIndex];

                if (AttackIndex == 0)
                {
                    var success = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Reload", out EventReference sound);
                    Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
                }
            }
            else
            {
                LateChangeState(EnemyStateType.AttackConfirm);
                yield break;
            }

            yield break;
        }

        private void OnAttackReadyLogicUpdate(EnemyState enemyState)
        {
            if (AttackIndex == 0)
            {
                // Close-range checks run only while the first attack entry is in use.
                if (CheckClosePoint())
                {
                    LateChangeState(EnemyStateType.RunAway);
                }
            }
        }

        private void OnAttackReadyExit(EnemyState enemyState)
        {
            // isReload is set only if the reload animation actually ended. If AttackReady is left
            // early, for example for RunAway, the next attempt replays the reload.
            if (CheckAnimationEnd())
            {
                isReload = true;
            }
        }

        private IEnumerator OnAttackConfirmEnter(EnemyState enemyState)
        {
            LineRenderer.enabled = true;
            // Aim-tracking window is 70% of the confirm time, scaled by movement speed. For
            // example, a confirm time of 1 and a MovementSpeed of 2 give 0.35 s of tracking inside
            // a 0.5 s blink.
            rotationTimeBuffer = Time.time + AttackInfo.AttackCheckInfo.AttackConfirmTime * (1f / MovementSpeed) * 0.7f;

            BlitAttackRange();
            // The Animator is turned off so it doesn't override the rotation set by
            // TargetingMotion. It is turned back on in OnAttackConfirmExit and OnDead.
            Animator.enabled = false;
            yield return MyWaitForUpdate.Get();
        }

        private void OnAttackConfirmExit(EnemyState enemyState)
        {
            LineRenderer.enabled = false;
            Animator.enabled = true;

            if (attackCoroutine != null)
            {
                // StopAllCoroutines stops every coroutine on this behaviour, not only the blink,
                // and the laser colour is then set back to white.
                StopAllCoroutines();
                attackCoroutine = null;
                LineRenderer.material.color = Color.white;
            }
            
        }

        private void OnAttackConfirmLogicUpdate(EnemyState enemyState)
        {
            // Fleeing takes priority: once the player is close, the state changes and aiming is
            // skipped for this tick.
            if (AttackIndex == 0)
            {
                if(CheckClosePoint())
                {
                    LateChangeState(EnemyStateType.RunAway);
                    return;
                }
            }


            if (rotationTimeBuffer > Time.time)
            {
                TargetingMotion();
            }
        }
        
        private IEnumerator OnAttackEnter(EnemyState enemyState)
        {
            var attackState = GetState<AttackState>(EnemyStateType.Attack);

            // Converts the facing-relative aim to a world angle. Facing left, 30° becomes 180 − 30
            // = 150°, and the effect angle is mirrored by negating the rotation part's delta.
            bool isLeft = Collision2D.CollisionInfo.faceDir < 0;
            float attackAngle = isLeft ? 180 - currentAttackAngle : currentAttackAngle;
            float effectAngle = rotationPart.DeltaRotationAngle * (isLeft ? -1 : 1);
            
            Animator.SetFloat(GetAnimationParameter.Angle, rotationPart.DeltaRotationAngle);
             
            CreateEffect("Eff_RifleMan_Shot", effectAngle, isLeft).transform.SetParent(transform);
            
            if (attackState.Pattern is EnemyRayAttackPattern enemyRayAttackPattern)
            {
                enemyRayAttackPattern.AttackAngle = attackAngle;

                // The null check keeps AttackRangeAnimation from being subscribed again on every
                // shot, since the pattern keeps its handler between attacks.
                if (enemyRayAttackPattern.OnAttack == null)
                {
                    enemyRayAttackPattern.OnAttack += AttackRangeAnimation;
                }
            }

            // 사운드 재생
            switch (AttackIndex)
            {
                // Entry 0 is the rifle shot and entry 1 is the kick; any other index plays no
                // sound.
                case 0:
                {
                    var success = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Shot", out EventReference sound);
                    Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
                    break;
                }
                case 1:
                {
                    var success = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Kick", out EventReference sound);
                    Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
                    break;
                }
            }

            // Clearing isReload here means the next AttackReady plays a full reload.
            isReload = false;
            ApplyAttackMovement();
            yield return MyWaitForUpdate.Get();
        }

        private IEnumerator OnRunAwayEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            yield return MyWaitForUpdate.Get();
        }
        
        private void ApplyAttackMovement()
        {
            // Attacks without movement info leave the enemy in place.
            EnemyMovementInfo info = AttackInfo.AttackMovementInfo;
            if (info != null)
            {
                CurveMovement(info.Curve, info.Distance, info.Time);
            }
        }
        
        private IEnumerator OnAttackPostEnter(EnemyState enemyState)
        {
            // The rotation holder is turned off one update after the AttackPost animation starts.
            ChangeAnimation(GetAnimationParameter.AttackPost, false);
            yield return MyWaitForUpdate.Get();
            rotationPart.ActivateRotationHolder(false);
        }

        private void OnAttackPostExit(EnemyState enemyState)
        {
            // Resets the aim and attack index and re-allows RunAway, so the next cycle starts
            // clean.
            currentAttackAngle = 0;
            AttackIndex = 0;
            IsCanRunAway = true;
            
            rotationPart.ActivateRotationHolder(false);
        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            // Stoppable sounds are returned before base.OnDead runs.
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);

            base.OnDead(damageInfo);
            
            rotationPart.ActivateRotationHolder(false);
            
            
            // The Animator may still be off if death happens during AttackConfirm, so it is turned
            // back on before the Dead animation is set.
            Animator.enabled = true;

            Animator.SetInteger(GetAnimationParameter.Index, 0);
            Animator.SetBool(GetAnimationParameter.Hit, false);

            ChangeAnimation(GetAnimationParameter.Dead, false);
            
            var success3 = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Death", out EventReference sound3);
            Singleton<FmodSfxPool>.Instance.Borrow(sound3, transform, true).start();
            var success4 = Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("DeathVoice", out EventReference sound4);
            Singleton<FmodSfxPool>.Instance.Borrow(sound4, transform, true).start();
            
            // Fades GFX to transparent over 2 seconds after the profile's disappear delay, then
            // deactivates the object.
            GFX.DOFade(0, 2).SetDelay(Profile.DisappearDelayTime).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }


        private bool CheckClosePoint()
        {
            // True when the current attack is not entry 1 and a player-layer collider overlaps a
            // circle of RangeCloseDistance around the collision centre.
            if (AttackIndex != 1 && Physics2D.OverlapCircle(Collision2D.GetCenter(), Profile.RangeCloseDistance, GetLayerMasks.Player))
            {
                return true;
            }

            return false;
        }

        private void AttackRangeAnimation(Vector3 direction, float attackAngle)
        {
            AttackRangeLineRenderer.gameObject.SetActive(true);
            // Casts up to 10000 units from the attack offset point. On a hit, it places the ground
            // bullet effect at the hit point and ends the line at the hit distance.
            var ray = Physics2D.Raycast(GetAttackOffsetPoint(), direction, 10000, GetCollisionLayerMask.IgnorePlatform);
            
            if(ray)
            {
                CreateEffect("Eff_Enemy_Bullet_Ground", 180 + attackAngle, false).transform.position = ray.point;
            }
            
            var endPos = Vector3.right * (ray ? ray.distance : 10000);
            AttackRangeLineRenderer.SetPosition(1, endPos);
            
            // The line's start then slides toward its end, so the tracer shrinks away from the
            // muzzle.
            StartCoroutine(DoAttackRangeAnimation(endPos));
        }
        
        //애니메이션 넣지 않는 이유
        //1. 코루틴 구조이기에 관리 불편.
        //2. 삭제 타이밍이 공격 패턴 마지막 타이밍이기에 늦거나 빠를 수 있음.
        private IEnumerator DoAttackRangeAnimation(Vector3 endPos)
        {
            // reverseTime is 2, so the lerp factor is 1 − remaining × 2. With 0.25 s left the
            // start sits halfway; on the last frame the remaining time can go negative, and
            // Vector3.Lerp clamps the factor to 1.
            float animationTime = 0.5f;
            float reverseTime = 1 / animationTime;

            while (animationTime > 0)
            {
                animationTime -= Time.deltaTime;
                
                var lerpPoint = Vector3.Lerp(Vector3.zero, endPos, 1 - animationTime * reverseTime);
                AttackRangeLineRenderer.SetPosition(0, lerpPoint);

                yield return null;
            }
            
            AttackRangeLineRenderer.gameObject.SetActive(false);
        }

        private void TargetingMotion()
        {
            // Waits until the countdown runs out. Each new wait is RangeRotationFrame × deltaTime,
            // so aim updates come about every RangeRotationFrame frames.
            if (rotationTime > 0)
            {
                rotationTime -= Time.deltaTime;
                return;
            }

            float frame = Profile.RangeRotationFrame * Time.deltaTime;
            rotationTime = frame;
            
            Vector3 direction = Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.GetCenter() - Collision2D.GetCenter();

            Flip(direction.x);

            // Multiplying x by faceDir mirrors the angle into facing space, so a target level and
            // ahead reads 0° and one above reads a positive angle.
            float angle = Mathf.Atan2(direction.y, direction.x * Collision2D.CollisionInfo.faceDir) * Mathf.Rad2Deg;
            
            // The step is RangeLerpAngleSpeed × frame, the same span as the wait. Because of this,
            // the turn rate per second stays about the same however often the update runs.
            currentAttackAngle = Mathf.MoveTowardsAngle(currentAttackAngle, angle, Profile.RangeLerpAngleSpeed * frame);
            
            rotationPart.ActivateRotationHolder(true);
            rotationPart.SetRotation(currentAttackAngle);
            // Measures the laser from the rotated attack point along its facing-adjusted right
            // axis, up to 1000 units. The line ends at the first non-platform hit, or at 1000 if
            // nothing is hit.
            var ray = Physics2D.Raycast(AttackPointObject.transform.position, AttackPointObject.transform.right * Collision2D.CollisionInfo.faceDir, 1000, GetCollisionLayerMask.IgnorePlatform);
            if (ray)
            {
                LineRenderer.SetPosition(1, (Vector3.right * ray.distance));
            }
            else
            {
                LineRenderer.SetPosition(1, (Vector3.right * 1000));
            }
        }

        private void BlitAttackRange()
        {
            // Blink time is the confirm time divided by movement speed. The callback shows white
            // when t is 0 and red otherwise, and the laser ends white.
            float blitTime = AttackInfo.AttackCheckInfo.AttackConfirmTime * (1f / MovementSpeed);
            LineRenderer.material.color = Color.white;
            attackCoroutine = CoroutinUtil.FasterBlit(
                this,
                blitTime,
                Profile.AttackConfirmBlitRange.y,
                Profile.AttackConfirmBlitRange.x,
                t => LineRenderer.material.color = t == 0 ? Color.white : Color.red,
                () => LineRenderer.material.color = Color.white
                );
        }
    }
}
