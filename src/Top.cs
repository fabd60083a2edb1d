/*
 * Fades its CanvasGroup in or out with DOTween, independently of Time.timeScale. OffTop
 * deactivates the object when its fade ends, and OnTop activates the object first, looking the
 * CanvasGroup up again if Start has not yet run.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class Top : MonoBehaviour
{
    public GameObject obj;
    private CanvasGroup canvasGroup;
    public bool isRoot;
    public float fadeDuration = 0.2f;
    private void Start()
    {
        TryGetComponent(out canvasGroup);
    }

    private void Reset()
    {
        obj = gameObject;
    }

    public void OffTop()
    {
        canvasGroup.DOFade(0, fadeDuration).SetUpdate(true).OnComplete(()=>gameObject.SetActive(false));
    }

    public void OnTop()
    {
        gameObject.SetActive(true);
        if (canvasGroup == null) TryGetComponent(out canvasGroup);
        canvasGroup.DOFade(1, fadeDuration).SetUpdate(true);
    }
}
