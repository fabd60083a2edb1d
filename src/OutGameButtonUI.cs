/*
 * Menu button that extends the base selectable button: it toggles its background images when focus
 * is gained or lost, and optionally swaps its text color at the same time. It also plays a click
 * sound when pressed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OutGameButtonUI : SelectableButtonUI
{
    [SerializeField] Color selectedTextColor = Color.white;
    [SerializeField] bool isChangeTextColor = false;
    [SerializeField] RectTransform selectedRect;
    [SerializeField] List<Image> backGroundImgs = new List<Image>();
    
    /// <summary>
    /// Text color captured in Awake and restored when focus leaves.
    /// </summary>
    Color originColor;
    protected override void Awake()
    {
        base.Awake();
        if (buttonText)
        {
            originColor = buttonText.color;
        }
    }

    public override void GainFocus()
    {
        base.GainFocus();
        SetBackGroundImg(true,backGroundImgs);
        SetTextColor(true);
    }
    public override void LoseFocus()
    {
        base.LoseFocus();
        SetBackGroundImg(false,backGroundImgs);
        SetTextColor(false);
    }

    private void SetTextColor(bool active)
    {
        if (isChangeTextColor == false) return;
        if (active)
        {
          buttonText.color = selectedTextColor;
        }
        else
        {
          buttonText.color = originColor;
        }
    }

    public override void PerformClick()
    {
        if (!Enabled)
            return;

        OnEvented(ViewEventType.Click);
        
        // Every enabled click raises the Click event. The click sound is skipped only for the
        // button whose Key is "playGame".
        if(Key != "playGame")
            Singleton<FmodSfxPool>.Instance.PlaySound("OutClick",transform,Singleton<FmodSfxPool>.Instance.SoundProfile.UI);
    }
}
