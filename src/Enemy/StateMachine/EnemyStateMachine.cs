/*
 * Drives an enemy's physics, facing, hit reactions, death and outline effects on top of the
 * generic state machine. Each LateUpdate moves the body in one of two modes: ordinary velocity
 * with gravity, or a timed curve dash used both for attack lunges and for knockback. Both go
 * through Collision2D.Move. Damage, weak-point hits and stuns turn a Neutral enemy Wild and flash
 * the hit shader. Depending on the attack, they also play sounds, spread oil, knock the enemy back
 * or force the Hit state. Death rewards the player, moves the enemy to the Dead layer and stops
 * its coroutines; Respawn restores the Enemy layer. Lifecycle order matters: Awake caches the
 * material and initializes the entity and collision before the base, OnEnable and OnDisable pair
 * the weak-point listeners, and Start fixes the leash point and facing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using VelvaBex;
using Enemy.State;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using LayerMask = VelvaBex.LayerMask;

namespace Enemy.StateMachine
{
    public abstract class EnemyStateMachine : global::StateMachine<EnemyStateType,
        Enemy.State.EnemyState, EnemyStateMachine, EnemyInGameEntity, EnemyCollision>
    {
        private List<Enemy.State.EnemyState> checkGizmosStates = new();
        [FoldoutGroup("변수들", "[빌트인 정보]"), SerializeField]
        protected e_EnemyCharacterType enemyCharacterType; // 적의 성향
        [FoldoutGroup("변수들", "[빌트인 정보]"), SerializeField]
        protected int scoutDistance; // 정찰을 할지 체크하는 변수;
        [FoldoutGroup("변수들", "[빌트인 정보]"), SerializeField]
        protected bool isScout;
        [FoldoutGroup("변수들", "[빌트인 정보]")]
        public bool IsCanRunAway = true;
        [FoldoutGroup("변수들", "[빌트인 정보]")]
        public bool IsSpawned = true;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]"), SerializeField]
        public GameObject GFXObject;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]"), SerializeField]
        public SpriteRenderer GFX;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]"), SerializeField]
        private EnemyProfile enemyProfile;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]"), SerializeField]
        public CommonEnemyProfile commonEnemyProfile;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]")]
        public string DeadParticleName;
        [FoldoutGroup("래퍼런스", "[빌트인 정보]")]
        public List<SpriteRenderer> otherRenderers;
        protected InGameEntity target;
        private e_EnemyCharacterType InitCharacterType;
        protected Vector2 velocity;
        private Vector3 dashStartPos;
        private Vector3 dashTargetPos;
        private AnimationCurve dashMoveCurve;
        protected List<EventInstance> instances = new List<EventInstance>();
        public InGameEntity Target => target;
        /// <summary>
        /// Captured once in Start from the ground tile under the enemy; states clamp targets around
        /// its x with CheckLeashBackPoint.
        /// </summary>
        public Vector3 LeashPoint { get; private set; }
        /// <summary>
        /// Added to velocity.y every non-curve frame, scaled by deltaTime and MovementSpeed.
        /// </summary>
        public float Gravity { get; set; } = -20f;
        public Vector2 MoveDirection { get; protected set; }
        /// <summary>
        /// While true, LateUpdate follows the dash curve and ignores velocity and gravity. It is
        /// set by either CurveMovement overload and cleared when the dash completes or by
        /// ResetPhysics.
        /// </summary>
        public bool IsCurveMovement { get; private set; }
        public bool IsRepeated { get; set; } = false;
        public event Action<EnemyStateMachine> OnActivated;
        public Material material { get; private set; }
        public int MoveX { get; protected set; }
        public EnemyAttackInfo AttackInfo { get; set; }
        public int AttackIndex { get; set; }
        public int ComboAttackIndex { get; set; }
        public bool IsAttacking { get; set; }
        /// <summary>
        /// Acts as a stun lock: StunEnemy does nothing while this is above zero.
        /// </summary>
        public float AddHitTime { get; set; }
        // 기즈모 확인용 bool 값
        public bool IsCheckGizmos { get; set; } // 해당 라우팅으로 들어왔는지 확인하는 값
        public EnemyProfile Profile => enemyProfile;
        public e_EnemyCharacterType CharacterType
        {
            get => enemyCharacterType;
            set => enemyCharacterType = value;
        } // 적 성격 (중립, 와일드)

        public bool IsScout => isScout;
        public int ScoutDistance => scoutDistance;
        protected override EnemyStateType StartStateTypeType
        {
            get
            {
                // Scout enemies begin in the Check state, all others in Idle.
                return IsScout ? EnemyStateType.Check : EnemyStateType.Idle;
            }
        }
        
        Coroutine CurrencyCoroutine { get; set; }
        public virtual void Initialize()
        {
            // Runs from Awake before base.Awake, so time scaling, buff updates, the entity and
            // collision are set up before the base machine starts.
            GameManager.Instance.TimeManager.SubscribeTimeObject(transform, this, true);
            Entity.BuffComponent.onBuffChanged.AddListener(OnBuffChanged);
            Entity.Initialize(this);
            Collision2D.Initialize();
        }
        protected override void OnBeforeStateInitialize(Enemy.State.EnemyState state)
        {
            base.OnBeforeStateInitialize(state);
            // Every state receives this machine's profile before its own initialization.
            state.Profile = enemyProfile;
        }
        protected override void Awake()
        {
            MovementSpeed = 1f;
            // Reading SpriteRenderer.material gives this renderer its own material instance, so
            // hit flashes on it do not leak to other enemies.
            material = GFX.material;
            InitCharacterType = CharacterType;
            Initialize();
            base.Awake();
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            if (GameManager.Instance != null)
                GameManager.Instance.CustomCoroutineManager.Add(Runner);
            OnActivated?.Invoke(this);
            // Resets to the first attack on each enable, so the profile's AttackInfoList must hold
            // at least one entry.
            AttackInfo = Profile.AttackInfoList[0];
            // These subscriptions are undone in OnDisable, so a pooled enemy that is enabled again
            // does not stack duplicate handlers.
            Entity.EnemyWeakPointComponent.OnWeakPointChanged.AddListener(OnWeakPointChanged);
            Entity.EnemyWeakPointComponent.OnWeakPointRanged.AddListener(WeakRangeOutline);
            Entity.OnSelected += WeaknessOutline;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (GameManager.Instance != null)
                GameManager.Instance.CustomCoroutineManager.Remove(Runner);
            Entity.EnemyWeakPointComponent.OnWeakPointChanged.RemoveListener(OnWeakPointChanged);
            Entity.EnemyWeakPointComponent.OnWeakPointRanged.RemoveListener(WeakRangeOutline);
            Entity.OnSelected -= WeaknessOutline;
        }

        protected virtual void Start()
        {
            base.Start();
            LeashPoint = Collision2D.GetGrondTilePoint();
            // Normalizes the root scale to positive, then passes the original sign as the facing
            // direction. An enemy placed with negative scale therefore starts facing left, with
            // only GFXObject mirrored.
            float beforeFlip = transform.localScale.x;
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            Flip(beforeFlip);
            foreach (SpriteRenderer render in otherRenderers)
            {
                // Each extra renderer gets its own material copy, so the outline, hit and hologram
                // edits below affect only this enemy.
                render.material = new Material(render.sharedMaterial);
            }
        }

        protected void Update()
        {
            Entity.EnemyWeakPointComponent.Update(Entity);
            Collision2D.UpdateCollision(MovementSpeed);
        }

        private void LateUpdate()
        {
            // While paused or time-stopped, the step is zero, and the inverse velocity conversion
            // below would divide by it.
            if (Time.timeScale <= 0 || MovementSpeed * TimeScale <= 0)
                return;
            if (!IsCurveMovement)
            {
                CalculatedMovement();
                // The requested displacement is velocity times the step, and whatever Move returns
                // is divided by the same step to get back a velocity. Example: velocity.y -10,
                // deltaTime 0.02, both speeds 1 gives a request of -0.2; a returned -0.05 leaves
                // velocity.y at -2.5 for the next gravity step.
                velocity = Collision2D.Move(velocity * Time.deltaTime * MovementSpeed * TimeScale) * (1f / (Time.deltaTime * MovementSpeed * TimeScale));
                CheckFlip();
            }
            else
            {
                CalculatCurveMovement();
            }
        }
        
        private void CalculatedMovement()
        {
            // x축 움직임 계산
            velocity.x = MoveDirection.x * Collision2D.TargetMoveSpeed * MovementControlScale;
            // 중력 계산
            velocity.y += Gravity * Time.deltaTime * MovementSpeed;
        }
        
        public void SetMoveX(int x)
        {
            // Direction is purely horizontal, with x of -1, 0 or 1 as callers pass it.
            MoveX = x;
            MoveDirection = new Vector2(MoveX, 0);
        }

        public void SetTargetMoveSpeed(float speed)
        {
            Collision2D.SetTargetMoveSpeed(speed);
        }
        private void CalculatCurveMovement()
        {
            if (IsCurveMovement)
            {
                // When progress reaches 1, the enemy is moved straight onto the target and dash
                // mode ends, so rounding in the last frame cannot leave it short.
                if (Collision2D.DashRadio >= 1)
                {
                    Vector3 dir = dashTargetPos - Collision2D.GetCenter();
                    velocity = Collision2D.Move(dir);
                    Collision2D.ResetDash();
                    IsCurveMovement = false;
                    return;
                }
                float x = dashMoveCurve.Evaluate(Collision2D.DashRadio);
                // The curve maps dash progress to a fraction of the path, and the move is the gap
                // between that point and the current center. Example: start x 0, target x 4, curve
                // value 0.5 and center x 1.5 gives a move of 0.5.
                Vector3 curve = Vector3.Lerp(dashStartPos, dashTargetPos, x) - Collision2D.GetCenter();
                velocity = Collision2D.Move(curve);
                Vector3 stickValue = Collision2D.StickToGround(Collision2D.maxStepHeight);
                // The ground-snap offset shifts both endpoints, so the rest of the dash follows
                // slopes instead of pulling back to the original height.
                dashStartPos += stickValue;
                dashTargetPos += stickValue;
            }
        }
        
        /// <summary>
        /// Used on death and respawn: clears motion, re-enables collision and cancels any dash in
        /// progress.
        /// </summary>
        public void ResetPhysics()
        {
            velocity = Vector3.zero;
            MoveDirection = Vector2.zero;
            Collision2D.enabled = true;
            IsCurveMovement = false;
        }

        public void CurveMovement(AnimationCurve curve, float dashDistance, float time)
        {
            // Dashes along the current facing, from the transform position rather than the
            // collider center.
            Vector3 direction = (Collision2D.CollisionInfo.faceDir == 1 ? Vector3.right : Vector3.left);
            dashMoveCurve = curve;
            dashStartPos = transform.position;
            dashTargetPos = direction * dashDistance + transform.position;
            IsCurveMovement = true;
            // Zeroing velocity makes gravity start fresh once the dash ends.
            velocity = Vector2.zero;
            
            Collision2D.Dash(time);
        }

        public void CurveMovement(AnimationCurve curve, float dashDistance, float time, Vector3 direction)
        {
            // A zero distance returns before any state changes, so a dash already in progress
            // continues.
            if (dashDistance == 0)
                return;
            Vector3 dir = direction;
            dashMoveCurve = curve;
            dashStartPos = Collision2D.GetCenter();
            // The direction's magnitude scales the distance, so knockback with DirectionX 2 and
            // Power 3 targets 6 units away.
            dashTargetPos = dir * dashDistance + Collision2D.GetCenter();
            IsCurveMovement = true;
            velocity = Vector2.zero;
            
            Collision2D.Dash(time);
        }
        
        // 아웃라인 페이드
        public void WeaknessOutline(bool doFade)
        {
            // Selection forces a full outline. Otherwise the outline drops to the in-range level
            // of 0.4 if the player was last in range, or to 0.
            float value = doFade ? 1 : (Entity.EnemyWeakPointComponent.PreviousContactInRangePlayer ? 0.4f : 0f);
            if (otherRenderers != null && otherRenderers.Count > 0)
            {
                foreach (SpriteRenderer render in otherRenderers)
                {
                    // DOTween animates the shader float to the value over OutLineSpeed seconds.
                    render.material.DOFloat(value, "_OutlineAlpha", commonEnemyProfile.OutLineSpeed);
                }
            }
        }
        
        public void WeakRangeOutline(bool doFade)
        {
            float value = doFade ? 0.4f : 0f;
            if (otherRenderers != null && otherRenderers.Count > 0)
            {
                foreach (SpriteRenderer render in otherRenderers)
                {
                    render.material.DOFloat(value, "_OutlineAlpha", commonEnemyProfile.OutLineSpeed);
                }
            }
        }

        /// <summary>
        /// Mathf.Sign returns 1 for zero, so this is always 1 or -1.
        /// </summary>
        public float GetGFXDirection() => Mathf.Sign(GFXObject.transform.lossyScale.x);
        /// <summary>
        /// The attack point's x is mirrored by the sprite's world facing. Example: AttackPoint
        /// (1.5, 0.5) while facing left gives center + (-1.5, 0.5).
        /// </summary>
        public Vector3 GetAttackOffsetPoint() => Collision2D.GetCenter() + new Vector3(AttackInfo.AttackCheckInfo.AttackPoint.x * GetGFXDirection(),AttackInfo.AttackCheckInfo.AttackPoint.y);
        public void ExcuteMovement()
        {
            // Path-following only steers while grounded; in the air horizontal input is cleared.
            if (Collision2D.CollisionInfo.below)
            {
                float moveX = NextPathGridPos.x - Collision2D.RayOrigins.bottomCenter.x;
                // A half-unit dead zone stops the enemy from jittering around a grid cell.
                // Example: next x 3.2 and foot x 3.0 give 0.2, so it stops.
                if (Mathf.Abs(moveX) >= 0.5f)
                {
                    SetMoveX(moveX > 0 ? 1 : -1);
                }
                else
                {
                    SetMoveX(0);
                }
            }
            else
            {
                SetMoveX(0);
            }
        }
        
        public virtual void Flip(float dirX)
        {
            Collision2D.Flip(dirX);
            CheckFlip();
        }
        
        public virtual void Flip(bool isFlip)
        {
            Collision2D.Flip(isFlip ? -1 : 1);
            CheckFlip();
        }
       public virtual void Flip()
        {
            // Reverses the current facing.
            Collision2D.Flip(-Collision2D.CollisionInfo.faceDir);
            CheckFlip();
        }

        public virtual void CheckFlip()
        {
            Vector3 lossyScale = GFXObject.transform.localScale;
            // Keeps the graphic's x magnitude and takes its sign from the collision facing, so the
            // sprite always matches faceDir.
            lossyScale.x = Mathf.Abs(lossyScale.x) * Collision2D.CollisionInfo.faceDir;
            GFXObject.transform.localScale = lossyScale;
        }

        public void SetTarget(InGameEntity inGameEntity)
        {
            // 현재 타겟과 넘어온 Entity가 똑같은 경우는 return
            if (target == inGameEntity) return;
            target = inGameEntity;
        }

        /// <summary>
        /// Any damage turns a Neutral enemy Wild.
        /// </summary>
        protected override void OnDamaged(DamageInfo damageInfo)
        {
            base.OnDamaged(damageInfo);
            if (CharacterType == e_EnemyCharacterType.Neutral)
            {
                enemyCharacterType = e_EnemyCharacterType.Wild;
            }

            if (damageInfo.AttackType == AttackType.ShurikenDashAttack)
            {
                // Only an enemy carrying weak-point stacks reacts. The camera shake scales with
                // the stack count, counts 1 to 3 pick a matching sound, and any other count plays
                // nothing. All stacks are cleared afterwards.
                if (Entity.EnemyWeakPointComponent.WeakPoint > 0)
                {
                    //카메라 쉐이크
                    Singleton<CameraShakeManager>.Instance.ShurikenStackCameraShake(Entity.EnemyWeakPointComponent.WeakPoint);

                    //샤운드
                    switch (Entity.EnemyWeakPointComponent.WeakPoint)
                    {
                        case 1:
                            Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("StackHit1", out EventReference stackHit1);
                            Singleton<FmodSfxPool>.Instance.Borrow(stackHit1, transform).start();
                            break;
                        case 2:
                            Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("StackHit2", out EventReference stackHit2);
                            Singleton<FmodSfxPool>.Instance.Borrow(stackHit2, transform).start();
                            break;
                        case 3:
                            Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("StackHit3", out EventReference stackHit3);
                            Singleton<FmodSfxPool>.Instance.Borrow(stackHit3, transform).start();
                            break;

                    }

                    Entity.EnemyWeakPointComponent.ResetWeakPoint();
                }
            }
            else if (damageInfo.AttackType == AttackType.CommonAttack || damageInfo.AttackType == AttackType.StrongAttack)
            {
                // Knockback is purely horizontal. DirectionX carries both side and scale, and a
                // missing KnockbackInfo yields zero.
                Vector3 direction = Vector3.right * (damageInfo.KnockbackInfo?.DirectionX ?? 0f);
                GameManager.Instance.ObjectPoolingManager.OilPaintPoolingManager.SpreadOil(OilType.Hit, transform.position, this);
                Vector3 playerPosition = GameManager.Instance.PathFindingManager.Player.transform.position;
                // The hit effect is oriented by whether the player stands to the right of the
                // enemy.
                CreateEffect("Eff_AttackHit", 0f, playerPosition.x > transform.position.x, true);
                // Invincible enemies, enemies without the knockback flag, and hits that carry no
                // knockback (a spike, stun damage) get the effects but are not moved.
                if (!Entity.IsInvincible && Entity.IsKnockBack && damageInfo.KnockbackInfo != null)
                {
                    CurveMovement(damageInfo.KnockbackInfo.Curve, damageInfo.KnockbackInfo.Power, damageInfo.KnockbackInfo.Duration, direction);
                }
            }

            // Attack types not listed below keep zero, so the flash is cleared immediately.
            float brightness = 0f;
            float effectTime = 0f;
            switch (damageInfo.AttackType)
            {
                case AttackType.CommonAttack:
                    brightness = commonEnemyProfile.AttackHitEffectBrightness;
                    effectTime = commonEnemyProfile.AttackHitEffectTime;
                    // 사운드 : 근접 공격으로 피격 시 공통 
                    // 원격 병사는 제외
                    if( !(this is EnemyRifleMan))
                    {
                        Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("Hit", out EventReference hit);
                        Singleton<FmodSfxPool>.Instance.Borrow(hit, this.transform).start();
                    }
                    break;
                case AttackType.ShurikenDash:
                    brightness = commonEnemyProfile.ShurikenDashHitEffectBrightness;
                    effectTime = commonEnemyProfile.ShurikenDashHitEffectTime;
                    GameManager.Instance.ObjectPoolingManager.OilPaintPoolingManager.SpreadOil(OilType.Shuriken, transform.position, this);

                    break;
                case AttackType.ShurikenStuck:
                    brightness = commonEnemyProfile.ShurikenStuckEffectBrightness;
                    effectTime = commonEnemyProfile.ShurikenStuckEffectTime;
                    break;
                case AttackType.StrongAttack:
                    brightness = commonEnemyProfile.AttackHitEffectBrightness;
                    effectTime = commonEnemyProfile.AttackHitEffectTime;
                    // 사운드 : 강공격으로 피격 시 공통
                    Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("Hit", out EventReference strongHit);
                    Singleton<FmodSfxPool>.Instance.Borrow(strongHit, this.transform, true).start();
                    break;
            }
            DoHitMaterialRuntime(brightness, effectTime);
        }

        public Tween DoHitMaterialRuntime(float bright, float time)
        {
            material.SetFloat("_HitEffectBlend", bright);
            if (otherRenderers != null)
            {
                foreach (SpriteRenderer render in otherRenderers)
                {
                    render.material.SetFloat("_HitEffectBlend",bright);
                }
            }
            // The reset is scheduled with ignoreTimeScale and SetUpdate(true), so the flash ends
            // in real time even during pause or time-stop. The returned tween lets callers cancel
            // it.
            return DOVirtual.DelayedCall(time, () =>
            {
                material.SetFloat("_HitEffectBlend", 0);
                if (otherRenderers != null)
                {
                    foreach (SpriteRenderer render in otherRenderers)
                    {
                        render.material.SetFloat("_HitEffectBlend", 0);
                    }
                }
            }, ignoreTimeScale:true).SetUpdate(true);
        }

        protected override void OnDead(DamageInfo damageInfo)
        {
            base.OnDead(damageInfo);
            Animator.speed = 1f;
            if (damageInfo.Source is PlayerInGameEntity)
            {
                var player = GameManager.Instance.PlayerStateMachine;
                player.StaminaChangeEffectRoutine();
                int currentLevel = player.Entity.BuffComponent.BuffInfo.MoveSpeedLevel;

                // The highest usable buff level is limited by the shorter of the speed and
                // duration arrays. Example: 4 speeds and 3 durations give a max index of 2, so
                // level 1 rises to 2 and level 2 stays at 2.
                int maxIndex = Mathf.Min(
                    player.combatProfile.WindBuffSpeeds.Length,
                    player.combatProfile.WindBuffDurations.Length
                ) - 1;

                if (currentLevel < maxIndex)
                {
                    currentLevel = player.Entity.BuffComponent.BuffInfo.MoveSpeedLevel + 1;
                }
                else
                {
                    currentLevel = player.Entity.BuffComponent.BuffInfo.MoveSpeedLevel;
                }


                // 4) 조건이 충족되고 index가 범위 안에 있을 때만 요청
                if (player.Entity.BuffInfo.MoveSpeedLevel > 0 && currentLevel >= 0 && currentLevel < player.combatProfile.WindBuffDurations.Length)
                {
                    player.Entity.BuffComponent.RequestBuff(
                        new BuffInfo { MoveSpeedLevel = currentLevel },
                        player.combatProfile.WindBuffDurations[currentLevel]
                    );
                }
                
                // 사운드 : 바람 버프 재적용
                Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("WindBuffRenewal", out EventReference windBuffRenewal);
                Singleton<FmodSfxPool>.Instance.Borrow(windBuffRenewal, this.transform, true).start();
            }
            Entity.EnemyWeakPointComponent.ResetWeakPoint();
            // A death not caused by the enemy itself refunds stamina and skill points. The charge
            // points appear only when IsRepeated is false.
            if (damageInfo.Source != Entity)
            {
                var playerRunTimeData = GameManager.Instance.PlayerStateMachine.PlayerRunTimeData;
                playerRunTimeData.AddStamina(Profile.RefundStamina, true);
                playerRunTimeData.AddSkillPoint(Profile.RefundSkillPoint);
                if (IsRepeated == false)
                {
                    GameManager.Instance.ObjectPoolingManager.EffectPoolingManager.ShurikenChargePointSpawner.SpawnShurikenChargePoint(GetColliderCenter(), 9);
                }
            }
            if (damageInfo.AttackType == AttackType.ShurikenDash)
            {
                Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.ShurikenDashDie);
            }
            else
            {
                // Any other killing blow fades out a shuriken stuck in this enemy, if there is
                // one.
                Entity.GetEntityComponent<ShurikenComponent>()?.ShurikenObject?.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.FadeOut);
            }
            // 파티클 스폰, Die
            if (string.IsNullOrEmpty(DeadParticleName) == false)
            {
                var spawner = GameManager.Instance.ObjectPoolingManager.SimpleRigidbody2DSpawnerPoolingManager.Pop(DeadParticleName);
                spawner.transform.position = GetColliderCenter();
                spawner.SetAngle(damageInfo.Angle);
            }
            material.SetFloat("_HitEffectBlend", 0);
            material.SetFloat("_HitEffectGlow", 0);
            if (!(this is EnemyRifleMan) && damageInfo.Source != Entity)
            {
                // 사운드 : 적 사망 - 공통 // EnemyRifleMan은 각기 다르게 출력되서 제외
                Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("Death", out EventReference death);
                Singleton<FmodSfxPool>.Instance.Borrow(death, this.transform).start();
            }
            // Both the root and the collider object move to the Dead layer; Respawn is the
            // reverse.
            gameObject.layer = LayerMask.GetLayer.Dead;
            Collision2D.Collider2D.gameObject.layer = LayerMask.GetLayer.Dead;
            ResetPhysics();
            GameManager.Instance.ObjectPoolingManager.OilPaintPoolingManager.SpreadOil(OilType.Dead, transform.position, this);
            // Stopping the Runner ends the active state's Update coroutine along with any others.
            Runner.StopAllCoroutines();
        }
        
        public void Respawn()
        {
            gameObject.layer = LayerMask.GetLayer.Enemy;
            Collision2D.Collider2D.gameObject.layer = LayerMask.GetLayer.Enemy;
            ResetPhysics();
        }
        
        protected virtual void OnWeakPointChanged(WeakPointInfo weakPointInfo)
        {
            // A weak-point event that is not a stick applies stun damage credited to the player,
            // but only while the enemy is alive.
            if (Entity.Health > 0 && weakPointInfo.IsStick == false)
            {
                CreateEffect("Eff_Player_KunaiHit", 180f + weakPointInfo.Angle, false, true);

                if (CharacterType == e_EnemyCharacterType.Neutral)
                {
                    enemyCharacterType = e_EnemyCharacterType.Wild;
                }

                Entity.RequestDamage(new DamageInfo
                {
                    Amount = Profile.f_StunDamage,
                    Source = GameManager.Instance.PathFindingManager.Player.Entity
                });
            }
            if(weakPointInfo.IsStick)
            {
                //최초 부여 or 완충 후 피격, 넓어짐
                Entity.EnemyWeakPointComponent.WeakPointHit(Profile.WeakPointRangeScale[Entity.EnemyWeakPointComponent.WeakPoint - 1]);
            }
            // Every weak-point event flashes the hit shader for 0.2 seconds, alive or not.
            DoHitMaterialRuntime(1f, 0.2f);
        }

        public virtual void StunEnemy(float angle, float _time)
        {
            // Ignored while a stun time is already recorded, so overlapping stuns do not restart
            // the effect.
            if (AddHitTime > 0)
                return;
            AddHitTime = _time;
            foreach (SpriteRenderer render in otherRenderers)
            {
                render.material.SetColor("_HologramStripeColor", new Color(0f, 1f, 1f));
                render.material.SetFloat("_HologramBlend", 0.243f);
                // The stripe starts cyan and fades to black over the stun time, then the hologram
                // keyword is disabled.
                render.material.DOColor(new Color(0f, 0f, 0f), "_HologramStripeColor", _time).OnComplete(()=>render.material.DisableKeyword("HOLOGRAM_ON"));
            }

            if (CharacterType == e_EnemyCharacterType.Neutral)
            {
                enemyCharacterType = e_EnemyCharacterType.Wild;
            }
            // The Hit state is entered through LateChangeState with true as its second argument.
            LateChangeState(EnemyStateType.Hit, true);
        }

        public EnemyState GetCurrentState()
        {
            return currentState;
        }
        public virtual void ReceivedAlarm(EnemyStateMachine source)
        {
            // Only enemies that define an AlarmAction state respond. The source is stored before
            // the state change so AlarmActionState.Enter can pass it to its pattern.
            AlarmActionState alarm = GetState<AlarmActionState>(EnemyStateType.AlarmAction);
            if (alarm != null)
            {
                alarm.SourceEnemy = source;
                LateChangeState(EnemyStateType.AlarmAction);
            }
        }

        public override void OnTimeScaleChanged(float timeScale)
        {
            TimeScale = timeScale;
            // Speed is rebuilt from the buff value; only the animator takes TimeScale.
            MovementSpeed =Entity.BuffInfo.Speed;
            if (Animator != null)
            {
                // The animator runs at the product of both speeds, matching the step LateUpdate
                // uses for movement.
                Animator.speed = MovementSpeed * TimeScale;
            }
            MovementSpeed = MovementSpeed;
        }
        protected virtual void OnBuffChanged(BuffInfo buff)
        {
            MovementSpeed = buff.Speed;
            // The buff's Invisible flag controls the entity's invincibility.
            Entity.IsInvincible = buff.Invisible;
            if (Animator != null)
            {
                Animator.speed = MovementSpeed * TimeScale;
            }
            MovementSpeed = MovementSpeed;
        }
    }
}
