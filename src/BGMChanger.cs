/*
 * Stops a boss music emitter when the player dies or just before a scene change, and exposes
 * PlayBossBGM to start it.
 */
using UnityEngine;
using FMODUnity;

public class BGMChanger : MonoBehaviour
{
    public StudioEventEmitter bossEmitter;

    void Start()
    {
        // Both listeners are removed in OnDestroy, so they do not outlive this object.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(StopBossBGM);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
    }

    private void OnDestroy()
    {
        // PlayerStateMachine is checked for null before its death event is unsubscribed; the
        // scene-change listener is removed without that check.
        if (Singleton<GameManager>.Instance.PlayerStateMachine != null)
            Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(StopBossBGM);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnBeforeSceneChanged);
    }
    
    private void OnBeforeSceneChanged(SceneRoot arg0)
    {
        bossEmitter?.Stop();
    }
    public void StopBossBGM(DamageInfo arg0)
    {
        bossEmitter.Stop();
    }
    public void PlayBossBGM()
    {
        bossEmitter.Play();
    }
}
