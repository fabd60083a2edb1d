/*
 * When notified, or when OnEventNotify is called directly, sends the game back to the scene stored
 * as BeforeSceneName in the out-game data, using MoveScene2NextStage.
 */
using UnityEngine;

public class MoveBeforeSceneObserver : Observer
{
    public override void Notify(ISubject subject, ObserverType observerType)
    {
        base.Notify(subject,observerType);

        OnNotify();
    }

    protected override void OnNotify()
    {
        Singleton<GameManager>.Instance.MoveScene2NextStage(Singleton<GameManager>.Instance.DataManager.OutGameData.BeforeSceneName, true);
    }

    public void OnEventNotify()
    {
        OnNotify();
    }
}
