/*
 * Lets a timeline overwrite chosen fields of the out-of-game save data and then save it. Each
 * value in OutGameDataConfig is paired with a Modify flag, and Execute copies a value only when
 * its flag is set, so fields that are not flagged keep what DataManager already holds. Reward and
 * the save trigger name are written through setter methods; all other fields are assigned
 * directly. SaveOutGameData runs once after every copy is done.
 */
using System;
using UnityEngine;

/// <summary>
/// Optional overrides edited in the inspector. A default below takes effect only when its Modify
/// flag is on: enabling ModifyStoryModeStamina without editing the value writes 1.
/// </summary>
[Serializable]
public class OutGameDataConfig
{
    [Header("Player Stats")]
    public bool ModifyPlayerDeadCount;
    public int PlayerDeadCount;
    
    public bool ModifyReward;
    public int Reward;
    
    public bool ModifyPlayTime;
    public float PlayTime;
    
    public bool ModifyPlayerDirectionX;
    /// <summary>
    /// Defaults to 1, so turning on the flag without editing writes a direction of 1, not 0.
    /// </summary>
    public float PlayerDirectionX = 1f;

    [Header("Scene Data")]
    public bool ModifySaveTriggerName;
    public string SaveTriggerName = "";
    
    public bool ModifyCurrentSceneName;
    public string CurrentSceneName = "";
    
    public bool ModifyBeforeSceneName;
    public string BeforeSceneName = "";
    
    public bool ModifyStageName;
    public string StageName = "";
    
    [Header("Spawn Points")]
    public bool ModifySpawnPoint;
    public Vector3 SpawnPoint = Vector3.zero;
    
    public bool ModifyBeforeSpawnPoint;
    public Vector3 BeforeSpawnPoint = Vector3.zero;

    [Header("Game Mode")]
    public bool ModifyIsStoryMode;
    public bool IsStoryMode;
    
    public bool ModifyStoryModeStamina;
    public int StoryModeStamina = 1;
}

[CreateAssetMenu(fileName = "OutGameDataInjectCommand", menuName = "ScriptableObj/Timeline/Commands/OutGameDataInjectCommand", order = 1)]
public class OutGameDataInjectCommand : Command
{
    [SerializeField] private OutGameDataConfig config = new OutGameDataConfig();
    
    public override void Execute<T>(T type)
    {
        // Fields are applied in declaration order. With every flag off, the method still saves the
        // unchanged data.
        OutGameData outGameData = Singleton<GameManager>.Instance.DataManager.OutGameData;

        if (config.ModifyPlayerDeadCount)
            outGameData.PlayerDeadCount = config.PlayerDeadCount;
        if (config.ModifyReward)
            outGameData.SetReward(config.Reward);
        if (config.ModifyPlayTime)
            outGameData.PlayTime = config.PlayTime;
        if (config.ModifyPlayerDirectionX)
            outGameData.PlayerDirectionX = config.PlayerDirectionX;

        if (config.ModifySaveTriggerName)
            outGameData.SetSaveTriggerName(config.SaveTriggerName);
        if (config.ModifyCurrentSceneName)
            outGameData.CurrentSceneName = config.CurrentSceneName;
        if (config.ModifyBeforeSceneName)
            outGameData.BeforeSceneName = config.BeforeSceneName;
        if (config.ModifyStageName)
            outGameData.StageName = config.StageName;

        if (config.ModifySpawnPoint)
            outGameData.SpawnPoint = config.SpawnPoint;
        if (config.ModifyBeforeSpawnPoint)
            outGameData.BeforeSpawnPoint = config.BeforeSpawnPoint;

        if (config.ModifyIsStoryMode)
            outGameData.IsStoryMode = config.IsStoryMode;
        if (config.ModifyStoryModeStamina)
            outGameData.StoryModeStamina = config.StoryModeStamina;
        
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
    }
}
