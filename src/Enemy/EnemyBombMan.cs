/*
 * Drives a self-destructing enemy on top of the shared enemy state machine. Start hooks its
 * handlers into the chase, attack-confirm, attack and check patterns. Entering attack range or
 * being hit on a weak point arms the bomb through ExplosionReady, which sets a deadline in
 * attackTimeBuffer, turns on the glow and starts a timing coroutine whose handle marks the armed
 * state. When the deadline passes, or once the enemy has been targeted, it moves to AttackConfirm.
 * The Attack state then damages what is around it and damages itself by its own maximum health,
 * while leaving range while armed disarms it.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.LayerMask;
using Enemy.State;
using Enemy.StateMachine;
using FMOD.Studio;
using UnityEngine;
using static VelvaBex.LayerMask.GetLayerMasks;

namespace Enemy
{
    public class EnemyBombMan : EnemyStateMachine
    {
        /// <summary>
        /// Holds at most four overlaps per explosion, so any further colliders in the box are not
        /// hit.
        /// </summary>
        private readonly Collider2D[] hitColliderBuffers = new Collider2D[4];

        /// <summary>
        /// Non-null means the bomb is armed. It stays set after the coroutine finishes, so arming
        /// happens once until OnChaseAttackRangeOut clears it.
        /// </summary>
        private Coroutine attackCoroutine;
        /// <summary>
        /// Absolute Time.time deadline for the fuse, pulled earlier while the player stays in
        /// range.
        /// </summary>
        private float attackTimeBuffer;
        /// <summary>
        /// Set only by a weak-point hit and cleared nowhere in this class, so later fuses are
        /// shortened and the deadline wait is skipped.
        /// </summary>
        private bool isTargeted;
        private EventInstance readyInstance;
        private EventInstance legInstance;

        protected override void Start()
        {
            base.Start();

            AttackInfo = Profile.AttackInfoList[0];
            var enemyChasePattern = new EnemyEventChasePattern();
            // The door check inside the chase pattern can trigger the explosion directly, without
            // passing through AttackConfirm.
            enemyChasePattern.CheckDoorPattern.AttackEvent += OnAttackEnter;
            enemyChasePattern.OnAttackRangeIn += OnChaseAttackRangeIn;
            enemyChasePattern.OnAttackRangeOut += OnChaseAttackRangeOut;
            enemyChasePattern.IsStop = false;
            Dic_States[EnemyStateType.Chase].Pattern = enemyChasePattern;
            Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
            Dic_States[EnemyStateType.Chase].Pattern.LogicEvent += OnChaseLogic;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.EnterEvent += OnAttackConfirmEnter;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.LogicEvent += OnAttackConfirmLogic;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.ExitEvent += OnAttackConfirmExit;
            Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
            Dic_States[EnemyStateType.Check].Pattern.LogicEvent += OnCheckLogic;
            if (Dic_States[EnemyStateType.Check].Pattern is EnemyPatrolPattern enemyPatrolPattern)
            {
                enemyPatrolPattern.IsStop = false;
            }
        }

        private void OnChaseLogic(EnemyState obj)
        {
            PlayChaseSound();
        }

        private void OnCheckLogic(EnemyState arg0)
        {
            PlayChaseSound();
        }

        protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
        {
            base.OnWeakPointChanged(weakPointInfo);
            if (enemyCharacterType == e_EnemyCharacterType.NonAction)
            {
                return;
            }

            isTargeted = true;
            AttackInfo = Profile.AttackInfoList[0];
            target = Singleton<GameManager>.Instance.PlayerStateMachine.Entity;
            LateChangeState(EnemyStateType.AttackConfirm);
        }

        protected override void OnDamaged(DamageInfo _damageInfo)
        {
            base.OnDamaged(_damageInfo);
        }

        private void OnChaseAttackRangeOut(EnemyState enemyState)
        {
            if (attackCoroutine == null)
            {
                return;
            }

            StopAllCoroutines();
            attackCoroutine = null;
            GFX.material.SetFloat("_HitEffectGlow", 0f);
        }

        private void OnChaseAttackRangeIn(EnemyState enemyState)
        {
            PlayChaseSound();
            if (attackCoroutine == null)
            {
                ExplosionReady();
            }

            // Example: with AttackConfirmTime 2, speed 1 and scale 1 the deadline starts 2 s
            // ahead. Each call also pulls it back by deltaTime, so if this runs every frame the
            // state change comes after about 1 s.
            if (Time.time >= attackTimeBuffer || isTargeted)
            {
                LateChangeState(EnemyStateType.AttackConfirm);
                return;
            }

            attackTimeBuffer -= Time.deltaTime * MovementSpeed;
        }

        private IEnumerator OnChaseEnter(EnemyState enemyState)
        {
            Singleton<FmodSfxPool>.Instance.PlaySound("PatrolVoice", transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.BombMan, true
            );
            yield break;
        }

        /// <summary>
        /// Example: AttackConfirmTime 1.5 at MovementSpeed 2 gives 0.75 s, or 0.525 s once
        /// targeted, and a MovementSpeed of zero makes it infinite. Only the deadline is multiplied
        /// by the profile's AttackConfirmTimeScale; the coroutine waits the unscaled time.
        /// </summary>
        private void ExplosionReady()
        {
            // awake up bomb
            float attackConfirmTime = AttackInfo.AttackCheckInfo.AttackConfirmTime * (1f / MovementSpeed) *
                                      (isTargeted ? 0.7f : 1);
            attackTimeBuffer = Time.time + attackConfirmTime * Profile.AttackConfirmTimeScale;
            material.SetFloat("_HitEffectGlow", 1);
            Singleton<FmodSfxPool>.Instance.PlaySound("ExplosionReady", transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.BombMan, true
            );
            Singleton<FmodSfxPool>.Instance.PlaySound("ExplosionReadyLeg", transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.BombMan, true
            );
            attackCoroutine = StartCoroutine(WaitForAttackConfirmTime(attackConfirmTime));
        }

        /// <summary>
        /// Only counts time down and does nothing at the end. Its handle in attackCoroutine is what
        /// the rest of the class checks.
        /// </summary>
        private IEnumerator WaitForAttackConfirmTime(float attackConfirmTime)
        {
            float timer = 0;
            while (timer < attackConfirmTime)
            {
                timer += Time.deltaTime;
                yield return null;
            }
        }

        private IEnumerator OnAttackConfirmEnter(EnemyState enemyState)
        {
            if (attackCoroutine == null)
            {
                ExplosionReady();
            }

            // Faces the player by the sign of the horizontal offset between the two collider
            // centres.
            Flip((Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.GetCenter() - Collision2D.GetCenter())
                .x);
            yield return MyWaitForUpdate.Get();
        }

        private IEnumerator OnAttackEnter(EnemyState enemyState)
        {
            Entity.BuffComponent.ResetBuff();
            CreateEffect("Eff_Enemy_BamBoom_Explosion");
            // Unrotated box of AttackRange size centred on this enemy, tested against the player
            // and interactive-wall layers only.
            int hitCount = Physics2D.OverlapBoxNonAlloc(
                    Collision2D.GetCenter(),
                    AttackInfo.AttackCheckInfo.AttackRange,
                    0,
                    hitColliderBuffers,
                    GetLayerMasks.Player | GetLayerMasks.InteractiveWall
                );
            // The range slice copies just the filled part of the buffer into a new array, leaving
            // stale entries past hitCount unread.
            if (hitCount > 0)
                foreach (var hitCollider in hitColliderBuffers[..hitCount])
                {
                    if (hitCollider == null)
                        continue;
                    if (hitCollider.gameObject.layer == GetLayer.Player)
                        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.RequestDamage(
                            new DamageInfo
                            {
                                Amount = 1,
                                Source = Entity
                            }
                        );
                    // enemy cant break enemyhiddenwall
                    if (hitCollider.gameObject.layer == GetLayer.InteractiveWall)
                        Singleton<GameManager>.Instance.GetEntity(hitCollider.transform).RequestDamage(
                            100,
                            Entity
                        );
                }

            // After the hits are dealt, applies damage equal to its own maximum health to itself.
            Entity.RequestDamage(
                new DamageInfo
                {
                    Amount = Profile.f_maximumHealth,
                    Source = Entity
                }
            );
            Singleton<FmodSfxPool>.Instance.PlaySound("Explosion", transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.BombMan, true
            );
            yield return MyWaitForUpdate.Get();
        }

        private void OnAttackConfirmLogic(EnemyState enemyState)
        {
        }

        private void OnAttackConfirmExit(EnemyState enemyState)
        {
        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            // Stops the sounds attached to this transform at once, before the coroutines are
            // stopped and the object is deactivated.
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(
                transform, STOP_MODE.IMMEDIATE
            );
            base.OnDead(damageInfo);
            StopAllCoroutines();
            GFX.material.SetFloat("_HitEffectBlend", 0f);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called on every chase and check logic event and on every range-in call, so PlayLoopSound
        /// receives repeated requests.
        /// </summary>
        private void PlayChaseSound()
        {
            
        // If the profile has no Chase entry, sound keeps its default value and is still passed on.
        Singleton<FmodSfxPool>.Instance.SoundProfile.BombMan.TryGetValue("Chase", out var sound);
            Singleton<FmodSfxPool>.Instance.PlayLoopSound(
                Animator, new List<float> { 4, 11 }, sound, transform
            );
        }
    }
}
