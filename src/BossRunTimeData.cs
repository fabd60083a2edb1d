/*
 * Holds a boss's hit points, stamina and lives as plain fields. Initialize fills them, and the Add
 * methods then change them through the Set methods, which clamp each value between zero and its
 * maximum and raise a model event after every change.
 */
using UnityEngine;

public class BossRunTimeData : Model
{
    public float CurrentHp;

    public float CurrentStamina;

    public float MaxHp;

    public float MaxStamina;

    public int MaxLife;

    public int CurrentLife;

    /// <summary>
    /// Must run before any Add call, because the maximums start at zero and earlier changes would
    /// clamp every value to 0.
    /// </summary>
    public void Initialize(BossInGameEntity inGameEntity, int maxLife)
    {
        CurrentHp = inGameEntity.GetMaxHealth();
        MaxHp = inGameEntity.GetMaxHealth();
        CurrentStamina = inGameEntity.defenceComponent.MaximumDefence;
        MaxStamina = inGameEntity.defenceComponent.MaximumDefence;
        MaxLife = maxLife;
        CurrentLife = maxLife;

        OnEvent(ModelEventType.Init);
    }

    public void AddHp(float _hp) => SetHp(this.CurrentHp + _hp);

    public void AddStamina(float _stamina) => SetStamina(this.CurrentStamina + _stamina);

    public void OnStaminaChanged(DamageInfo damageInfo) => AddStamina(damageInfo.Amount);

    public void AddLife(int _life) => SetLife(this.CurrentLife + _life);

    /// <summary>
    /// For example, with MaxHp 100 and CurrentHp 30, AddHp(-50) clamps -20 to 0 and still raises
    /// HpChanged.
    /// </summary>
    protected void SetHp(float _hp)
    {
        this.CurrentHp = Mathf.Clamp(_hp, 0, this.MaxHp);
        OnEvent(ModelEventType.HpChanged);
    }

    protected void SetStamina(float _stamina)
    {
        this.CurrentStamina = Mathf.Clamp(_stamina, 0, this.MaxStamina);
        OnEvent(ModelEventType.StaminaCharged);
    }

    protected void SetLife(int _life)
    {
        this.CurrentLife = Mathf.Clamp(_life, 0, this.MaxLife);
        OnEvent(ModelEventType.LifeChanged);
    }
}
