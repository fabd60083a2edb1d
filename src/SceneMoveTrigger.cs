/*
 * Sends the player to the next stage given by sceneReferenceData when the player enters outside a
 * scene load. With maintainInputOnTransition set, it first makes the player invincible, resets the
 * dash and holds maintainInputDirection as input across the transition.
 */
using UnityEngine;

public class SceneMoveTrigger : Trigger
{
    [SerializeField]
    private SceneReferenceData sceneReferenceData;

    [SerializeField]
    private bool maintainInputOnTransition = false;

    [SerializeField]
    private Vector2 maintainInputDirection = Vector2.zero;

    protected override void OnEnter(Collider2D collider2D)
    {
        // A return inside base.OnEnter does not end this method, so the loading check is repeated
        // below.
        base.OnEnter(collider2D);

        // 씬 로딩 중에는 트리거 무시
        if (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            return;
        }

        if (collider2D.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            if (maintainInputOnTransition)
            {
                Singleton<GameManager>.Instance.PlayerStateMachine.Entity.IsInvincible = true;
                Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.ResetDash();
                Singleton<GameManager>.Instance.PlayerStateMachine.inputController.SetMaintainInput(true, maintainInputDirection);
            }
            Singleton<GameManager>.Instance.MoveScene2NextStage(sceneReferenceData);
        }
    }
}
