/*
 * Base behavior for selectable menu elements. Pointer events are turned into Select, Hover,
 * Deselect and Click view events, and focus, click and background changes are shown with DOTween
 * scale and fade tweens. The Enabled flag gates the focus, selection and click methods, so a
 * disabled element ignores them while pointer enter and exit events are still raised. The scale
 * tween is stored so that each focus change kills the previous one before starting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;

public abstract class SelectableUI : MonoView, IPointerEnterHandler,  IPointerExitHandler, IPointerClickHandler, IFocusableUI
{
    [field: System.NonSerialized] public bool IsSelected { get; private set; } = false;
    public bool Enabled { get; private set; } = true;
    
    [SerializeField] public string Key = "";
    [SerializeField] protected RectTransform selectRect;
    [SerializeField] protected float rectSizeEndValue = 1.2f;
    public bool canInWithArrow = false;
    protected TweenerCore<Color, Color, ColorOptions> colorTween;    
    protected TweenerCore<Vector3, Vector3, VectorOptions> scaleTween;
    protected Renderer renderer;
    protected Material nowMaterial;
    protected Tween fadeTween;
    protected virtual void Awake()
    {
        // selectRect must be assigned before Awake; if it has no Renderer, no material copy is
        // made.
        renderer = selectRect.GetComponent<Renderer>();
        
        
        if (renderer == null)
        {
            return;
        }
        
        
        if (renderer.material != null)
        {
            // Gives this element its own material copy, so material changes on it do not reach
            // other objects that share the original.
            nowMaterial = Instantiate(renderer.material);
            renderer.material = nowMaterial;
        }
    }

    public void SetEnable(bool enable)
    {
        Enabled = enable;
    }
    
    protected void SetBackGroundImg(bool active, Image img)
    {
        if (img == null)
            return;
        
        // Kills the previous fade so that a show and a hide started in quick succession do not
        // fight over the alpha.
        fadeTween.Kill(); 
        
        if (active)
        {
            img.enabled = true;
            fadeTween = img.DOFade(1f, 0.3f);
        }
        else
        {
            // Hiding only fades the alpha to zero; the image stays enabled.
            fadeTween = img.DOFade(0f, 0.3f);
        }
    }

    protected void SetBackGroundImg(bool active, List<Image> imgs)
    {
        if(imgs == null || imgs.Count == 0)
            return;
        
        
        for (int i = 0; i < imgs.Count; i++)
        {
            Image img = imgs[i];
            
            if(img == null)
                continue;
            
            if (active)
            {
                img.enabled = true;
                img.DOFade(1f, 0.3f);
            }
            else
            {
                img.DOFade(0f, 0.3f);
            }
        }
    }

    public virtual void GainFocus()
    {
        if(!Enabled)
            return;
        
        scaleTween.Kill();
        // Scales up to rectSizeEndValue (1.2 by default) over 0.25 s with an overshoot, then plays
        // the hover sound.
        scaleTween = selectRect.DOScale(rectSizeEndValue, 0.25f)
            .SetEase(Ease.OutBack);
        
        Singleton<FmodSfxPool>.Instance.PlaySound("OutHover", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.UI,
            true, true);
    }

    public virtual void LoseFocus()
    {
        if(!Enabled)
            return;
        
        scaleTween.Kill();
        
        scaleTween = selectRect.DOScale(1f, 0.25f)
            .SetEase(Ease.OutBack);
    }

    public virtual void Selected(bool isSelected)
    {
        if(!Enabled)
            return;
        
        IsSelected = isSelected;
        // Records the selection flag and stops any running color tween.
        colorTween.Kill();
    }
    
    public virtual void PerformClick()
    {
        if (!Enabled)
            return;

        if (selectRect != null)
        {
            scaleTween.Kill();
            
            // Squashes to 0.9 and then grows to 1.2, taking 0.1 s for each step; this chained
            // tween is not stored in scaleTween.
            selectRect.DOScale(Vector3.one * 0.9f, 0.1f)
                .SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    selectRect.DOScale(Vector3.one * 1.2f, 0.1f)
                        .SetEase(Ease.OutBack);
                });
        }
        
        // Click is raised even when selectRect is missing, so only Enabled decides whether it
        // fires.
        OnEvented(ViewEventType.Click);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Ignores enter events with almost no pointer movement (under 0.1 px) and enter events
        // while a gamepad is the active device. This keeps an element that appears under a still
        // cursor, or gamepad navigation, from taking the selection.
        if (eventData.delta.sqrMagnitude < 0.01f ||
            GameManager.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            return;
        }
        // Select is raised before Hover.
        OnEvented(ViewEventType.Select);
        OnEvented(ViewEventType.Hover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Raised on every exit, without the movement or gamepad checks used on enter.
        OnEvented(ViewEventType.Deselect);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Goes through PerformClick, so a disabled element also ignores pointer clicks.
        PerformClick();
    }
}
