/*
 * Image button that highlights on hover and, once clicked, stays selected until ResetButton is
 * called. Entering adds an outline and scales the image up, exiting removes both, and both are
 * skipped while the button is selected. A click darkens the image, plays a press-and-release
 * scale, and notifies attached presenters through OnEvented. The material is cloned per instance,
 * so keyword and color changes stay on this button only.
 */
using DG.Tweening;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeSelectButtonUI : MonoView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private Image selectImage;
    public Image SelectImage => selectImage;

    public SelectableButtonUI SelectableButton { get; set; }
    public bool IsSelected { get; private set; }

    private Material nowMaterial;
    private Vector3 currentScale;

    private Tween colrTween;
    public bool ClickEventEnable { get; set; } = true;

    private void Awake()
    {
        nowMaterial = selectImage.material;
        nowMaterial = Instantiate(nowMaterial);
        selectImage.material = nowMaterial;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsSelected) return;
        nowMaterial.EnableKeyword("OUTBASE_ON");
        nowMaterial.SetColor("_OutlineColor", CoroutinUtil.HexToColor("#00C7FF"));
        currentScale = Vector3.one * 1.2f;
        // The running scale tween is killed first, so enter, exit and click never overlap.
        selectImage.rectTransform.DOKill();
        selectImage.rectTransform.DOScale(currentScale, 0.25f).SetEase(Ease.OutBack);
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if (IsSelected) return;
        nowMaterial.DisableKeyword("OUTBASE_ON");
        currentScale = Vector3.one;
        selectImage.rectTransform.DOKill();
        selectImage.rectTransform.DOScale(currentScale, 0.25f).SetEase(Ease.OutBack);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // When ClickEventEnable is false, a click does nothing: no selection, no tween and no
        // event.
        if (!ClickEventEnable) return;
        IsSelected = true;
        
        nowMaterial.SetColor("_OutlineColor", Color.white);

        colrTween?.Kill();
        // White times 0.4 scales every channel, alpha included, so the image turns dim and partly
        // transparent. The previous color tween is killed first so that only one tween drives the
        // color.
        colrTween = selectImage.DOColor(Color.white * 0.4f, 0.2f);
        selectImage.rectTransform.DOKill();
        selectImage.rectTransform.DOScale(Vector3.one * 0.9f, 0.1f).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            currentScale = Vector3.one;
            selectImage.rectTransform.DOScale(currentScale, 0.1f).SetEase(Ease.OutBack);
        });
        
        OnEvented(ViewEventType.Click);
    }

    public void ResetButton()
    {
        IsSelected = false;
        nowMaterial.DisableKeyword("OUTBASE_ON");
        colrTween?.Kill();
        colrTween = selectImage.DOColor(Color.white, 0.2f);
    }
}
