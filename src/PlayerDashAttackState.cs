/*
 * Performs a dash strike on a targeted enemy. Enter computes the dash end point, direction and
 * angle, tilts the graphics, and records the target's weak point and whether the end point has
 * ground. Update holds the ready pose and freezes frames by weak-point tier; Attack then damages
 * the target and anything in a box around the player, and DashPost curves the player to the end
 * point before the switch to idle or falling. Health changes are refused for the whole state, and
 * Exit clears the tilt and hides the weak mark.
 */
using VelvaBex.LayerMask;
using VelvaBex.RunTime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelvaBex.Player.Animation;

public class PlayerDashAttackState : PlayerState
{
    public CharacterInGameEntity TargetEnemy { get; set; }
    PlayerWeakPointAttackInfo attackInfo = new PlayerWeakPointAttackInfo();

    Vector3 dashDir;
    float dashAngle;
    int weakPoint;
    Vector3 dashTargetPos;
    bool targetPosGround;

    public override void Enter()
    {
        // 사망했으면 이벤트 처리가 불가능함
        EnemyCollision targetCollision = TargetEnemy.GetCollision<EnemyCollision>();
        StateMachine.Collision2D.ResetClimb();

        attackInfo = Profile.WeakPointAttackInfo;
        
        // 대시 타겟 위치
        dashTargetPos = StateMachine.DashAttack(targetCollision, attackInfo.AttackMovementInfo);

        // The weak point is captured at entry; weak points 1 to 3 take the tiers 0 to 2 of the
        // arrays.
        weakPoint = TargetEnemy.EnemyWeakPointComponent.WeakPoint;

        // 대시 방향 
        dashDir = Vector3.Normalize(dashTargetPos - StateMachine.GetColliderCenter());
        // 대시 각도
        dashAngle = VelvaBex.RunTime.Math.GetDegAngle(dashDir, 1f);
        
        float tilt = VelvaBex.RunTime.Math.FlipAngle(dashAngle, dashDir.x);

        // Vector2(x, y) -> float 값
        StateMachine.Flip(dashDir.x);
        // 캐릭터의 각도를 조정해주는 자식오브젝트
        StateMachine.GFX.transform.localEulerAngles = new Vector3(0, 0, tilt);

        // 대시 공격 전조 이펙트
        StateMachine.CreateEffect("Eff_Player_DashAttack", angleZ: dashAngle);
        // 바닥 체크를 미리 해놓음.
        targetPosGround = StateMachine.Collision2D.CheckBelow(dashTargetPos);
        base.Enter();
    }
    public override IEnumerator Update()
    {
        // Attack Ready 애니메이션은 지상에선 공중 회피 지점이 더 높은 경우가 있으므로,
        // 강제로 'True'로 두었음. 여기에서 축 고정이 풀리지 않음.
        StateMachine.ChangeAnimation(GetAnimationParameter.DashAttackReady, true);
        // 대기 시간
        float durationHold = attackInfo.AttackMovementInfo.Time;
        
        // 축 유지 타임 동작 실시
        while (StateMachine.Collision2D.CollisionType == PlayerCollisionType.Dash && durationHold > 0)
        {
            durationHold -= Time.deltaTime;
            yield return MyWaitForUpdate.Get();
        }

        // 이펙트 발동 후 프레임 정지
        yield return CheckAnimationEnd();

        // 웨폰 이펙트
        StateMachine.CreateEffect("Eff_Player_Attack_3", dashAngle, false, false);
        
        // The tier is weakPoint - 1 clamped to 0..2; weak point 0 and 1 both use entry 0.
        int clampedWeakPoint = Mathf.Clamp(weakPoint - 1, 0, 2);
        // Weak point 3 reads FrameStop[2].
        int hitStop = attackInfo.FrameStop[clampedWeakPoint];
        
        StateMachine.StartFrameStop(hitStop, null);
        // Attack runs one update after the frame stop is started.
        yield return MyWaitForUpdate.Get();
        
        Attack();
        StateMachine.StartCoroutine(StateMachine.ChromaticAberration(clampedWeakPoint));

        yield return DashPost();
        
        // Uses the ground flag captured in Enter.
        if (targetPosGround)
        {
            StateMachine.ChangeState(PlayerStateType.Idle);
        }
        else
        {
            StateMachine.ChangeState(PlayerStateType.Falling);
        }
        
    }
    
    public override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Every health change request is answered false while this state is active.
        return false;
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.GFX.transform.localEulerAngles = Vector3.zero;
        // Passing immediate skips the fade-out, so the mark hides at once.
        StateMachine.WeakMarkObject.SetActivate(false, immediate : true);
    }

    private void Attack()
    {
        // 대쉬중에 적이 사망하였으면 예외 처리
        if (TargetEnemy == null || TargetEnemy.IsDead)
            return;
        
        // Weak point 2 selects Damages[1] and KnockbackInfos[1].
        int tier = Mathf.Clamp(weakPoint - 1, 0, 2);
        float damage = attackInfo.Damages[tier];
        // Copied so that setting the direction leaves the profile entry unchanged.
        KnockbackInfo knockbackInfo = attackInfo.KnockbackInfos[tier].Copy();
        // Holds the sign, 1 or -1 (1 also for equal x), which becomes the knockback direction;
        // vfxAngleZ turns it into 0 or 180 degrees.
        float enemyAngleZ = Mathf.Sign(TargetEnemy.transform.position.x - StateMachine.transform.position.x);
        float vfxAngleZ = Mathf.Approximately(enemyAngleZ, 1f) ? 0f : 180f;
        
        knockbackInfo.DirectionX = enemyAngleZ;
                    
        DamageInfo damageInfo = new DamageInfo()
        {
            Amount = damage,
            Source = StateMachine.Entity,
            KnockbackInfo = knockbackInfo,
            Index = weakPoint,
            Angle = dashAngle,
            AttackType = AttackType.ShurikenDashAttack
        };

        if (weakPoint == 3)
        {
            StateMachine.CreateEffect("Eff_PlayerThirdStack", position: TargetEnemy.transform.position, angleZ: dashAngle); 
        }
        // The effect name is built from the raw weak point; 2 gives "Eff_WeaknessExposure_ver2".
        StateMachine.CreateEffect($"Eff_WeaknessExposure_ver{weakPoint.ToString()}", TargetEnemy.transform.position, dashAngle, false, false);
        TargetEnemy.RequestDamage(damageInfo);

        // 적이 뒤에 떨어져 상태로 데미지를 받는 경우를 대비한 광역 공격

        Vector3 finalOffset = Quaternion.Euler(0, 0, vfxAngleZ) * attackInfo.AttackCheckInfo.AttackOffset;

        // The box turns by the same 0 or 180 degrees and is centred from the player's transform,
        // not its collider.
        Collider2D[] colliders = Physics2D.OverlapBoxAll(
            StateMachine.transform.position + finalOffset,
            attackInfo.AttackCheckInfo.AttackRange,
            vfxAngleZ,
            GetLayerMasks.Enemy | GetLayerMasks.InteractiveWall | GetLayerMasks.Default);

        foreach (Collider2D collider in colliders)
        {
            // 타겟의 적은 틀리고 있으므로 예외 처리
            if (TargetEnemy.transform == collider.transform)
            {
                continue;
            }
            // Splash damage uses the weak point captured at entry.
            damageInfo.Amount = attackInfo.Damages[tier];
            damageInfo.Index = weakPoint;
            
            var entity = Singleton<GameManager>.Instance.GetEntity(collider.transform);
            if (entity != null)
            {
                entity.RequestDamage(damageInfo);
            }
            else
            {
                // Colliders without an entity get an object interaction instead of damage.
                StateMachine.ObjectInteract(collider.transform, AttackType.ShurikenDashAttack, 10f);
            }
        }
        
        // Haptics play only when the target was alive, since the early return skips this line.
        StateMachine.inputController.PlayGamePadMotor(attackInfo.GamePadHapticInfo);
    }

    private IEnumerator DashPost()
    {
        StateMachine.Flip(dashDir.x);
        // Moves along the curve from the current collider center to the dash end point over
        // PostTime.
        StateMachine.SetCurveMovement(StateMachine.GetColliderCenter(), 
            dashTargetPos, attackInfo.AttackMovementInfo.Curve,
            attackInfo.AttackMovementInfo.PostTime);
        StateMachine.Collision2D.SetCollisionMask(PlayerCollision2D.CollisionMaskType.Teleport);

        // 땅에 도달했으면 2번째 대쉬 끝난 애니메이션
        if (targetPosGround)
        {
            StateMachine.ChangeAnimation(GetAnimationParameter.DashAttackPostIdle, false);
        }
        else
        {
            StateMachine.ChangeAnimation(GetAnimationParameter.DashAttackPostFalling, false);
        }

        float durationHold = attackInfo.AttackMovementInfo.PostTime;
        
        // 축 유지 타임 동작 실시
        while (StateMachine.Collision2D.CollisionType == PlayerCollisionType.Dash && durationHold > 0)
        {
            // Unlike the ready hold, this countdown is scaled by the state machine's TimeScale; at
            // 0.5, a PostTime of 0.4 lasts about 0.8 seconds.
            durationHold -= Time.deltaTime * StateMachine.TimeScale;
            yield return MyWaitForUpdate.Get();
        }
        
        // 애니메이션 종료까지 대기
        yield return CheckAnimationEnd();
    }
    
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (StateMachine.combatProfile != null)
        {
            Gizmos.color = Color.red;

            // The gizmo box is rotated by dashAngle through Gizmos.matrix, and the matrix is reset
            // afterwards so later gizmos draw unrotated.
            Quaternion _rotation = Quaternion.Euler(0, 0, dashAngle);
            Vector2 _angleOffset = _rotation * attackInfo.AttackCheckInfo.AttackOffset;
            Vector3 _point = StateMachine.transform.position + _angleOffset.Translate();
            Vector3 _size = new Vector3(attackInfo.AttackCheckInfo.AttackRange.x, attackInfo.AttackCheckInfo.AttackRange.y);
            Gizmos.matrix = Matrix4x4.TRS(_point, _rotation, Vector3.one);
            Gizmos.DrawWireCube(Vector3.zero, _size);
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
}
