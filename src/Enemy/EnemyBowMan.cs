/*
 * Drives a bow-wielding enemy on top of the shared enemy state machine by hooking handlers onto
 * the enter, logic and exit events of its states. On entering AttackReady it may alert nearby
 * allies that have no target, then picks a ranged shot (AttackIndex 0) or a close attack
 * (AttackIndex 1), or sometimes flees instead. While aiming a ranged shot it turns a rotation part
 * toward the player in timed steps. The Attack state reads that angle to launch the shot, and
 * AttackPost swings the part back to zero and resets the choice. Weak-point hits cancel the attack
 * and can mark a close attack to turn toward its target on the next Attack entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelvaBex; 
using VelvaBex.Enemy.Animation;
using FMODUnity;
using FMOD.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Enemy.State;
using Enemy.StateMachine;

namespace Enemy
{
    public class EnemyBowMan : EnemyStateMachine
    {
        #region 활 적 전용 요소

        #region  Components

        /// <summary>
        /// Aim pivot: its RotationAngle is stepped toward the player while aiming, read when firing
        /// and driven back to zero after the attack; the states that do not aim turn its holder off
        /// on entry.
        /// </summary>
        [FoldoutGroup("래퍼런스들", "[활 전용 빌트인 정보]")]
        [SerializeField] RotationPart rotationPart; // 적의 회전 구조
        /// <summary>
        /// Its world position becomes the ranged pattern's StartPosition when Attack is entered.
        /// </summary>
        [FoldoutGroup("래퍼런스들", "[활 전용 빌트인 정보]")]
        [SerializeField] GameObject attackPoint;
        #endregion

        #region Variable  
        /// <summary>
        /// When false, AttackReady skips the ally alert scan entirely.
        /// </summary>
        [FoldoutGroup("변수들", "[활 전용 빌트인 정보]")]
        [SerializeField] bool IsCanAlarm = true;
        [FoldoutGroup("래퍼런스들", "[활 전용 빌트인 정보]")]
        [SerializeField] Transform meleeAttackConfirmPos;
        /// <summary>
        /// Frame of the AttackConfirm animation at which a close attack raises meleeAttackFlag; the
        /// check needs an exact frame match.
        /// </summary>
        [FoldoutGroup("변수들", "[활 전용 빌트인 정보]")]
        [SerializeField] int AttackConfirmEffectFrame = 7;

        [FoldoutGroup("래퍼런스들", "[활 전용 빌트인 정보]")]
        [SerializeField] Transform rangeAttackConfirmPos;

        /// <summary>
        /// Percent chance of fleeing when the player is close at AttackReady entry: with 20, rolls
        /// 0 to 19 of 0 to 99 choose RunAway, one entry in five.
        /// </summary>
        [FoldoutGroup("변수들", "[활 전용 빌트인 정보]")]
        [SerializeField] float RunAwayWeight = 20;

        /// <summary>
        /// Seconds left before the next aiming step, shared by AttackReady aiming and the
        /// AttackPost return swing.
        /// </summary>
        float rotationTime;
        /// <summary>
        /// Set by a weak-point hit during a close attack, then consumed and cleared in
        /// OnAttackEnter.
        /// </summary>
        bool isTargetingAttack; // 에임 중에 타겟팅 공격을 하게 하는 조건이 있음. 
        float hitTime;
        float hitTimeRatio;
        /// <summary>
        /// Cleared on Attack entry and set at most once per close attack at the confirm frame.
        /// </summary>
        bool meleeAttackFlag;

        
        EnemyAlarmPattern alarmPattern = new EnemyAlarmPattern();
        bool canAlarm = true;
        
        /// <summary>
        /// Bow draw sound of a ranged attack, kept so that a later close attack can stop it if it
        /// is still playing.
        /// </summary>
        EventInstance pullSound;
        EventInstance attackInst;
        #endregion
        #endregion


        #region State Triggers

        /// <summary>
        /// Dic_States is indexed right after base.Start(), so the states must already exist by
        /// then; each handler is attached to its state's pattern once here.
        /// </summary>
        protected override void Start()
        {
            base.Start();


            Dic_States[EnemyStateType.AttackReady].Pattern.EnterEvent += OnAttackReadyEnter;
            Dic_States[EnemyStateType.AttackReady].Pattern.LogicEvent += OnAttackReadyLogicUpdate;
            Dic_States[EnemyStateType.Attack].Pattern.EnterEvent += OnAttackEnter;
            Dic_States[EnemyStateType.Attack].Pattern.ExitEvent += OnAttackExit;

            Dic_States[EnemyStateType.AttackConfirm].Pattern.EnterEvent += OnAttackConfirmEnter;
            Dic_States[EnemyStateType.AttackConfirm].Pattern.LogicEvent += OnAttackConfirmLogicUpdate;
            Dic_States[EnemyStateType.AttackPost].Pattern.LogicEvent += OnAttackPostLogicUpdate;
            Dic_States[EnemyStateType.AttackPost].Pattern.ExitEvent += OnAttackPostExit;

            Dic_States[EnemyStateType.Check].Pattern.LogicEvent += OnCheckLogic;
            Dic_States[EnemyStateType.Chase].Pattern.EnterEvent += OnChaseEnter;
            Dic_States[EnemyStateType.Idle].Pattern.EnterEvent += OnIdleEnter;
            Dic_States[EnemyStateType.RunAway].Pattern.EnterEvent += OnRunAwayEnter;
            Dic_States[EnemyStateType.Retarget].Pattern.EnterEvent += OnRetargetEnter;
        }


        protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
        {

            // While extra hit time remains, only the base reaction runs and the current state is
            // left as is.
            if (AddHitTime > 0)
            {
                base.OnWeakPointChanged(weakPointInfo);
                return;
            }

            // A weak-point hit during a close attack's ready or confirm phase marks the next
            // Attack entry to turn toward the target first.
            if (!isTargetingAttack)
            {
                if (AttackIndex == 1)
                {
                    if (CurrentStateType == EnemyStateType.AttackReady || CurrentStateType == EnemyStateType.AttackConfirm)
                    {
                        isTargetingAttack = true;
                    }
                }
            }
            // Any hit outside AttackCancel drops the aim and queues AttackCancel; the check keeps
            // a second hit from queuing it again.
            if (CurrentStateType != EnemyStateType.AttackCancel)
            {
                rotationPart.ActivateRotationHolder(false);
                LateChangeState(EnemyStateType.AttackCancel);

            }
            base.OnWeakPointChanged(weakPointInfo);
        }

        IEnumerator OnChaseEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            yield return MyWaitForUpdate.Get();
        }

        void OnCheckLogic(EnemyState enemyState)
        {

        }
        void OnMeleeAttack()
        {

        }

        IEnumerator OnIdleEnter(EnemyState enemyState)
        {

            rotationPart.ActivateRotationHolder(false);

            yield return MyWaitForUpdate.Get();

        }

        void OnAttackExit(EnemyState enemyState)
        {
            IsAttacking = false;
        }

        IEnumerator OnAttackReadyEnter(EnemyState enemyState)
        {

            // The ranged spacing rule runs on every AttackReady entry, before any alert or attack
            // choice.
            Singleton<GameManager>.Instance.EnemyManager.RangedPositioningRule.Execute(Singleton<GameManager>.Instance);

            if (IsCanAlarm)
            {
                List<EnemyStateMachine> enemies = Singleton<GameManager>.Instance.GetEnemies();
                Vector2 currentTilePos = Collision2D.GetGrondTilePoint();
                // An ally is alerted only if it is not this enemy, stands on the same ground tile
                // row, lies horizontally closer than AlarmDistance and has no target yet.
                foreach (EnemyStateMachine enemy in enemies)
                {
                    if (enemy == this)
                        continue;

                    float dis = Mathf.Abs(enemy.Collision2D.GetGrondTilePoint().x - currentTilePos.x);
                    bool isOnSameLine = enemy.Collision2D.GetGrondTilePoint().y == currentTilePos.y;
                    
                    if (dis < Profile.AlarmDistance && isOnSameLine && enemy.Target == null)
                    {
                        // Line of sight between collider centers: a hit on any wall, hard wall or
                        // ground layer blocks the alert for that ally.
                        RaycastHit2D hit = Physics2D.Linecast(GetColliderCenter(), enemy.GetColliderCenter(), VelvaBex.LayerMask.GetLayerMasks.Wall | VelvaBex.LayerMask.GetLayerMasks.HardWall | VelvaBex.LayerMask.GetLayerMasks.Ground | VelvaBex.LayerMask.GetLayerMasks.HardWall);
                        Debug.DrawLine(GetColliderCenter(), enemy.GetColliderCenter(), Color.red, 1);
                        if (!hit)
                        {
                            Singleton<FmodSfxPool>.Instance.PlaySound("Alarm", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.BowMan);
                            // One alarm alerts every ally in sight, so it is raised once.
                            yield return alarmPattern.CheckPattern(this, enemyState);
                            break;
                        }
                    }
                }
            }


            // A close player usually means a close attack; if the flee roll wins, AttackReady ends
            // here without setting AttackInfo, and IsCanRunAway stays false until AttackPost
            // exits.
            if (CheckClosePoint())
            {
                // Both arguments are ints, so the int overload returns 0 to 99.
                float ranVal = UnityEngine.Random.Range(0, 100);
                if (IsCanRunAway && ranVal < RunAwayWeight)
                {
                    IsCanRunAway = false;
                    LateChangeState(EnemyStateType.RunAway);
                    yield break;
                }

                AttackIndex = 1;


            }
            else
            {
                // Also taken when AttackIndex is still 1 on entry, since CheckClosePoint returns
                // false for index 1.
                AttackIndex = 0;

            }
            
            // A ranged attack starts the draw sound; a close attack fades out a draw sound that is
            // still playing and starts its own attack sound.
            switch (AttackIndex)
            {
                case 0:
                    EventReference pull;
                    Singleton<FmodSfxPool>.Instance.SoundProfile.BowMan.TryGetValue("Pull", out pull);
                    pullSound = Singleton<FmodSfxPool>.Instance.Borrow(pull, transform);
                    pullSound.start();
                    break;
                case 1:
                    EventReference shoot;
                    if (pullSound.isValid())
                    {
                        pullSound.getPlaybackState(out var pullState);
                        if (pullState == FMOD.Studio.PLAYBACK_STATE.PLAYING)
                        {
                            Singleton<FmodSfxPool>.Instance.Return(pullSound, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        }
                    }
    
                    Singleton<FmodSfxPool>.Instance.SoundProfile.BowMan.TryGetValue("Attack", out shoot);
                    attackInst = Singleton<FmodSfxPool>.Instance.Borrow(shoot, transform);
                    attackInst.start();
                    break;
            }
            rotationPart.ActivateRotationHolder(false);
            // AttackInfoList is indexed by AttackIndex, so it needs entries at 0 and 1.
            AttackInfo = Profile.AttackInfoList[AttackIndex];

        }

        void OnAttackReadyLogicUpdate(EnemyState enemyState)
        {


            // A ranged aim is cancelled as soon as the player steps inside close range; close
            // attacks skip aiming, and ranged aiming waits for the ready animation to finish.
            if (AttackIndex == 0 && CheckClosePoint())
            {
                rotationPart.ActivateRotationHolder(false);
                LateChangeState(EnemyStateType.AttackCancel);
                return;

            }
            else if (AttackIndex == 1)
            {
                return;
            }
            else if (!CheckAnimationEnd())
            {
                return;
            }

            // Aiming is stepped, not per frame: after each step the handler idles for dt seconds,
            // e.g. RangeRotationFrame 3 at 0.016 s gives a 0.048 s pause and a step of
            // RangeLerpAngleSpeed times 0.048 degrees.
            if (rotationTime > 0)
            {
                rotationTime -= Time.deltaTime;

                return;
            }


            float dt = Profile.RangeRotationFrame * Time.deltaTime;
            rotationTime = dt;

            Vector3 dir = Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.GetCenter() - Collision2D.GetCenter();
            // Multiplying x by faceDir gives the angle relative to facing: facing right with the
            // player straight behind, atan2(0, -1) is 180, so an absolute angle above 90 means the
            // player is behind.
            float angle = Mathf.Atan2(dir.y, dir.x * Collision2D.CollisionInfo.faceDir) * Mathf.Rad2Deg;

            if (Mathf.Abs(angle) > 90)
            {
                // Player behind: the aim swings toward it, and Flip is called only once the aim
                // itself passes 90 degrees.
                float rotAngle = Mathf.MoveTowardsAngle(rotationPart.RotationAngle, angle, Profile.RangeLerpAngleSpeed * dt);

                rotationPart.SetRotation(rotAngle);

                if (Mathf.Abs(rotationPart.RotationAngle) > 90)
                {
                    Flip(dir.x);
                }
            }
            else
            {
                // Player in front: the angle is recomputed after Flip because it depends on
                // faceDir.
                Flip(dir.x);
                angle = Mathf.Atan2(dir.y, dir.x * Collision2D.CollisionInfo.faceDir) * Mathf.Rad2Deg;

                float rotAngle = Mathf.MoveTowardsAngle(rotationPart.RotationAngle, angle, Profile.RangeLerpAngleSpeed * dt);

                rotationPart.SetRotation(rotAngle);
            }

            rotationPart.ActivateRotationHolder(true);

        }
        IEnumerator OnAttackConfirmEnter(EnemyState arg)
        {
            yield break;
        }
        void OnAttackConfirmLogicUpdate(EnemyState enemyState)
        {

            // Only close attacks use the frame flag, and the flag guard keeps it from being raised
            // twice.
            if (AttackIndex == 1)
            {
                if (GetCurrentAnimationFrame() == AttackConfirmEffectFrame && !meleeAttackFlag)
                {
                    meleeAttackFlag = true;
                }
            }


        }

        IEnumerator OnAttackEnter(EnemyState enemyState)
        {
            meleeAttackFlag = false;

            AttackState attackState = GetState<AttackState>(EnemyStateType.Attack);
            Animator.SetFloat(GetAnimationParameter.Angle, rotationPart.DeltaRotationAngle);

            EnemyRangePattern pattern = attackState.Pattern as EnemyRangePattern;
            if (pattern != null)
            {
                pattern.StartPosition = attackPoint.transform.position;
                // The local aim is mirrored into a world angle when facing left: an aim of 30
                // degrees becomes 150.
                pattern.AttackAngle = Collision2D.CollisionInfo.faceDir < 0 ? 180f - rotationPart.RotationAngle : rotationPart.RotationAngle;
                EventReference shoot;
                Singleton<FmodSfxPool>.Instance.SoundProfile.BowMan.TryGetValue("Shoot", out shoot);
                Singleton<FmodSfxPool>.Instance.Borrow(shoot, transform).start();
            }
            rotationPart.ActivateRotationHolder(false);

            // Turning toward the target plays FlipStart and waits for it, flips, then plays
            // FlipEnd and waits again before the attack movement starts; clearing the flag makes
            // this apply once.
            if (isTargetingAttack)
            {
                float dirX = Mathf.Sign(Target.transform.position.x - transform.position.x);
                if (dirX != Collision2D.CollisionInfo.faceDir)
                {
                    ChangeAnimation(GetAnimationParameter.FlipStart, false);
                    yield return enemyState.CheckAnimationEnd();

                    Flip(dirX);
                    ChangeAnimation(GetAnimationParameter.FlipEnd, false);
                    yield return enemyState.CheckAnimationEnd();
                }
                isTargetingAttack = false;
            }



            ApplyAttackMovement();

        }

        IEnumerator OnRunAwayEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);

            yield return MyWaitForUpdate.Get();
        }

        #region MovementLogic

        void ApplyAttackMovement()
        {
            // Attacks without movement info stay in place.
            EnemyMovementInfo info = AttackInfo.AttackMovementInfo;
            if (info != null)
            {
                CurveMovement(info.Curve, info.Distance, info.Time);
                return;
            }
        }

        #endregion

        void OnAttackPostLogicUpdate(EnemyState enemyState)
        {
            // Returns the aim to zero at twice the aiming speed with the same stepped timing;
            // IsAnimationDelay holds while the angle is off zero and clears once MoveTowardsAngle
            // lands exactly on 0.
            if (rotationPart.RotationAngle != 0)
            {
                if (rotationTime > 0)
                {
                    rotationTime -= Time.deltaTime;
                    return;
                }
                else
                {
                    float dt = Profile.RangeRotationFrame * Time.deltaTime;
                    rotationTime = dt;
                    IsAnimationDelay = true;
                    float rotAngle = Mathf.MoveTowardsAngle(rotationPart.RotationAngle, 0, Profile.RangeLerpAngleSpeed * 2 * dt);
                    rotationPart.ActivateRotationHolder(true);

                    rotationPart.SetRotation(rotAngle);
                    return;
                }


            }
            else
            {
                IsAnimationDelay = false;
            }
        }

        /// <summary>
        /// Resets the attack choice and allows fleeing again for the next AttackReady entry.
        /// </summary>
        void OnAttackPostExit(EnemyState enemyState)
        {
            AttackIndex = 0;
            IsCanRunAway = true;
            rotationPart.ActivateRotationHolder(false);
        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            // Sounds are stopped and the death voice started before the base death logic runs and
            // the object is deactivated.
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            Singleton<FmodSfxPool>.Instance.PlaySound("DeadVoice", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.BowMan, false, false);
            
            base.OnDead(damageInfo);
            rotationPart.ActivateRotationHolder(false);
            gameObject.SetActive(false);
        }
        
        IEnumerator OnRetargetEnter(EnemyState enemyState)
        {
            rotationPart.ActivateRotationHolder(false);
            yield break;
        }
        


        #endregion


        #region Check Condition
        /// <summary>
        /// True only when AttackIndex is not 1 and a Player layer collider overlaps the circle of
        /// radius RangeCloseDistance around the collider center.
        /// </summary>
        bool CheckClosePoint()
        {
            if (AttackIndex != 1)
            {
                if (Physics2D.OverlapCircle(Collision2D.GetCenter(), Profile.RangeCloseDistance, VelvaBex.LayerMask.GetLayerMasks.Player))
                {
                    return true;
                }
            }
            return false;

        }
        #endregion



    }
}
