/*
 * Makes a save point. Entry by the player, or by another collider while a player exists, runs
 * TrySave, and canSave limits this to one run per component instance. TrySave always moves the
 * scene's player spawn point here and then invokes OnSaveTriggerEnter. Only while the saved
 * IsActive flag is true does it also write the scene name, spawn position and facing into out-game
 * data and save both data sets. Its own persisted state is that IsActive flag, which LoadData also
 * applies as the GameObject's active state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InteractiveSaveTrigger : Trigger
{
    [SerializeField]
    private string triggerName = "Default";

    public UnityEvent OnSaveTriggerEnter;
    
    [SerializeField]
    private Transform spawnPoint;

    [FoldoutGroup("플레이어 스테이터스")]
    [SerializeField]
    private float addStamina = 90f;
    
    [SerializeField]
    private bool lookRight;

    [SerializeField]
    private Animator animator;
    
    private bool canSave = true;
    private bool isLoadActive = true;

    protected override void OnEnter(Collider2D other)
    {
        base.OnEnter(other);
        // For a player collider, base.OnEnter has already run OnPlayerEnter and TrySave, so
        // canSave is false here and the save does not repeat.
        if (Singleton<GameManager>.Instance.PlayerStateMachine != null && canSave)
        {
            TrySave();
        }
    }

    protected override void OnPlayerEnter(PlayerStateMachine player)
    {
        base.OnPlayerEnter(player);
        if (canSave)
        {
            TrySave();
        }
    }

    private void TrySave()
    {
        // Cleared before any work, and never set back in this class.
        canSave = false;
        Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData.OnStartSave();

        // A stored IsActive value overrides the one LoadData applied. A missing entry keeps the
        // current isLoadActive.
        var data = Singleton<GameManager>.Instance.DataManager.LoadInGameDataPartial(SaveKey("IsActive"));
        // A saved IsActive entry is recorded; the spawn point and the listeners are still updated
        // below.
        if (data != null && data.TryGetValue(SaveKey("IsActive"), out var isActiveObj) &&
            isActiveObj is bool _isActive)
        {
            isLoadActive = _isActive;
        }
        
        Singleton<GameManager>.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayerSpawnPoint = spawnPoint;

        // The full save happens only on the first activation. isLoadActive is then cleared, so
        // that false is what SaveData records.
        if (isLoadActive)
        {
            IsDataChanged = true;
            isLoadActive = false;
            
            if (IsDataChanged)
            {
                SceneRoot currentSceneRoot = transform.root.GetComponent<SceneRoot>();
                OutGameData outGameData = Singleton<GameManager>.Instance.DataManager.OutGameData;
                outGameData.CurrentSceneName = currentSceneRoot.SceneName;
                outGameData.CurrentSceneName = currentSceneRoot.SceneReferenceData.SceneReference.Name;
                outGameData.SpawnPoint = spawnPoint.position;
                // Facing is stored as a sign: 1 for right, -1 for left.
                outGameData.PlayerDirectionX = lookRight ? 1 : -1;
                
                Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
            }
            Singleton<GameManager>.Instance.DataManager.SaveInGameData();
        }

        OnSaveTriggerEnter?.Invoke();
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        // Unity's overloaded null check returns early when this component or its object has
        // already been destroyed.
        if (this == null || gameObject == null)
        {
            return;
        }

        if (data.TryGetValue(SaveKey("IsActive"), out var isActiveObj) && isActiveObj is bool isActive)
        {
            isLoadActive = isActive;
        }
        else
        {
            // 초기값은 활성화
            isLoadActive = true;
        }

        // A saved false deactivates the whole save point object, not just its collider.
        gameObject.SetActive(isLoadActive);
    }

    public override Dictionary<string, object> SaveData()
    {
        // This uses the "IsActive" key, while the base Trigger uses "isActive", so the two values
        // are stored under separate keys.
        if (!IsDataChanged)
        {
            return null;
        }

        IsDataChanged = false;
        Dictionary<string, object> data = new();
        data.Add(SaveKey("IsActive"), isLoadActive);

        return data;
    }
}
