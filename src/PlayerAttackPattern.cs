/*
 * Runs a melee combo in which each swing loads its entry from the attack profile, checks a hit box
 * during a frame window, and damages or triggers whatever overlaps it. Enter picks the swing
 * index, continuing the combo when it is called before the post-buffer set by the last Exit runs
 * out. CheckPattern then drives the swing each frame and chains further swings while the input
 * buffer is still open. Attack queries the overlap box once per swing and removes duplicate
 * targets through a set cleared on every swing. It reuses one DamageInfo that OnEnemyAttacked
 * refills before each enemy is damaged.
 */
using VelvaBex.Player.Animation;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using VelvaBex.LayerMask;
using VelvaBex.RunTime;

public class PlayerAttackPattern : PlayerPattern
{
    public int AttackIndex
    {
        get => attackIndex;
        set
        {
            // The index wraps around the combo length; with MaxAttackIndex 3, setting 3 stores 0
            // and setting 4 stores 1.
            attackIndex = value % MaxAttackIndex;
        }
    }
    public int MaxAttackIndex { get; set; } = 1;
    /// <summary>
    /// Time until which a buffered attack input keeps the combo going; the attack state's
    /// HandleInput pushes it forward and CheckPattern clears it when it starts the next swing.
    /// </summary>
    public float AttackInputBuffer { get; set; } = 0f;
    /// <summary>
    /// Time until which re-entering continues the combo instead of restarting it; Exit sets it and
    /// Enter clears it.
    /// </summary>
    public float AttackPostBuffer { get; set; } = 0f;
    public PlayerAttackInfo AttackInfo { get; protected set; } = new PlayerAttackInfo();
    
    protected int hitLayer = GetHitableLayerMask.Hitable;
    /// <summary>
    /// Targets already handled in the current swing, so a target touched by several colliders is
    /// hit once; OnEnter clears it.
    /// </summary>
    protected HashSet<Transform> excludedAttacks = new HashSet<Transform>();
    private int attackIndex;
    /// <summary>
    /// Fixed result buffer for the overlap query, so at most ten colliders are handled per swing.
    /// </summary>
    protected Collider2D[] hits = new Collider2D[10];
    /// <summary>
    /// Set once the current swing has run its hit check, limiting Attack to one call per swing.
    /// </summary>
    protected bool isAttackedFlag = false;
    /// <summary>
    /// Shared by every enemy hit; OnEnemyAttacked rewrites its fields before each damage request.
    /// </summary>
    protected DamageInfo damageInfo = new DamageInfo();

    protected virtual AttackType attackType => AttackType.CommonAttack;
    
    public override void Enter(PlayerStateMachine stateMachine, PlayerState state)
    {
        base.Enter(stateMachine, state);
        
        // Set before the index changes so the wrap in the setter uses this profile's combo length.
        MaxAttackIndex = stateMachine.combatProfile.AttackProfile.AttackInfo.AttackInfos.Count;
        // With three swings, leaving after swing 1 and re-entering within its post-buffer starts
        // swing 2, while re-entering after swing 2 wraps to swing 0.
        if (AttackPostBuffer > Time.time)
        {
            ++AttackIndex;
        }
        else
        {
            AttackIndex = 0;
        }
        
        // Consumes the window so the stored time does not linger past this entry.
        AttackPostBuffer = 0f;
        OnEnter(stateMachine, state);
    }

    // 다음 어택 동작이 있도록 업데이트
    private void OnEnter(PlayerStateMachine stateMachine, PlayerState state)
    {
        // The once-per-swing flag and target set are reset before the new swing's data and
        // animation are applied.
        isAttackedFlag = false;
        excludedAttacks.Clear();
        // AttackIndex has already been wrapped by the setter, so it stays inside the list.
        AttackInfo = stateMachine.combatProfile.AttackProfile.AttackInfo.AttackInfos[AttackIndex];
        stateMachine.Animator.SetFloat(GetAnimationParameter.AttackIndex, AttackIndex);
        stateMachine.ChangeAnimation(GetAnimationParameter.Attack, false);
        
        // The lunge is applied to every swing, including chained ones.
        ApplyAttackMovement(stateMachine, state);
    }

    public override IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        stateMachine.Collision2D.ResetClimb();
        yield return base.CheckPattern(stateMachine, state);
        
        // The loop runs until the animation has ended with no buffered input; an ended animation
        // with the buffer still open reaches the chaining branch below.
        while (!stateMachine.CheckAnimationEnd() || AttackInputBuffer > Time.time)
        {
            if (!isAttackedFlag)
            {
                // The hit check fires on the first frame inside the swing's inclusive start-to-end
                // frame window.
                if (stateMachine.GetCurrentAnimationFrame() >= AttackInfo.AttackCheckInfo.AttackCheckStartFrame &&
                    stateMachine.GetCurrentAnimationFrame() <= AttackInfo.AttackCheckInfo.AttackCheckEndFrame)
                {
                    Attack(stateMachine, state);
                    PlayAttackSound(stateMachine, state);
                    isAttackedFlag = true; 
                }
            }

            if (stateMachine.CheckAnimationEnd())
            {
                // The last swing of the combo ends the loop even when input is buffered, so the
                // combo never wraps within one run of this coroutine.
                if (AttackIndex >= MaxAttackIndex - 1) break;
                
                // Clearing the buffer means the chained swing needs a new input to chain again.
                AttackInputBuffer = 0f;
                ++AttackIndex;
                OnEnter(stateMachine, state);
            }
            
            yield return MyWaitForUpdate.Get();
        }

        // A buffered throw takes priority; otherwise ground contact decides between idle and
        // falling.
        if (stateMachine.CheckThrowBuffer())
        {
            stateMachine.LateChangeState(PlayerStateType.Throw);
        }
        else if (stateMachine.Collision2D.CollisionInfo.below)
        {
            stateMachine.ChangeState(PlayerStateType.Idle);
        }
        else
        {
            stateMachine.ChangeState(PlayerStateType.Falling);
        }
    }
    
    protected virtual void Attack(PlayerStateMachine stateMachine, PlayerState state)
    {
        bool attacked = false;
        // Number of colliders written into hits, at most its length.
        int hit = CheckAttackRange(stateMachine);
        if (hit <= 0) return;
        
        for (int i = 0; i < hit; i++)
        {
            var collider = hits[i];
            var entity = Singleton<GameManager>.Instance.GetEntity<CharacterInGameEntity>(collider.transform);
            
            // Outside a strong attack, one such door anywhere in the overlap makes every entity in
            // this swing skip damage and fall through to the object branches below.
            bool hasDoor = false;
            // 강공격인지 체크
            if (stateMachine.CurrentStateType != PlayerStateType.StrongAttack)
            {
                // 문이 있는지 체크
                for (int j = 0; j < hit; j++)
                {
                    InteractiveDoor door = Singleton<GameManager>.Instance.GetEntity<InteractiveDoor>(hits[j].transform);
                    // The equality requires both flags to be set and no others.
                    if (door != null && door.InteractableType == (InteractableType.AffectedByAttack | InteractableType.AffectedByStrongAttack))
                    {
                        hasDoor = true;
                        break; // 문이 있으면 더 이상 체크할 필요 없음
                    }
                }
            }
            
            // The flash tier is WeakPoint - 1, so weak point 1 uses tier 0.
            if (entity != null && entity.WeakPoint > 0 && stateMachine.CurrentStateType == PlayerStateType.StrongAttack)
            {
                stateMachine.StartCoroutine(stateMachine.ChromaticAberration(entity.WeakPoint - 1));
            }

            if (entity != null && !hasDoor)
            {
                // hit이벤트는 한 번만 발동
                if (excludedAttacks.Contains(entity.transform) == false)
                {
                    attacked |= true;
                    excludedAttacks.Add(entity.transform);
                    
                    // 마나 소모
                    if(attackType == AttackType.StrongAttack)
                        stateMachine.StaminaChangeEffectRoutine();
                    
                    // 공격한 대상에게 값을 전달해 주기 위한 함수
                    OnEnemyAttacked(entity, stateMachine, state);
                    
                    // 카메라 쉐이크 강공격 실시
                    if (entity.EnemyWeakPointComponent.WeakPoint <= 0 && stateMachine.CurrentStateType == PlayerStateType.StrongAttack)
                    {
                        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.StrongAttack);
                    }

                    if (stateMachine.CurrentStateType == PlayerStateType.Attack || stateMachine.CurrentStateType == PlayerStateType.JumpAttack)
                    {
                        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
                    }

                    // Sends the damageInfo that OnEnemyAttacked has just filled for this entity.
                    entity.RequestDamage(damageInfo);
                    // Stamina is added for each enemy hit, so hitting two enemies in one swing
                    // adds it twice.
                    stateMachine.PlayerRunTimeData.AddStamina(AttackInfo.AddStamina);
                }
            }
            else if (collider.gameObject.layer == GetLayer.InteractiveWall) // 상호작용 벽은 하우스가 다르니까 부모에서 가져옴
            {
                var interactObj = Singleton<GameManager>.Instance.GetEntity<InteractiveObjectInGame>(collider.transform);

                // Walls are deduplicated by their parent; a door is recorded and interacted with
                // through the parent, an electro box through the collider itself.
                if (excludedAttacks.Contains(collider.transform.parent.transform) == false)
                {
                    attacked = true;
                    
                    if (interactObj is InteractiveDoor)
                    {
                        excludedAttacks.Add(collider.transform.parent.transform);
                        stateMachine.ObjectInteract(collider.transform.parent.transform, attackType, 10f);
                    }
                    
                    if (interactObj is ElectroBox)
                    {
                        excludedAttacks.Add(collider.transform);
                        stateMachine.ObjectInteract(collider.transform, attackType, 10f);
                    }

                }
            }
            else
            {
                // hit이벤트는 한 번만 발동
                if (excludedAttacks.Contains(collider.transform) == false)
                {
                    // Any other collider is interacted with once per swing, using the current
                    // attack type.
                    attacked = true;
                    excludedAttacks.Add(collider.transform);
                    stateMachine.ObjectInteract(collider.transform, attackType, 10f);
                }
            }

            // 버프맨
            if (Singleton<GameManager>.Instance.GetEntity(collider.transform) is EnemyInGameBuffMan buffMan)
            {
                // A buff-man collider also gets a damage request with only the amount set, made
                // outside the dedupe set.
                Singleton<GameManager>.Instance.GetEntity(collider.transform).RequestDamage(new DamageInfo()
                {
                    Amount = AttackInfo.Damage,
                });
            }
            
        }

        if (attacked)
        {
            // One haptic pulse per Attack call, however many targets were hit.
            stateMachine.inputController.PlayGamePadMotor(AttackInfo.GamePadHapticInfo);
        }
    }

    protected virtual void OnEnemyAttacked(CharacterInGameEntity entity, PlayerStateMachine stateMachine, PlayerState state)
    {
        // 0 when the enemy is to the right or at the same x, because Mathf.Sign gives 1 for zero;
        // otherwise 180.
        float enemyAngleZ = Mathf.Sign((entity.transform.position.x - stateMachine.transform.position.x)) == 1f ? 0f : 180f;
        // Copied so that setting the direction does not change the profile's knockback data.
        KnockbackInfo knockbackInfo = AttackInfo.AttackKnockBackInfo.Copy();
        // Knockback follows the player's facing, not the side the enemy is on.
        knockbackInfo.DirectionX = stateMachine.GetFaceDirection();
        damageInfo.Amount = AttackInfo.Damage;
        damageInfo.Source = stateMachine.Entity;
        damageInfo.KnockbackInfo = knockbackInfo;
        // Index carries the combo swing number.
        damageInfo.Index = AttackIndex;
        damageInfo.Angle = enemyAngleZ;
        damageInfo.AttackType = attackType;
    }

    public override void Exit(PlayerStateMachine stateMachine, PlayerState state)
    {
        base.Exit(stateMachine, state);
        // Opens the window during which the next Enter continues the combo, using the post-buffer
        // of the swing active on leaving.
        AttackPostBuffer = Time.time + AttackInfo.PostBuffer;
    }

    protected virtual void ApplyAttackMovement(PlayerStateMachine stateMachine, PlayerState state)
    {
        // No lunge is applied while already in contact with an enemy.
        if (stateMachine.Collision2D.CheckAttackEnemyContact(stateMachine) == false)
        {
            stateMachine.AttackMovement(AttackInfo.AttackMovementInfo, false, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MouseDirAttack, 2f);
        }
    }

    protected virtual int CheckAttackRange(PlayerStateMachine stateMachine)
    {
        Vector2 overlapBoxOffset = AttackInfo.AttackCheckInfo.AttackOffset;
        // Mirrors the box offset by facing; an offset of (1.5, 0.2) facing -1 becomes (-1.5, 0.2).
        overlapBoxOffset.x *= stateMachine.GetFaceDirection();
        Vector3 point = stateMachine.Collision2D.GetCenter() + overlapBoxOffset.Translate();
        Vector2 overlapBoxSize = AttackInfo.AttackCheckInfo.AttackRange;
        // The box is axis-aligned (angle 0), and hits beyond the ten-slot buffer are dropped.
        return Physics2D.OverlapBoxNonAlloc(point, overlapBoxSize, 0,  hits, GetHitableLayerMask.Hitable);
    }

    private void PlayAttackSound(PlayerStateMachine stateMachine, PlayerState state)
    {
        // Swings 0 and 1 share one sound, swing 2 uses another, and any later index plays nothing.
        switch (AttackIndex)
        {
            case 0:
            case 1:
                Singleton<FmodSfxPool>.Instance.PlaySound("Attack", stateMachine.transform,
                    Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
                 break;
            case 2:
                Singleton<FmodSfxPool>.Instance.PlaySound("Attack3", stateMachine.transform,
                    Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
                break;
        }
    }

    
    public virtual void DrawOnGizmos(PlayerStateMachine stateMachine, PlayerState state)
    {
        // Draws the same box as CheckAttackRange, only while the current frame is inside the hit
        // window.
        if (stateMachine.GetCurrentAnimationFrame() >= AttackInfo.AttackCheckInfo.AttackCheckStartFrame &&
            stateMachine.GetCurrentAnimationFrame() <= AttackInfo.AttackCheckInfo.AttackCheckEndFrame)
        {
            Vector2 overlapBoxOffset = AttackInfo.AttackCheckInfo.AttackOffset;
            overlapBoxOffset.x *= stateMachine.GetFaceDirection();
            Vector3 point = stateMachine.Collision2D.GetCenter() + overlapBoxOffset.Translate();
            Vector3 size = AttackInfo.AttackCheckInfo.AttackRange;
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(point, size);
        }
    }
}
