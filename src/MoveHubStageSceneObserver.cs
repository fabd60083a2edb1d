/*
 * When notified, locks player input, records in the out-game data where the player came from and
 * where to go, saves it, and loads sceneReferenceData.
 */
using UnityEngine;

public class MoveHubStageSceneObserver : Observer
{
    [SerializeField]
    private SceneReferenceData sceneReferenceData;
    
    [SerializeField]
    private SceneReferenceData newSceneReferenceData;
    
    [SerializeField] 
    private bool isOutSameScene = true;

    public override void Notify(ISubject subject, ObserverType observerType)
    {
        base.Notify(subject, observerType);
        
        OnNotify();
    }

    protected override void OnNotify()
    {   
        DataManager dataManager = Singleton<GameManager>.Instance.DataManager;
        Singleton<GameManager>.Instance.PlayerStateMachine.inputController.SetInputable(false);
        // The current scene and spawn point are copied into the Before fields before being
        // overwritten, so this order must be kept.
        dataManager.OutGameData.BeforeSceneName = dataManager.OutGameData.CurrentSceneName;
        dataManager.OutGameData.BeforeSpawnPoint = dataManager.OutGameData.SpawnPoint;
        dataManager.OutGameData.CurrentSceneName = sceneReferenceData.SceneReference.Name;
        dataManager.OutGameData.SpawnPoint = Vector3.zero;
        dataManager.OutGameData.StageName = newSceneReferenceData.SceneReference.Name;
        // With isOutSameScene, the player's collider center is stored as the stage spawn point;
        // otherwise the origin is stored.
        dataManager.OutGameData.StageSpawnPoint = isOutSameScene ? Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter() : Vector3.zero;
        dataManager.SaveOutGameData();
        Singleton<GameManager>.Instance.MoveScene(sceneReferenceData);
    }

    public void OnEventNotify()
    { 
        OnNotify();
    }
}
