/*
 * Three ranged attack patterns share one loop: play the attack clip for the current attack index,
 * fire once the clip reaches the check start frame, and hand off to CheckNextState when the clip
 * ends. Each fires at most RangeAttackLimit times per entry and at most once per frame.
 * EnemyRangePattern launches a pooled projectile at a set position and angle. EnemyThrowPattern
 * launches one with an initial velocity and gravity scale and sets up sticky bombs.
 * EnemyRayAttackPattern casts a ray along its angle and damages what the ray hits. The public aim
 * fields are read here but never set in these classes.
 */
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyRangePattern : EnemyAttackPattern
    {
        /// <summary>
        /// Z rotation in degrees applied to each launched projectile.
        /// </summary>
        public float AttackAngle { get; set; }
        public Vector3 StartPosition { get; set; }

        /// <summary>
        /// Shots left in this entry, reset from the profile by Enter.
        /// </summary>
        private int rangeAttackLimit;

        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            rangeAttackLimit = stateMachine.Profile.RangeAttackLimit;
        }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, stateMachine.AttackIndex);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Attack);

            while (!stateMachine.CheckAnimationEnd())
            {
                LogicEvent?.Invoke(state);
                // Once past the start frame, this fires on every frame until the limit is spent;
                // e.g. a limit of 3 fires on three frames in a row, and a limit of 0 never fires.
                if (rangeAttackLimit > 0 && stateMachine.GetCurrentAnimationFrame() >= stateMachine.AttackInfo.AttackCheckInfo.AttackCheckStartFrame)
                {
                    rangeAttackLimit--;
                    var projectileName = stateMachine.Profile.ProjectileName;
                    var projectile = GameManager.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(projectileName);
                    projectile.transform.position = StartPosition;
                    projectile.transform.eulerAngles = new Vector3(0.0f, 0.0f, AttackAngle);

                    // Range damage is truncated to an int, so 2.9 becomes 2.
                    projectile.Shoot((int)stateMachine.AttackInfo.AttackCheckInfo.RangeDamage, stateMachine.Profile.ProjectileSpeed, stateMachine.Entity);
                }
                yield return MyWaitForUpdate.Get();
            }
            yield return CheckNextState(stateMachine, state);
        }
    }

    public class EnemyThrowPattern : EnemyAttackPattern
    {
        /// <summary>
        /// Launch velocity, later passed with gravityScale straight to the projectile's Shoot.
        /// </summary>
        public Vector2 InitialVelocity;
        public Vector3 TargetPosition;
        public Vector3 StartPosition;
        public float gravityScale;
        private int rangeAttackLimit;
        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            rangeAttackLimit = stateMachine.Profile.RangeAttackLimit;
        }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, stateMachine.AttackIndex);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Attack);

            while (!stateMachine.CheckAnimationEnd())
            {
                LogicEvent?.Invoke(state);
                if (rangeAttackLimit > 0 && stateMachine.GetCurrentAnimationFrame() >= stateMachine.AttackInfo.AttackCheckInfo.AttackCheckStartFrame)
                {
                    rangeAttackLimit--;
                    var projectileName = stateMachine.Profile.ProjectileName;
                    var projectile = GameManager.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(projectileName);
                    projectile.transform.position = StartPosition;
                    // Only sticky bombs receive the fuse time and target point; other projectiles
                    // never see TargetPosition.
                    if (projectile is StickyBomb stickyBomb)
                    {
                        stickyBomb.explosionTime = stateMachine.Profile.ExplosionTime;
                        stickyBomb.TargetPosition = TargetPosition;
                    }

                    projectile.Shoot((int)stateMachine.AttackInfo.AttackCheckInfo.RangeDamage, InitialVelocity, gravityScale, stateMachine.Entity);
                }
                yield return MyWaitForUpdate.Get();
            }
            yield return CheckNextState(stateMachine, state);
        }
    }

    public class EnemyRayAttackPattern : EnemyAttackPattern
    {
        /// <summary>
        /// A one-slot hit buffer, so the ray reports at most its nearest hit.
        /// </summary>
        protected RaycastHit2D[] buffer = new RaycastHit2D[1];

        public float AttackAngle { get; set; }
        private int rangeAttackLimit;

        public System.Action<Vector3, float> OnAttack;

        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            rangeAttackLimit = stateMachine.Profile.RangeAttackLimit;
        }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, stateMachine.AttackIndex);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Attack);

            while (!stateMachine.CheckAnimationEnd())
            {
                if (rangeAttackLimit > 0 && stateMachine.GetCurrentAnimationFrame() >= stateMachine.AttackInfo.AttackCheckInfo.AttackCheckStartFrame)
                {
                    rangeAttackLimit--;
                    // Rotates the right unit vector by AttackAngle degrees; e.g. 90 points
                    // straight up and 180 points left.
                    Vector3 direction = (Quaternion.Euler(0, 0, AttackAngle)) * Vector2.right;


                    // Ray-blocking layers are included with the player, so whatever blocks first
                    // is the only hit recorded.
                    var count = Physics2D.RaycastNonAlloc(stateMachine.GetColliderCenter(), direction, buffer, 10000f, VelvaBex.LayerMask.GetCollisionLayerMask.RayLayerMask | VelvaBex.LayerMask.GetLayerMasks.Player);
                    // Draws the ray in the Scene view for 2 seconds.
                    Debug.DrawRay(stateMachine.GetColliderCenter(), direction * 1000, Color.red, 2f);
                    // With a one-slot buffer, count is 0 or 1, and the hit gets one point of
                    // damage only if an entity is registered for its collider.
                    for (int i = 0; i < count; i++)
                    {
                        var entity = GameManager.Instance.GetEntity(buffer[i].collider.transform);
                        if (entity != null)
                        {
                            entity.RequestDamage(1, stateMachine.Entity);
                            if (i == 0 && entity == GameManager.Instance.PlayerStateMachine.Entity)
                            {
                                break;
                            }
                        }
                    }
                    // Raised with the direction and angle on every shot, even when nothing was
                    // hit.
                    OnAttack?.Invoke(direction, AttackAngle);
                }
                yield return MyWaitForUpdate.Get();
            }
            yield return CheckNextState(stateMachine, state);
        }
    }
}
