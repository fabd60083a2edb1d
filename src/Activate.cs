/*
 * Shows and hides its object. The fade pair tweens a CanvasGroup on the same object independently
 * of Time.timeScale, while the TimeScale pair toggles the object and sets the global time scale to
 * 0 on show and 1 on hide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Activate : MonoBehaviour
{
    public void ButtonActiveOn()
    {
        ActiveOn();
    }

    public void ButtonActiveOff()
    {
        ActiveOff();
    }

    public void ActiveOn(float duration = 0.2f)
    {
        gameObject.SetActive(true);
        TryGetComponent<CanvasGroup>(out var cg);
        cg.DOFade(1, duration).SetUpdate(true);
    }

    public void ActiveOff(float duration = 0.2f)
    {
        TryGetComponent<CanvasGroup>(out var cg);
        // Alpha is forced to 1 first, so the fade-out always starts from fully visible.
        cg.alpha = 1;
        cg.DOFade(0, duration).SetUpdate(true);
    }

    public void ActiveOnTimeScale()
    {
        Singleton<GameManager>.Instance.TimeManager.SetGlobalTimeScale(0);
        gameObject.SetActive(true);
    }

    public void ActiveOffTimeScale()
    {
        Singleton<GameManager>.Instance.TimeManager.SetGlobalTimeScale(1);
        gameObject.SetActive(false);
    }
}
