/*
 * Fades a CanvasGroup on the same object in before a scene transition and out after the scene has
 * changed, by listening from Start to both events of the scene translation manager. The fade-in
 * starts after waitingTime seconds and is skipped while the player state is Dead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeUIObserer : MonoPresenter
{
    private CanvasGroup canvasGroup;
    private PlayerRunTimeData runTimeData;
    
    [SerializeField]
    private float waitingTime = 1f;
    [SerializeField]
    private float fadeDuration = 1f;

    private void Start()
    {
        TryGetComponent(out canvasGroup);

        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneTransition.AddListener(TailOn);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneChanged.AddListener(TailOff);
    }

    private void TailOn(SceneRoot arg0)
    {
        if (Singleton<GameManager>.Instance.PlayerStateMachine.CurrentStateType == PlayerStateType.Dead)
        {
            return;
        }

        canvasGroup.DOFade(1, fadeDuration).SetDelay(waitingTime);
    }
    private void TailOff(SceneRoot arg0)
    {
        canvasGroup.DOFade(0, fadeDuration);
    }
}
