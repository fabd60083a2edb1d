using UnityEngine;
using FMODUnity;

/// <summary>
/// Starts the boss music on request and stops it on player death or before a scene change.
/// </summary>
public class BGMChanger : MonoBehaviour
{
    public StudioEventEmitter bossEmitter;

    void Start()
    {
        // Listeners are added without removal, so they outlive this object if it is destroyed
        // first.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(StopBossBGM);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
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
