/*
 * When notified, moves to the stage in sceneReferenceData, optionally locking player input first.
 * MainMenuMoveNotify goes to the main menu instead.
 */
using UnityEngine;

public class MoveSceneObserver : Observer
{
    [SerializeField]
    private SceneReferenceData sceneReferenceData;
    
    [SerializeField]
    private bool isPlayerStopped = true;

    public override void Notify(ISubject subject, ObserverType observerType)
    {
        base.Notify(subject,observerType);

        OnNotify();
    }

    protected override void OnNotify()
    {
        // Notifications during a scene load are dropped, so overlapping calls do nothing while
        // loading. MainMenuMoveNotify has no such check.
        if (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            return;
        }
        
        if (isPlayerStopped)
        {
            Singleton<GameManager>.Instance.PlayerStateMachine.inputController.SetInputable(false);
        }
        
        Singleton<GameManager>.Instance.MoveScene2NextStage(sceneReferenceData);
    }

    public void OnEventNotify()
    {
        OnNotify();
    }
    
    public void MainMenuMoveNotify()
    {
        Singleton<GameManager>.Instance.MainMenuScene();
    }
}
