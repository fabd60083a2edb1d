/*
 * Drives a drill enemy by attaching handlers to the shared state machine's events in Start. While
 * attacking, it destroys any thrown shurikens inside a box in front of it. Two conditions divert
 * it into BackStep: a weak-point change during AttackConfirm or Attack, which takes effect when
 * Attack exits, and the first time health drops below 30% on entering AttackReady. After BackStep
 * it retargets the player and returns to AttackReady.
 */
using System.Collections;
using Enemy.State;
using Enemy.StateMachine;
using FMODUnity;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Enemy
{
    public class EnemySpikeMan : EnemyStateMachine
    {
        /// <summary>
        /// Makes the low-health back step happen once; it is set in the initializer and again in
        /// Start.
        /// </summary>
        private bool isFirstBackStep = true;
        /// <summary>
        /// Records a weak-point change seen during AttackConfirm or Attack so that OnAttackExit can
        /// trigger a back step.
        /// </summary>
        private bool isChangedWeakPoint;
        
        protected override void Start()
        {
            base.Start();
            isFirstBackStep = true;
            
            Dic_States[EnemyStateType.AttackReady].Pattern.EnterEvent += OnAttackReadyEnter;
            
            Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
            Dic_States[EnemyStateType.Attack].Pattern.ExitEvent += OnAttackExit;
            Dic_States[EnemyStateType.Attack].Pattern.LogicEvent += OnAttackLogic;
            
            Dic_States[EnemyStateType.AttackPost].Pattern.EnterEvent += OnAttackPostEnter;
            
            Dic_States[EnemyStateType.BackStep].Pattern.EnterEvent += OnBackStepEnter;
            Dic_States[EnemyStateType.BackStep].Pattern.ExitEvent += OnBackStepExit;

            Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
            Dic_States[EnemyStateType.Chase].Pattern.LogicEvent += OnChaseLogic;
            Dic_States[EnemyStateType.Check].Pattern.LogicEvent += OnCheckLogic;
        }

        protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
        {
            // Weak-point changes in other states are passed to the base class without setting the
            // flag.
            if (CurrentStateType == EnemyStateType.AttackConfirm || CurrentStateType == EnemyStateType.Attack)
            {
                isChangedWeakPoint = true;
            }
            base.OnWeakPointChanged(weakPointInfo);
        }


        private IEnumerator OnChaseEnter(EnemyState enemyState)
        {
            yield return MyWaitForUpdate.Get();
        }

        protected override void OnDamaged(DamageInfo damageInfo)
        {
            base.OnDamaged(damageInfo);

        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);

            base.OnDead(damageInfo);
            Singleton<FmodSfxPool>.Instance.PlaySound("DeadVoice", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.SpikeMan);
            // The object is deactivated right away after the death voice starts, with no fade.
            gameObject.SetActive(false);
        }

        private void OnChaseLogic(EnemyState enemyState)
        {
            
        }

        private void OnCheckLogic(EnemyState enemyState)
        {
            
        }


        private IEnumerator OnAttackEnter(EnemyState enemyState)
        {
            CreateEffect("Eff_Enemy_Drill_Attack", 0, Collision2D.CollisionInfo.faceDir < 0).transform.SetParent(transform);
            ApplyAttackMovement(enemyState);
            yield return MyWaitForUpdate.Get();
        }

        private void OnAttackLogic(EnemyState enemyState)
        {
            // The box offset's x is multiplied by faceDir so the box always sits in front of the
            // enemy. Every collider with a ShurikenObject is destroyed as if it hit a hard wall.
            Collider2D[] hitColliders = Physics2D.OverlapBoxAll(GetColliderCenter() + new Vector3(Profile.ShurikenBlockingPoint.x * Collision2D.CollisionInfo.faceDir, Profile.ShurikenBlockingPoint.y, 0), Profile.ShurikenBlockingRange, 0, VelvaBex.LayerMask.GetLayerMasks.ThrowShuriken);

            foreach (var hitCollider in hitColliders)
            {
                var shurikenObject = hitCollider.GetComponent<ShurikenObject>();

                if (shurikenObject != null)
                {
                    shurikenObject.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
                    
                }
            }
        }

        private void OnAttackExit(EnemyState enemyState)
        {
            // The flag is cleared before the state change, so one weak-point change triggers only
            // one back step.
            if (isChangedWeakPoint)
            {
                isChangedWeakPoint = false;
                
                LateChangeState(EnemyStateType.BackStep);
            }
        }
        private IEnumerator OnAttackPostEnter(EnemyState enemyState)
        {
            IsAttacking = false;
            yield return MyWaitForUpdate.Get();
        }
        
        private IEnumerator OnAttackReadyEnter(EnemyState enemyState)
        {
            // If the back step is taken, the attack sounds and attack info setup are skipped.
            if (CheckBackStep()) yield break;

            var success = Singleton<FmodSfxPool>.Instance.SoundProfile.SpikeMan.TryGetValue("Attack", out EventReference sound);
            Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
            var success2 = Singleton<FmodSfxPool>.Instance.SoundProfile.SpikeMan.TryGetValue("AttackVoice", out EventReference sound2);
            Singleton<FmodSfxPool>.Instance.Borrow(sound2, transform, true).start();

            AttackInfo = Profile.AttackInfoList[0];
            yield return MyWaitForUpdate.Get();
        }
        
        private IEnumerator OnBackStepEnter(EnemyState enemyState)
        {
            var player = Singleton<GameManager>.Instance.PlayerStateMachine;
            var playerPosition = player.transform.position;
            var thisPosition = transform.position;
            // The offset points from the player to this enemy, so Flip gets the sign of that
            // offset.
            var direction = thisPosition - playerPosition;
            
            Flip(direction.x);
            
            yield return MyWaitForUpdate.Get();
            
        }

        private void OnBackStepExit(EnemyState enemyState)
        {
            // Retargets the player before queuing AttackReady. By then isFirstBackStep is false,
            // so CheckBackStep won't send the enemy back into BackStep.
            target = Singleton<GameManager>.Instance.PlayerStateMachine.Entity;
            LateChangeState(EnemyStateType.AttackReady);
        }

        private void ApplyAttackMovement(EnemyState enemyState)
        {
            EnemyMovementInfo info = AttackInfo.AttackMovementInfo;
            if (info != null)
            {
                Debug.Log($"{info}");
                CurveMovement(info.Curve, info.Distance, info.Time);
            }
        }

        private bool CheckBackStep()
        {
            // For example, at a HealthRatio of 0.25 the first call switches to BackStep and
            // returns true, and later calls return false.
            if (Entity.HealthRatio < 0.3f && isFirstBackStep)
            {
                isFirstBackStep = false;
                IsAttacking = false;
                LateChangeState(EnemyStateType.BackStep);
                return true;
            }

            return false;
        }
    }
}
