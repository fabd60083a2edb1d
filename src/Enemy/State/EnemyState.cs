/*
 * The base state for enemy state machines, plus shared sensing helpers for subclasses and
 * patterns. Enter starts the state's Update coroutine on the machine's Runner and then enters the
 * attached EnemyPattern. Exit stops that coroutine and exits the pattern. The default Update just
 * waits on the pattern's CheckPattern routine. The sight, wall, door and leash helpers are physics
 * queries against the machine's collider center. They all write into one single-slot hit buffer,
 * so each reports at most one hit. AlarmActionState hands the enemy that raised an alarm to its
 * pattern before entering.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex;
using Enemy.StateMachine;
using UnityEngine;
using LayerMask = VelvaBex.LayerMask;

namespace Enemy.State
{
    [System.Serializable]
    public class EnemyState : IState<EnemyStateType, EnemyState, EnemyStateMachine, EnemyInGameEntity, EnemyCollision>
    {
        public EnemyStateMachine StateMachine { get; set; }
        /// <summary>
        /// Assigned per state by the machine before initialization; a null Pattern is skipped by
        /// Enter and Exit but not by the default Update.
        /// </summary>
        public virtual EnemyPattern Pattern { get; set; }
        /// <summary>
        /// Set from the machine's inspector-assigned profile in
        /// EnemyStateMachine.OnBeforeStateInitialize, so the sight checks read the same profile as
        /// the machine.
        /// </summary>
        public virtual EnemyProfile Profile { get; set; }
        /// <summary>
        /// Holds the running Update enumerator so Exit can stop exactly the coroutine that Enter
        /// started.
        /// </summary>
        public IEnumerator CurrentUpdate { get; set; }
        public virtual void Initialize()
        {
        }

        public virtual void Enter()
        {
            // 넘어가면 라우팅의 Enter를 막음.
            if (StateMachine.IsLatedChange)
                return;

            // The coroutine is created and started before Pattern.Enter runs, so the pattern's
            // first CheckPattern pass begins alongside its Enter logic.
            CurrentUpdate = Update();
            StateMachine.Runner.StartCoroutine(CurrentUpdate);
            Pattern?.Enter(StateMachine, this);
        }


        public virtual void Exit()
        {
            // Stops whatever enumerator CurrentUpdate last held.
            StateMachine.Runner.StopCoroutine(CurrentUpdate);
            Pattern?.Exit(StateMachine, this);
        }

        public virtual void HandleInput()
        {
        }

        public virtual IEnumerator Update()
        {
            yield return Pattern.CheckPattern(StateMachine, this);
        }

        public void Dead()
        {
        }

        public void HealthChanged(float value)
        {
        }

        public virtual void OnDamaged(DamageInfo damageInfo)
        {
        }

        public void OnHealed(DamageInfo damageInfo)
        {
        }

        public void HealthRatioChanged(float value)
        {
        }

        public virtual void OnDrawGizmos()
        {
        }

        public virtual bool AcceptHealthChange(ref DamageInfo value)
        {
            return true;
        }

        public void Release()
        {
        }

        /// <summary>
        /// One slot is enough because every caller only tests whether the count is above zero, or
        /// reads the first hit.
        /// </summary>
        protected RaycastHit2D[] raycastHitBuffer = new RaycastHit2D[1];


        /// <summary>
        /// 애니메이션이 끝이났는지 확인 callback을 반복문 내에 호출
        /// </summary>
        public IEnumerator CheckAnimationEnd(System.Action callback = null)
        {
            // Polls once per update until the machine reports the animation finished, running the
            // callback each frame before waiting.
            while (StateMachine.CheckAnimationEnd() == false)
            {
                callback?.Invoke();
                yield return MyWaitForUpdate.Get();
            }
        }

        /// <summary>
        /// 시야각 확인
        /// </summary>
        public bool CheckChaseSight()
        {
            // Uses two boxes, one ahead of the enemy using v2_SightRange and one behind using
            // v2_BackSightRange, both on the player layer.
            bool checkFaceSight = CheckFaceSightRange(true, Profile.v2_SightRange, LayerMask.GetLayerMasks.Player);
            bool checkBackSight = CheckFaceSightRange(false, Profile.v2_BackSightRange, LayerMask.GetLayerMasks.Player);

            // Non-short-circuit OR, so both box casts always run.
            return checkFaceSight | checkBackSight;
        }

        public bool CheckFaceSightRange(bool isFace, Vector2 range, int layerMask)
        {
            // Flips the offset and cast direction to look behind the enemy.
            int isFaceInt = isFace ? 1 : -1;
            // Only x survives because Vector3.right zeroes y, so the box sits half its width ahead
            // of or behind the center. Example: faceDir 1, range (6,2), facing true gives offset
            // (3,0), covering from the center to 6 units forward.
            Vector3 offset = (Vector3)((Vector2)(Vector3.right * StateMachine.Collision2D.CollisionInfo.faceDir) * range * 0.5f * isFaceInt);
            Vector2 dir = new Vector2(StateMachine.Collision2D.CollisionInfo.faceDir * isFaceInt, 0);
            // A zero cast distance makes this an overlap test of the placed box, so the direction
            // argument does not move it.
            int result = Physics2D.BoxCastNonAlloc(
                StateMachine.GetColliderCenter() + offset,
                range,
                0f,
                dir,
                raycastHitBuffer,
                0f,
                layerMask);

            return result > 0;
        }

        public bool CheckCenterSightRange(Vector2 range, int layerMask)
        {
            // A box centred on the collider with zero distance and zero direction, so it acts as a
            // pure overlap check around the enemy.
            int result = Physics2D.BoxCastNonAlloc(
                StateMachine.GetColliderCenter(),
                range,
                0f,
                Vector2.zero,
                raycastHitBuffer,
                0f,
                layerMask);

            return result > 0;
        }

        public bool CheckWallPoint(Vector3 point)
        {
            // True when any collider on the IgnorePlatform collision mask lies on the line from
            // the collider center to the point, i.e. the line of sight is blocked.
            int result = Physics2D.LinecastNonAlloc(StateMachine.GetColliderCenter(), point, raycastHitBuffer, LayerMask.GetCollisionLayerMask.IgnorePlatform);
            return result > 0;
        }

        public void CheckLeashBackPoint(ref Vector3 targetPos)
        {
            // A leash range of zero or less disables clamping and leaves targetPos untouched.
            if (StateMachine.Profile.LeashRange <= 0)
                return;
            float minLeashBackRange = StateMachine.LeashPoint.x - StateMachine.Profile.LeashRange;
            float maxLeashBackRange = StateMachine.LeashPoint.x + StateMachine.Profile.LeashRange;
            // Only x is clamped. Example: LeashPoint.x 10 and LeashRange 4 turn a target x of 20
            // into 14 and one of 3 into 6.
            targetPos.x = Mathf.Clamp(targetPos.x, minLeashBackRange, maxLeashBackRange);
        }

        // 슈리켄으로 열어야 하는 문인지 확인
        public InGameEntity CheckDoor()
        {
            Vector2 size = StateMachine.Collision2D.ColliderSize;
            // Unlike the sight checks, the box is shifted a full collider width forward, so it
            // probes the space directly in front of the enemy.
            Vector3 offset = (Vector3)((Vector2)(Vector3.right * StateMachine.Collision2D.CollisionInfo.faceDir) * size);
            int result = Physics2D.BoxCastNonAlloc(
                StateMachine.GetColliderCenter() + offset,
                size,
                0f,
                new Vector2(StateMachine.Collision2D.CollisionInfo.faceDir, 0),
                raycastHitBuffer,
                0f,
                LayerMask.GetLayerMasks.InteractiveWall);

            if (result > 0)
            {
                // The entity is looked up by the hit collider's parent transform, not the
                // collider's own object.
                return Singleton<GameManager>.Instance.GetEntity(raycastHitBuffer[0].collider.transform.parent);
            }

            return null;
        }
    }

    public class AlarmActionState : EnemyState
    {
        /// <summary>
        /// Starts with its own alarm pattern instance instead of one assigned from outside.
        /// </summary>
        public override EnemyPattern Pattern { get; set; } = new EnemyAlarmActionPattern();
        public Enemy.StateMachine.EnemyStateMachine SourceEnemy;
        public override void Enter()
        {
            // The source must be copied before base.Enter so the pattern already has it when
            // Pattern.Enter runs.
            if(Pattern is EnemyAlarmActionPattern a)
                a.SourceEnemy = SourceEnemy;
            base.Enter();
        }
    }
}
