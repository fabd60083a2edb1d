/*
 * Makes an interactive scene exit. Player entry registers this trigger as InAreaTrigger and shows
 * the prompt, and exit clears both. The interaction arrives through NotifyObservers, which records
 * spawnPoint as the checkpoint together with this trigger and then calls MoveScene with
 * sceneReferenceData.
 */
using UnityEngine;

public class SceneTrigger : Trigger
{
    [SerializeField]
    private SceneReferenceData sceneReferenceData;
    
    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private InteractiveInGameUI interactiveInGameUI;

    private PlayerStateMachine triggeredPlayer = null;
    
    public override void NotifyObservers(ObserverType observerType)
    {
        base.NotifyObservers(observerType);
        
        // ~ 이전 씬/다음 씬으로 이동
        triggeredPlayer = Singleton<GameManager>.Instance.PlayerStateMachine;
        triggeredPlayer.PlayerRunTimeData.SetCheckPoint(spawnPoint.position, this);
        Singleton<GameManager>.Instance.MoveScene(sceneReferenceData);
    }

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        
        if (collider2D.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            // 미리 로딩 전 싱글턴 컴포넌트 등록
            triggeredPlayer = Singleton<GameManager>.Instance.PlayerStateMachine;
            // The prompt is registered only when GameManager currently holds a player.
            if (triggeredPlayer != null)
            {
                Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = this;
                interactiveInGameUI.SetTrigger(true);
            }
        }
    }
    
    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);

        // triggeredPlayer is assigned but never cleared, so after any player entry this check
        // passes on every later player exit.
        if (collider2D.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player && triggeredPlayer != null)
        {
            Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
            interactiveInGameUI.SetTrigger(false);
        }
    }
}
