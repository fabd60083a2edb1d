/*
 * A Model that holds the player's state for a run: HP, stamina, skill points, money, reward,
 * ability flags and the last checkpoint. It raises ModelEventType events through OnEvent when
 * these change. Initialize must run first, because it stores the PlayerStateMachine that the
 * PlayerHp setter and AddStamina dereference, and it copies the maximums from that machine's
 * combat profile. PlayerDataInitialize copies state from another instance, and Reset clears
 * progress fields. SetCheckPoint records the trigger pair and current scene used by IsSameTrigger
 * and IsBeforeTrigger.
 */
using UnityEngine;

[System.Serializable]
public class PlayerRunTimeData : Model
{
    public int SceneIndex;
    public int Estus;
    
    public Trigger CurrentTrigger;
    public Trigger BeforeTrigger;

    [SerializeField] private bool canStrongAttack = false;
    [SerializeField] private bool canThrowShuriken = false;

    [SerializeField] private int reward;
    [SerializeField] private int money;
    private int playerHp;

    public float MaxStamina;
    public float MaxSkillPoint { get; set; } = 100f;
    public float Stamina;
    
    /// <summary>
    /// isInfo marks whether a checkpoint has been set. Reset restores (Vector3.zero, false) through
    /// default.
    /// </summary>
    public (Vector3 checkPoint, bool isInfo) CheckPointInfo = (Vector3.zero, false);

    private PlayerStateMachine playerStateMachine;

    /// <summary>
    /// Setting either ability flag notifies observers: the strong attack flag raises Default, and
    /// the shuriken flag raises Init.
    /// </summary>
    public bool CanStrongAttack
    {
        get => canStrongAttack;
        set
        {
            canStrongAttack = value;
            OnEvent(ModelEventType.Default);
        }
    }

    public bool CanThrowShuriken
    {
        get => canThrowShuriken;
        set
        {
            canThrowShuriken = value;
            OnEvent(ModelEventType.Init);
        }
    }

    public int Reward  { get => reward; set => reward = value; }
    public int Money { get => money; set => money = value; }

    /// <summary>
    /// The setter passes the raw value to the state machine without clamping and without an
    /// HpChanged event. SetPlayerHp adds both.
    /// </summary>
    public int PlayerHp
    {
        get => playerHp;
        set
        {
            playerHp = value;
            playerStateMachine.UpdatePlayerHp(playerHp);
        }
    }

    public void Initialize(PlayerStateMachine stateMachine)
    {
        playerStateMachine = stateMachine;

        MaxStamina = playerStateMachine.combatProfile.MaxStamina;
        MaxSkillPoint = playerStateMachine.combatProfile.MaxSkillPoint;

        Stamina = MaxStamina;
        SetPlayerHp(Singleton<GameManager>.Instance.DataManager.OutGameData.StoryModeHp);
        OnEvent(ModelEventType.Init);
    }
        
    /// <summary>
    /// Keeps this instance's state machine and MaxSkillPoint, and does not copy SkillPoint. HP is
    /// reset to the story-mode value rather than copied. canStrongAttack is written to the field,
    /// so only the shuriken flag raises its event.
    /// </summary>
    public void PlayerDataInitialize(PlayerRunTimeData runTimeData)
    {
        Stamina = runTimeData.Stamina;
        MaxStamina = runTimeData.MaxStamina;
        Money = runTimeData.Money;
        Reward = runTimeData.Reward;
        SceneIndex = runTimeData.SceneIndex;
        CheckPointInfo = runTimeData.CheckPointInfo;
        CurrentTrigger = runTimeData.CurrentTrigger;
        BeforeTrigger = runTimeData.BeforeTrigger;
        CanThrowShuriken = runTimeData.canThrowShuriken;
        canStrongAttack = runTimeData.CanStrongAttack;

        SetPlayerHp(Singleton<GameManager>.Instance.DataManager.OutGameData.StoryModeHp);
        OnEvent(ModelEventType.Init);
    }

    /// <summary>
    /// Leaves HP, stamina and skill points untouched. Among the setters used here, only
    /// CanThrowShuriken raises an event.
    /// </summary>
    public void Reset()
    {
        Money = 0;
        Reward = 0;
        SceneIndex = 0;
        CheckPointInfo = default;
        CurrentTrigger = null;
        BeforeTrigger =null;
        CanThrowShuriken = false;
        canStrongAttack = false;
    }

    /// <summary>
    /// Shifts the current trigger into BeforeTrigger first. After reaching A and then B,
    /// IsSameTrigger(B) and IsBeforeTrigger(A) are both true. Setting the same trigger twice leaves
    /// it in both slots.
    /// </summary>
    public void SetCheckPoint(Vector3 _checkPoint, Trigger _trigger)
    {
        BeforeTrigger = CurrentTrigger;
        CurrentTrigger = _trigger;

        SceneIndex = Singleton<GameManager>.Instance.CurrentGameSequenceManager.CurrentSceneRoot.BuildIndex;
        
        CheckPointInfo.checkPoint = _checkPoint;
        CheckPointInfo.isInfo = true;
    }

    public void SetPlayerHp(int _value)
    {
        // With a story HP of 5, SetPlayerHp(7) stores 5 and SetPlayerHp(-2) stores 0.
        PlayerHp = Mathf.Clamp(_value,0,Singleton<GameManager>.Instance.DataManager.OutGameData.StoryModeHp);
        OnEvent(ModelEventType.HpChanged);
    }

    public void AddMoney(int _value)
    {
        Money += _value;
        OnEvent(ModelEventType.MoneyChanged);
    }

    public void AddPlayerHp(int _value)
    {
        SetPlayerHp(PlayerHp + _value);
    }

    /// <summary>
    /// With StaminaIncreaseAmount at 10, a gain of 15 raises KillStaminaCharge (when _isKill is
    /// set) or Default, and then StaminaCharged. A gain of 10, or a negative cost, raises only
    /// StaminaCharged.
    /// </summary>
    public void AddStamina(float _value, bool _isKill = false)
    {
        Stamina = Mathf.Clamp(Stamina + _value, 0, MaxStamina);

        if (_value > playerStateMachine.combatProfile.StaminaIncreaseAmount)
        {
            OnEvent(_isKill ? ModelEventType.KillStaminaCharge : ModelEventType.Default);
        }

        OnEvent(ModelEventType.StaminaCharged);
    }

    public void SetReward(int _value)
    {
        Reward = _value;
        OnEvent(ModelEventType.RewardChanged);
    }

    /// <summary>
    /// Starts at 0, and Initialize does not set it. AddSkillPoint clamps the result to
    /// 0..MaxSkillPoint.
    /// </summary>
    public float SkillPoint { get; set; }

    public void AddSkillPoint(float _value)
    {
        SkillPoint = Mathf.Clamp(SkillPoint + _value, 0f, MaxSkillPoint);
        OnEvent(ModelEventType.SkillPointChanged);
    }

    public bool IsSameTrigger(Trigger _trigger)
    {
        // A null trigger never matches, so both checks return false before any checkpoint is set.
        return CurrentTrigger != null && CurrentTrigger == _trigger;
    }

    public bool IsBeforeTrigger(Trigger _trigger)
    {
        return BeforeTrigger != null && BeforeTrigger == _trigger;
    }

    public void CantShurikenDash()
    {
        OnEvent(ModelEventType.LessStamina);
    }

    public void PlayerRespawnStart()
    {
        OnEvent(ModelEventType.PlayerRespawn);
    }

    public void OnBuffChanged(BuffInfo buff)
    {
        OnEvent(ModelEventType.BuffChanged);
    }

    public void OnStartSave()
    {
        OnEvent(ModelEventType.Save);
    }

    public override void OnUpdate<T>(T presenter)
    {
        base.OnUpdate(presenter);
    }
}
