/*
 * Drives a sword-wielding enemy by attaching coroutines and per-frame callbacks to the base state
 * machine's AttackReady, AttackConfirm, Attack, Chase, BackStep, Check and AttackPost states in
 * Start. On AttackReady it chooses either a two-hit combo (AttackIndex 0 then 1) or a single hit
 * (AttackIndex 2). The choice uses a weight that grows after each single hit and resets after a
 * combo. Attack plays sounds, moves the enemy along a curve and, early in the animation, destroys
 * shurikens in front of it. The ready, confirm and post-attack stages poll a one-time low-health
 * backstep, and a weak-point change during the wind-up forces an immediate attack followed by a
 * backstep.
 */
using Enemy.State;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy
{
        public class EnemySwordMan : StateMachine.EnemyStateMachine
        {
            ////////////////////////////////////////////////////////////////////변수/////////////////////////////////////////////////////////////////////
            #region Variables
            [FoldoutGroup("Variables"), SerializeField] private bool isFirstAttackDouble = default;
            /// <summary>
            /// Chance out of 100 of choosing the combo, compared against Random.Range(0, 100): with
            /// 40, rolls 0 to 39 give a combo; at 100 or more every roll does.
            /// </summary>
            [FoldoutGroup("Variables"), SerializeField] private int doubleAttackWeight = 40;
            private bool isDoubleAttack = default;
            private bool isFirstAttack = default;

            /// <summary>
            /// Added to doubleAttackWeight after each single hit, so with 40 and 10 the weight goes
            /// 40, 50, 60 over two singles.
            /// </summary>
            [FoldoutGroup("Variables"), SerializeField] private int doubleAttackWeightIncrease = 10;
            /// <summary>
            /// Set true in Start and cleared only by CheckBackStep, so the low-health backstep
            /// happens at most once after Start.
            /// </summary>
            private bool isFirstBackStep = default;
            /// <summary>
            /// Set by OnWeakPointChanged before it forces the Attack state, then read and cleared
            /// by OnAttackExit.
            /// </summary>
            private bool isChangedWeakPoint = default;
            #endregion

            #region Component Method
            protected override void Start()
            {
                base.Start();
                // The handlers below are attached once here; each state's Pattern raises them on
                // enter, on logic update or on exit.
                isFirstAttack = true;
                isFirstBackStep = true;
                Dic_States[EnemyStateType.AttackReady].Pattern.EnterEvent += OnAttackReadyEnter;
                Dic_States[EnemyStateType.AttackReady].Pattern.LogicEvent += OnAttackReadyLogicUpdate;
                Dic_States[EnemyStateType.AttackConfirm].Pattern.EnterEvent += OnAttackConfirmEnter;
                Dic_States[EnemyStateType.AttackConfirm].Pattern.LogicEvent += OnAttackConfirmLogicUpdate;
                Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
                Dic_States[EnemyStateType.Attack].Pattern.LogicEvent += OnAttackLogic;
                Dic_States[EnemyStateType.Attack].Pattern.ExitEvent += OnAttackExit;
                Dic_States[EnemyStateType.Check].Pattern.LogicEvent += OnCheckLogic;
                Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
                Dic_States[EnemyStateType.Chase].Pattern.LogicEvent += OnChaseLogic;
                Dic_States[EnemyStateType.BackStep].Pattern.EnterEvent += OnBackStepEnter;
                Dic_States[EnemyStateType.AttackPost].Pattern.LogicEvent += OnAttackPostLogicUpdate;
            }


            protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
            {
                // Only the wind-up states are interrupted; the flag is set before ChangeState so
                // the exit of the forced attack sees it. The base handling still runs in every
                // state.
                if (CurrentStateType == EnemyStateType.AttackReady || CurrentStateType == EnemyStateType.AttackConfirm)
                {
                    isChangedWeakPoint = true;
                    ChangeState(EnemyStateType.Attack);
                }

                base.OnWeakPointChanged(weakPointInfo);
            }
            #endregion



            ///////////////////////////////////////////////////////////////이벤트 상태 구독 코루틴////////////////////////////////////////////////////





            private IEnumerator OnChaseEnter(EnemyState enemyState)
            {
                // An inactive object skips the one-frame wait.
                if (gameObject.activeInHierarchy == false) yield break;

                yield return MyWaitForUpdate.Get();
            }



            protected override void OnDamaged(DamageInfo damageInfo)
            {
                base.OnDamaged(damageInfo);
            }



            private IEnumerator OnBackStepEnter(EnemyState enemyState)
            {
                Vector3 dirVec = Singleton<GameManager>.Instance.PlayerStateMachine.transform.position - transform.position;

                yield return MyWaitForUpdate.Get();
            }


            private void OnCheckLogic(EnemyState enemyState)
            {
            }

            private void OnChaseLogic(EnemyState enemyState)
            {
                // Runs on every Chase logic update; the loop is tied to the Animator and gets the
                // list 16 and 34 as given.
                Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("Chase", out EventReference soundRef);
                Singleton<FmodSfxPool>.Instance.PlayLoopSound(Animator, new() { 16, 34 }, soundRef, transform);
            }

            private IEnumerator OnAttackEnter(EnemyState enemyState)
            {
                // AttackIndex was fixed during AttackReady, so the movement and sounds below match
                // the chosen hit.
                AttackInfo = Profile.AttackInfoList[AttackIndex];

                EventReference soundRef = new();

                // Index 0 and index 2 use "Attack", index 1 uses "AttackCombo", and index 2 also
                // starts a voice line; any other index keeps the default soundRef.
                switch (AttackIndex)
                {
                    case 0:
                        Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("Attack", out soundRef);
                        break;

                    case 1:
                        Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("AttackCombo", out soundRef);
                        break;

                    case 2:
                        Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("Attack", out soundRef);

                        Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("AttackVoice", out EventReference AttackVoiceRef);
                        Singleton<FmodSfxPool>.Instance.Borrow(AttackVoiceRef, transform).start();
                        break;
                }

                Singleton<FmodSfxPool>.Instance.Borrow(soundRef, transform).start();

                ApplyAttackMovement();

                yield return null;
            }

            /// <summary>
            /// Moves only along the horizontal gap to the player, capped by the attack's Distance:
            /// with the player 2 units away and Distance 5, the curve covers 2, so the lunge stops
            /// at the player. If AttackMovementInfo is null, no movement happens.
            /// </summary>
            private void ApplyAttackMovement()
            {
                // 공격 정보 불러오기
                EnemyMovementInfo attackMovement = AttackInfo.AttackMovementInfo;

                // 플레이어와의 거리 계산
                float dist = Mathf.Abs(Singleton<GameManager>.Instance.PlayerStateMachine.transform.position.x - transform.position.x);
                if (attackMovement != null) dist = Mathf.Min(dist, attackMovement.Distance);   // 공격 전진 거리가 플레이어와의 거리보다 크면 거리 제한

                // 공격 패턴 정보가 만들어지지 않는 경우가 있을 수 있기 때문에 예외처리
                if (attackMovement != null) { CurveMovement(attackMovement.Curve, dist, attackMovement.Time); }
            }

            private void OnAttackLogic(EnemyState enemyState)
            {
                // Shuriken blocking lasts only up to ShurikenBlockingFrame of the attack
                // animation; later frames return at once.
                if (GetCurrentAnimationFrame() > Profile.ShurikenBlockingFrame) return;

                // The box offset's x is multiplied by faceDir so the box stays in front of the
                // enemy: a point x of 1.5 becomes -1.5 when facing left. Only the ThrowShuriken
                // layer is tested.
                var colliders = Physics2D.OverlapBoxAll(GetColliderCenter() + new Vector3(Profile.ShurikenBlockingPoint.x * Collision2D.CollisionInfo.faceDir, Profile.ShurikenBlockingPoint.y), Profile.ShurikenBlockingRange, 0f, VelvaBex.LayerMask.GetLayerMasks.ThrowShuriken);

                foreach (var obj in colliders)
                {
                    ShurikenObject shuriken = obj.GetComponent<ShurikenObject>();
                    // Colliders on that layer without a ShurikenObject are skipped.
                    if (shuriken != null)
                    {
                        shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
                    }
                }
            }

            private void OnAttackExit(EnemyState enemyState)
            {
                // A weak-point change during the wind-up forces this attack early, so on exit the
                // enemy steps back instead of finishing the combo bookkeeping, and the combo ends.
                if (isChangedWeakPoint)
                {
                    isChangedWeakPoint = false;
                    IsAttacking = false;
                    LateChangeState(EnemyStateType.BackStep, false);
                    return;
                }

                // Index 0 has no case, so IsAttacking stays true after the first combo hit and the
                // next AttackReady advances to index 1 instead of rolling again.
                switch (AttackIndex)
                {
                    // 첫 번째 콤보 끝난 후
                    case 1:
                        IsAttacking = false;

                        break;

                    // 2타 콤보 어택 끝난 후
                    case 2:
                        IsAttacking = false;

                        break;
                }
            }

            private IEnumerator OnAttackReadyEnter(EnemyState enemyState)
            {
                // The backstep check comes first, so at low health no attack is chosen and no
                // wind-up sound plays.
                if (CheckBackStep()) yield break;

                // Drawn every time but read only in the branch for a new attack.
                int weight = UnityEngine.Random.Range(0, 100);

                Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan.TryGetValue("AttackSteam", out EventReference soundRef);
                Singleton<FmodSfxPool>.Instance.Borrow(soundRef, transform).start();

                // The first attack ignores the random roll and follows isFirstAttackDouble; it
                // also sets IsAttacking, so a planned double attack continues its combo on the
                // next AttackReady.
                if (isFirstAttack)
                {
                    isDoubleAttack = isFirstAttackDouble;
                    isFirstAttack = false;

                    if (isDoubleAttack)
                    {
                        doubleAttackWeight = 40;
                        AttackIndex = 0;
                        ComboAttackIndex = 1;
                    }
                    else
                    {
                        doubleAttackWeight += doubleAttackWeightIncrease;
                        AttackIndex = 2;
                        ComboAttackIndex = 0;
                    }

                    IsAttacking = true;
                }
                else if (!IsAttacking)
                {
                    // With weight 60, a roll of 45 gives a combo (weight back to 40, AttackIndex
                    // 0, ComboAttackIndex 1); a roll of 75 gives a single hit (weight 70,
                    // AttackIndex 2).
                    isDoubleAttack = doubleAttackWeight > weight;
                    if (isDoubleAttack)
                    {
                        doubleAttackWeight = 40;
                        AttackIndex = 0;
                        ComboAttackIndex = 1;
                    }
                    else
                    {
                        doubleAttackWeight += doubleAttackWeightIncrease;
                        AttackIndex = 2;
                        ComboAttackIndex = 0;
                    }

                    IsAttacking = true;
                }
                else if (IsAttacking & isDoubleAttack & AttackIndex == 0)
                {
                    AttackIndex++;
                    ComboAttackIndex--;
                }

                // Indices reach 2, so AttackInfoList needs at least three entries.
                AttackInfo = Profile.AttackInfoList[AttackIndex];
            }

            private void OnAttackReadyLogicUpdate(EnemyState enemyState)
            {
                if (CheckBackStep()) return;
            }

            private IEnumerator OnAttackConfirmEnter(EnemyState enemyState)
            {
                // Checked again on entering confirm, so health lost during the wind-up can still
                // turn it into a backstep.
                if (CheckBackStep()) yield break;

                AttackInfo = Profile.AttackInfoList[AttackIndex];
            }

            private void OnAttackConfirmLogicUpdate(EnemyState enemyState)
            {
                if (CheckBackStep()) return;
            }

            private void OnAttackPostEnter(EnemyState enemyState)
            {
                // 백스텝을 할 수 있는 대상 필터링
                if (CheckBackStep()) return;
            }

            private void OnAttackPostLogicUpdate(EnemyState enemyState)
            {
                // 백스텝을 할 수 있는 대상 필터링
                if (CheckBackStep()) return;
            }

            protected override void OnDead(DamageInfo damageInfo)
            {
                // Stoppable sounds on this transform are returned before the base death handling
                // runs.
                Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);
                base.OnDead(damageInfo);

                // 죽는 애니메이션
                switch (Entity.LastDamageInfo.Index)
                {
                    case 0: // 상체
                        Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        CreateEffect("Eff_Enemy_Death" + 1.ToString(), Entity.LastDamageInfo.Angle);
                        break;
                    case 1: // 몸통             
                        Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        CreateEffect("Eff_Enemy_Death" + 1.ToString(), Entity.LastDamageInfo.Angle);
                        break;
                    case 2: //하체
                        Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 2);
                        CreateEffect("Eff_Enemy_Death" + 2.ToString(), Entity.LastDamageInfo.Angle);
                        break;
                    case 3:
                        Animator.gameObject.SetActive(false);
                        break;
                }

                Singleton<FmodSfxPool>.Instance.PlaySound("DeadVoice", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.SwordMan, false);

                // The object is turned off last, once the death animation chosen by Index has
                // played.
                ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Dead);
                StartCoroutine(DeactivateAfterDeath());
            }

            private IEnumerator DeactivateAfterDeath()
            {
                // CheckAnimationEnd is polled once per frame until it returns true.
                yield return new WaitUntil(CheckAnimationEnd);
                gameObject.SetActive(false);
            }

            private bool CheckBackStep()
            {
                // Triggers below 30% health: 29 of 100 gives 0.29 and a backstep. Clearing
                // IsAttacking drops any combo in progress, so the next AttackReady rolls afresh.
                // The true result makes callers stop their remaining work for that call.
                if (Entity.HealthRatio < 0.3f && isFirstBackStep)
                {
                    isFirstBackStep = false;
                    IsAttacking = false;
                    LateChangeState(EnemyStateType.BackStep, false);

                    return true;
                }
                return false;
            }
        }


}
