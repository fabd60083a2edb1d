/*
 * Player health entity that defers to its state machine: maximum health comes from the combat
 * profile, and the current state decides whether to accept a health change. Saving stores the
 * run-time data object under a keyed entry. Loading starts from freshly initialized data and swaps
 * in the saved object when one exists. Initialize must run first, because every member reads
 * PlayerStateMachine.
 */
using System.Collections.Generic;

public class PlayerInGameEntity : CharacterInGameEntity
{
    public PlayerStateMachine PlayerStateMachine { get; private set; }
    
    protected override float MaximumHealth => PlayerStateMachine.combatProfile.MaxHp;

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        return PlayerStateMachine.GetCurrentState().AcceptHealthChange(ref damageInfo);
    }

    public void Initialize(PlayerStateMachine stateMachine)
    {
        PlayerStateMachine = stateMachine;
    }

    public override Dictionary<string, object> SaveData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add(SaveKey("RunTimeData"), PlayerStateMachine.PlayerRunTimeData);

        return data;
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        var playerRunTimeData = new PlayerRunTimeData();
        playerRunTimeData.Initialize(PlayerStateMachine);

        if (data.TryGetValue(SaveKey("RunTimeData"), out var runTimeData))
        {
            playerRunTimeData = (PlayerRunTimeData)runTimeData;
        }

        // Whichever object was chosen is applied, and then the Default event is raised.
        PlayerStateMachine.PlayerRunTimeData.PlayerDataInitialize(playerRunTimeData);
        PlayerStateMachine.PlayerRunTimeData.OnEvent(ModelEventType.Default);
    }
}
