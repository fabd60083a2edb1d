/*
 * Makes a wind pad that buffs the player. Entering heals in story mode and grants stamina only the
 * first time, since staminaOnce is never reset. It then starts one buff cycle. The cycle waits
 * until the player leaves the Spawn state, then requests a move-speed buff. After that it waits
 * for the animator to leave its transition and the "Ready" state and for the cooldown to pass.
 * Finally it sets the "Off" trigger and clears the coroutine handle, which lets the pad fire
 * again.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class MoveSpeedChangeTrigger : Trigger
{
    [FoldoutGroup("플레이어 스테이터스")]
    [SerializeField]
    private float moveSpeedIncreaseTime;
    
    [FoldoutGroup("플레이어 스테이터스")]
    [SerializeField]
    private float addStaminaAmount;

    [FoldoutGroup("플레이어 스테이터스")]
    [SerializeField]
    private float triggerCoolTime = 5f;
    
    [FoldoutGroup("플레이어 스테이터스")]
    [SerializeField]
    private Animator animator;
    
    private bool staminaOnce = false;
    private Coroutine defurredBuffCoroutine = null;
    private float coolTime = 0f;

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        BuffStart();
    }

    protected override void OnPlayerEnter(PlayerStateMachine player)
    {
        base.OnPlayerEnter(player);
        BuffStart();
    }

    /// <summary>
    /// 트리거 발동 시 호출하는 함수
    /// </summary>
    private void BuffStart()
    {
        // The player is taken from GameManager, not from the entering collider.
        var player = Singleton<GameManager>.Instance.PlayerStateMachine;
           
        // 해당 트리거 입장 시 체력 100 채워줌 - 현재 스토리만
        if (Singleton<GameManager>.Instance.DataManager.OutGameData.IsStoryMode)
        {
            player.PlayerRunTimeData.AddPlayerHp(100); 
        }
            
        // 안 막혀있을 때는 더 누를 수 있도록- 
        if (!staminaOnce)
        {
            player.StaminaChangeEffectRoutine();
            player.PlayerRunTimeData.AddStamina(addStaminaAmount, false); 
            staminaOnce = true;
        }
            
        // A non-null handle means a cycle is still running. This stops a second start when
        // BuffStart runs from both OnPlayerEnter and OnEnter for a single player entry.
        if (defurredBuffCoroutine == null)
        {
            animator.SetTrigger("On");
            defurredBuffCoroutine = StartCoroutine(DefurredRequestBuff(player));
            EventReference signalSfx;
            Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("WindBuffTrigger", out signalSfx);
            var player_dash = Singleton<FmodSfxPool>.Instance.Borrow(signalSfx, transform);
            player_dash.start();
        }
    }

    private IEnumerator DefurredRequestBuff(PlayerStateMachine player)
    {
        // 스폰 중 트리거 발동 시, 스폰 끝난 후에 바람 버프 동작되도록
        if (player.CurrentStateType == PlayerStateType.Spawn)
        {
            yield return new WaitUntil(() => !(Singleton<GameManager>.Instance.PlayerStateMachine.CurrentStateType ==  PlayerStateType.Spawn));
        }

        // Level 0 becomes 1, and any other level is kept. For example, level 2 stays 2 and selects
        // WindBuffDurations[2] as the duration.
        var newMoveSpeedLevel = player.Entity.BuffInfo.MoveSpeedLevel == 0 ? 1 : player.Entity.BuffInfo.MoveSpeedLevel;
        BuffInfo buffInfo = new BuffInfo
        {
            MoveSpeedLevel = newMoveSpeedLevel
        };
        player.Entity.BuffComponent.RequestBuff(buffInfo, player.combatProfile.WindBuffDurations[newMoveSpeedLevel]);

        // coolTime is an absolute time. If Time.time is 10 and triggerCoolTime is 5, the pad stays
        // on until 15.
        coolTime = Time.time + triggerCoolTime;
        
        while(animator.IsInTransition(0))
        {
            yield return null;
        }
        
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Ready"))
        {
            yield return null; 
        }                   // Idle 끝나기까지 대기

        while (Time.time < coolTime)
        {
            yield return null; 
        }  // 쿨타임 대기

        animator.SetTrigger("Off");
        coolTime = 0f;
        // Clearing the handle is what lets the next entry start a new cycle.
        defurredBuffCoroutine = null;
    }

    

    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);
    }
}
