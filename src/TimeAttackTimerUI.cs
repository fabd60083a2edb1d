/*
 * Shows a time-attack timer whose text callers set. StartTimer makes it fully visible at once, and
 * HideTimer fades it out over half a second. While enabled, it hides itself when the player dies
 * or before a scene change.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TimeAttackTimerUI : MonoBehaviour
{
    [SerializeField] private TMP_Text timerText;
    [SerializeField] private CanvasGroup canvasGroup;

    private void OnEnable()
    {
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(OnDead);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnSceneChanged);
    }

    private void OnDisable()
    {
        // Skips removing listeners when the game manager is already gone.
        if (Singleton<GameManager>.Instance == null)
            return;
        
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(OnDead);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnSceneChanged);
    }

    private void OnSceneChanged(SceneRoot arg0)
    {
        HideTimer();
    }

    private void OnDead(DamageInfo damageInfo = null)
    {
        HideTimer();
    }

    public void StartTimer()
    {
        // A HideTimer fade still running is killed first, so it cannot pull alpha back toward zero.
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
    }

    public void HideTimer()
    {
        canvasGroup.DOFade(0, 0.5f);
    }

    public void SetTimerText(string text)
    {
        timerText.text = text;
    }
}
