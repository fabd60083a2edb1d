/*
 * Screen transition overlay and a hold-to-skip indicator for cutscenes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SceneTranslationUI : MonoBehaviour
{
    [SerializeField] private float translationImageDuration = 1f;
    [SerializeField] private Image translationImg;
    public DeathUI deathUI;

    public Image cutSceneSkipImg;

    private CanvasGroup cutSceneSkipCG;

    private void Start()
    {
        cutSceneSkipImg.TryGetComponent(out cutSceneSkipCG);
    }

    public Tween SetTranslation(bool isShow)
    {
        // SetUpdate(true) runs the fade on unscaled time, so it plays even when the time scale is
        // zero.
        if (!isShow)
        return translationImg.DOFade(0, translationImageDuration).SetUpdate(true);
        

        return translationImg.DOFade(1, translationImageDuration).SetUpdate(true);
    }

    public void StartCutSceneSkip(float value, float maxValue)
    {
        var per = value / maxValue;
        cutSceneSkipImg.fillAmount = per;
        // Alpha leads the fill by 0.5: at 20% fill the indicator is 70% opaque, and it is fully
        // opaque from half fill.
        cutSceneSkipCG.alpha = Mathf.Clamp01(per + 0.5f);
    }

    public void ResetCutSceneSkipImg()
    {
        cutSceneSkipImg.fillAmount = 0;
        cutSceneSkipCG.alpha = 0;
    }
}
