/*
 * When notified, and only if no scene is loading, optionally locks player input and calls
 * MoveSceneStage, which takes no scene argument here.
 */
using UnityEngine;

public class MoveStageSceneObserver : Observer
{   
    [SerializeField]
    private bool isPlayerStopped = true;

    public override void Notify(ISubject subject, ObserverType observerType)
    {
        base.Notify(subject,observerType);

        OnNotify();
    }

    protected override void OnNotify()
    {
        if (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            return;
        }
        
        // Input is left as it is when isPlayerStopped is false.
        if (isPlayerStopped)
        {
            Singleton<GameManager>.Instance.PlayerStateMachine.inputController.SetInputable(false);
        }
        
        Singleton<GameManager>.Instance.MoveSceneStage();
    }

    public void OnEventNotify()
    { 
        OnNotify();
    }
}
