using System.Collections.Generic;
using Enemy.StateMachine;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The entity of an enemy, driven by its EnemyStateMachine. Its maximum health comes from the
/// machine's profile. While the machine is in the Defence state, hits wear down the defence
/// gauge instead of health until the gauge is empty.
/// </summary>
public class EnemyInGameEntity : CharacterInGameEntity
{
    [SerializeField] private bool isKnockBack = true;
    [SerializeField] private GameObject defenceUI;

    public DefenceComponent defenceComponent = new DefenceComponent();
    public StaminaComponent staminaComponent = new StaminaComponent();

    /// <summary>
    /// Raised with this entity once its death is final.
    /// </summary>
    public UnityEvent<EnemyInGameEntity> onDeadCallback = new UnityEvent<EnemyInGameEntity>();

    public EnemyStateMachine EnemyStateMachine { get; private set; }

    /// <summary>
    /// The last hit this entity accepted.
    /// </summary>
    public DamageInfo LastDamageInfo { get; private set; }

    public bool IsKnockBack => isKnockBack;

    /// <summary>
    /// False for enemies whose saved state must not be restored, such as respawned ones.
    /// </summary>
    public bool IsLoaded { get; set; } = true;

    public float Defence => defenceComponent.Defence;

    protected override float MaximumHealth => EnemyStateMachine != null ? EnemyStateMachine.Profile.f_maximumHealth : 0f;

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Links the machine and starts the enemy fresh: full health and defence, the common
    /// shuriken-dash cost and no weak point.
    /// </summary>
    public void Initialize(EnemyStateMachine stateMachine)
    {
        EnemyStateMachine = stateMachine;
        Health = MaximumHealth;
        if (stateMachine.Profile != null)
        {
            defenceComponent.SetMaxDefence(stateMachine.Profile.MaximumDefence);
        }

        if (stateMachine.commonEnemyProfile != null)
        {
            staminaComponent.SetStaminaCost(stateMachine.commonEnemyProfile.StaminaCost);
        }

        EnemyWeakPointComponent.ResetWeakPoint();
    }

    public void DefenceAllFill()
    {
        defenceComponent.SetMaxDefence(defenceComponent.MaximumDefence);
        SetActiveDefenceUI(true);
    }

    public void SetActiveDefenceUI(bool isActive)
    {
        if (defenceUI != null)
        {
            defenceUI.SetActive(isActive);
        }
    }

    public void SetStaminaCost(float staminaCost)
    {
        staminaComponent.SetStaminaCost(staminaCost);
    }

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        if (damageInfo.Amount > 0f && defenceComponent.Defence > 0f
            && EnemyStateMachine != null && EnemyStateMachine.CurrentStateType == EnemyStateType.Defence)
        {
            defenceComponent.RequestDefence(new DamageInfo
            {
                Amount = -damageInfo.Amount,
                Source = damageInfo.Source,
                AttackType = damageInfo.AttackType
            });
            return false;
        }

        return true;
    }

    protected override void OnHealthChangeAccepted(DamageInfo damageInfo)
    {
        LastDamageInfo = damageInfo;
        base.OnHealthChangeAccepted(damageInfo);
    }

    protected override void OnDeathSettled(DamageInfo damageInfo)
    {
        base.OnDeathSettled(damageInfo);
        onDeadCallback.Invoke(this);
    }

    /// <summary>
    /// A respawned enemy (IsLoaded false) ignores the save.
    /// </summary>
    public override void LoadData(Dictionary<string, object> data)
    {
        if (!IsLoaded)
        {
            return;
        }

        base.LoadData(data);
    }
}
