/*
 * Holds one save slot's out-of-game progress (scene and spawn data, reward, play time, equipped
 * skill and story-mode settings) as a serializable Model. Setters raise model events through
 * OnEvent when a value changes. The story-mode toggle and reward setters also push values into
 * GameManager.Instance's player runtime data, so that object must exist before they are called.
 */
using System;
using VelvaBex.SerializableDictionary;
using UnityEngine;

[Serializable]
public class OutGameData : Model
{
    public int SaveDataIndex;
    public string SaveTriggerName = "";
    public string CurrentSceneName = "";
    public string BeforeSceneName = "";
    public string StageName = "";
    public string DataFileTime = "";
    public int PlayerDeadCount;
    public int Reward;
    public SerializableDictionary<PlayerSkillType, bool> PlayerSkills = new SerializableDictionary<PlayerSkillType, bool>();
    public float PlayerDirectionX = 1;
    public float PlayTime;
    public Vector3 StageSpawnPoint;
    public Vector3 SpawnPoint = Vector3.zero;
    public Vector3 BeforeSpawnPoint = Vector3.zero;
    [SerializeField] private bool isStoryMode;
    private const int storyModeHp = 3;
    private const int defaultModeHp = 1;
    private int storyModeStamina = 1;

    public OutGameData(int saveDataIndex = 0)
    {
        SaveDataIndex = saveDataIndex;
    }

    /// <summary>
    /// Clears progress and settings but leaves SaveDataIndex, DataFileTime and PlayerSkills as they
    /// are.
    /// </summary>
    public void Reset()
    {
        SpawnPoint = Vector3.zero;
        BeforeSpawnPoint = Vector3.zero;
        PlayerDeadCount = 0;
        Reward = 0;
        PlayTime = 0;
        PlayerDirectionX = 1;
        SaveTriggerName = "";
        CurrentSceneName = "";
        BeforeSceneName = "";
        StageName = "";
        StageSpawnPoint = Vector3.zero;
        isStoryMode = false;
        storyModeStamina = 1;
    }
    public bool IsStoryMode {
        get => isStoryMode;
        set {
            // Returning early on an unchanged value skips both the HP reset and the SettingChanged
            // event.
            if (isStoryMode == value)
                return;
            
            isStoryMode = value;
            // The flag is assigned first so StoryModeHp already reflects it: turning story mode on
            // sets HP to 3, turning it off sets 1.
            GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.SetPlayerHp(StoryModeHp);
            OnEvent(ModelEventType.SettingChanged);
        }
    }
    
    public int StoryModeHp => isStoryMode ? storyModeHp : defaultModeHp;

    public int StoryModeStamina {
        get => storyModeStamina;
        set {
            if (storyModeStamina == value)
                return;
            
            storyModeStamina = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    public void SetReward(int reward)
    {
        Reward = reward;
        GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.SetReward(Reward);
    }

    public void AddReward(int reward)
    {
        Reward += reward;
        // Routes through SetReward so the runtime data gets the new total; for example, Reward 5
        // plus 3 sends 8.
        SetReward(Reward);
    }
    
    public void EquipSkill(PlayerSkillType skillType)
    {
        // Rebuilding the map leaves exactly one true entry; if skillType is None, None becomes the
        // only true key.
        PlayerSkills.Clear();
        
        foreach (PlayerSkillType type in Enum.GetValues(typeof(PlayerSkillType)))
        {
            if (type == PlayerSkillType.None)
                continue;
            PlayerSkills[type] = false;
        }

        PlayerSkills[skillType] = true;
        
        OnEvent(ModelEventType.SkillSwitched);
    }
    
    public void SetSaveTriggerName(string triggerName)
    {
        // Null, empty or repeated names are ignored, so MapChanged fires only on an actual change.
        if(!string.IsNullOrEmpty(triggerName) && SaveTriggerName != triggerName)
        {
            SaveTriggerName = triggerName;
            OnEvent(ModelEventType.MapChanged);
        }
    }
    
    public void ShowMapName()
    {
        OnEvent(ModelEventType.MapNameShow);
    }
}
