/*
 * Runs the player's strong attack. Enter plays a pooled FMOD sound, resets the per-swing
 * bookkeeping, picks the first strong attack entry and starts its animation and movement.
 * CheckPattern applies the hit once inside that entry's frame window and, when the animation ends,
 * moves to Idle or Falling. A hit on an enemy whose weak point is above zero adds tiered damage
 * and knockback and spawns exposure effects. Exit returns the sound to the pool and sets the
 * post-attack buffer time.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class PlayerStrongAttackPattern : PlayerAttackPattern
{
    private EventInstance soundInstance;
    protected override AttackType attackType => AttackType.StrongAttack;

    public override void Enter(PlayerStateMachine stateMachine, PlayerState state)
    {
        // The instance is borrowed at this transform and returned to the pool in Exit, so each
        // Enter needs a matching Exit.
        Singleton<FmodSfxPool>.Instance.SoundProfile.Player.TryGetValue("AttackStrong", out EventReference sound);
        soundInstance = Singleton<FmodSfxPool>.Instance.Borrow(sound, stateMachine.transform);
        soundInstance.start();
        
        // With isAttackedFlag false, CheckPattern may call Attack once for this swing;
        // excludedAttacks is cleared along with it.
        excludedAttacks.Clear();
        isAttackedFlag = false;

        // Only the first strong attack entry is used, and its PostBuffer also becomes the state
        // machine's strong attack cool time.
        AttackInfo = stateMachine.combatProfile.AttackProfile.AttackInfo.StrongAttackInfos[0];
        stateMachine.strongAttackCoolTime = AttackInfo.PostBuffer;
        // With mouse-direction attacks on, the player turns toward the direction input before the
        // animation starts.
        if (Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MouseDirAttack)
        {
            stateMachine.Flip(stateMachine.GetDirectionInput());
        }
        
        stateMachine.ChangeAnimation(VelvaBex.Player.Animation.GetAnimationParameter.StrongAttack);
        ApplyAttackMovement(stateMachine, state);
    }
    
    /// <summary>
    /// The frame window is inclusive at both ends: start 3 and end 5 fire on the first checked
    /// frame among 3, 4 and 5. If no update lands inside the window, Attack is not called.
    /// </summary>
    public override System.Collections.IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        stateMachine.Collision2D.ResetClimb();
        while (!stateMachine.CheckAnimationEnd())
        {
            if (!isAttackedFlag &&
                stateMachine.GetCurrentAnimationFrame() >= AttackInfo.AttackCheckInfo.AttackCheckStartFrame &&
                stateMachine.GetCurrentAnimationFrame() <= AttackInfo.AttackCheckInfo.AttackCheckEndFrame)
            {
                Attack(stateMachine, state);
                isAttackedFlag = true;
            }
            yield return MyWaitForUpdate.Get();
        }

        // A grounded player returns to Idle; an airborne one goes to Falling.
        if (stateMachine.Collision2D.CollisionInfo.below)
        {
            stateMachine.ChangeState(PlayerStateType.Idle);
        }
        else
        {
            stateMachine.ChangeState(PlayerStateType.Falling);
        }
    }

    protected override void OnEnemyAttacked(CharacterInGameEntity entity, PlayerStateMachine stateMachine, PlayerState state)
    {
        base.OnEnemyAttacked(entity, stateMachine, state);
        //WeakPoint가 0보다 높은 친구를 때림
        if(entity.EnemyWeakPointComponent != null && entity.EnemyWeakPointComponent.WeakPoint > 0)
        {
            // Weak points 1 to 3 take the tiers 0 to 2 of Damages and KnockbackInfos.
            int currentWeakPoint = entity.EnemyWeakPointComponent.WeakPoint;
            
            // For example, WeakPoint 2 adds Damages[1] and uses KnockbackInfos[1].
            var weakPointInfo = stateMachine.combatProfile.WeakPointAttackInfo;
            var damage = weakPointInfo.Damages[currentWeakPoint - 1];
            var currentKnockbackInfo = weakPointInfo.KnockbackInfos[currentWeakPoint - 1];
            // The existing horizontal knockback direction is read before the knockback is
            // replaced, then written onto the object returned by Copy().
            var currentProjectileKnockbackInfo = damageInfo.KnockbackInfo.DirectionX; // 발사체가 기존에 있던 방향을 유지
            
            //추가 대미지
            damageInfo.Amount += damage;
            //넉백 정보 설정 
            damageInfo.KnockbackInfo = currentKnockbackInfo.Copy();
            damageInfo.KnockbackInfo.DirectionX = currentProjectileKnockbackInfo;
            // The damage type is relabelled as ShurikenDashAttack for this hit.
            damageInfo.AttackType = AttackType.ShurikenDashAttack;
            
            if (currentWeakPoint == 3)
            {
                stateMachine.CreateEffect("Eff_PlayerThirdStack", entity.transform.position, damageInfo.Angle, false, true);
            }
            // The effect name ends in entity.WeakPoint; for example, 2 gives
            // "Eff_WeaknessExposure_ver2".
            stateMachine.CreateEffect("Eff_WeaknessExposure_ver" + entity.WeakPoint, entity.transform.position, damageInfo.Angle, false, false);
        }
    }

    public override void Exit(PlayerStateMachine stateMachine, PlayerState playerState)
    {
        base.Exit(stateMachine, playerState);
        Singleton<FmodSfxPool>.Instance.Return(soundInstance);
        // Stores an absolute time: Time.time 10 and PostBuffer 0.3 give 10.3.
        AttackPostBuffer = Time.time + AttackInfo.PostBuffer;
    }

    protected override void ApplyAttackMovement(PlayerStateMachine stateMachine, PlayerState state)
    {
        // No attack movement is applied while the player is already in contact with an enemy.
        if (!stateMachine.Collision2D.CheckAttackEnemyContact(stateMachine))
        {
            stateMachine.AttackMovement(AttackInfo.AttackMovementInfo, false,
                                        Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MouseDirAttack, 6);
        }
    }
}
