/*
 * Slider item whose CurrentValue is an absolute value between 0 and MaxValue, while the Slider
 * itself works on the normalized 0..1 fraction. It shows that fraction as a whole percent and
 * raises a Changed event on each user change. On focus it recolors the fill, handle and
 * background.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class SelectableSliderUI : SelectableUI
{
    public Slider slider;
    public TMP_Text valueText;
    public float CurrentValue { get; private set; }
    public float MaxValue { get; private set; } = 1f;

    public Image fillImg;
    public Image handleImg;
    public Image backGroundImg;

    /// <summary>
    /// Fill and handle turn white when focused and red when not.
    /// </summary>
    private Color selectedColor = Color.white;
    private Color originColor = Color.red;
    
    public void Initialize(float currentValue, float maxValue)
    {
        MaxValue = maxValue;
        // Initialize(150, 200) keeps 150, sets the slider to 0.75 and shows "75"; a value above
        // the max is clamped to the max.
        CurrentValue = Mathf.Clamp(currentValue, 0, MaxValue);
        slider.value = CurrentValue / MaxValue;
        int percent = SliderValue2Text(slider.value);
        valueText.text = percent.ToString();
        // Removed first, so repeated calls keep a single registration.
        slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        slider.onValueChanged.AddListener(OnSliderValueChanged);
    }
    
    public virtual void OnSliderValueChanged(float arg0)
    {
        // Converts back to an absolute value: a slider at 0.5 with MaxValue 200 gives 100.
        CurrentValue = slider.value * MaxValue;
        int percent = SliderValue2Text(slider.value);
        valueText.text = percent.ToString();
        OnEvented(ViewEventType.Changed);
    }

    public override void OnUpdate<T>(T presenter)
    {
        base.OnUpdate(presenter);
        slider.value = CurrentValue / MaxValue;
        int percent = SliderValue2Text(slider.value);
        valueText.text = percent.ToString();
    }
    
    int SliderValue2Text(float val)
    {
        // A slider value of 0.333 becomes 33.
        return Mathf.RoundToInt(val*100);
    }
    
    public override void GainFocus()
    {
        base.GainFocus();
        SetFillHandleColor(selectedColor);
        SetBackGroundImg(true, backGroundImg);
    }

    public override void LoseFocus()
    {
        base.LoseFocus();
        SetFillHandleColor(originColor);
        SetBackGroundImg(false,backGroundImg);
    }

    void SetFillHandleColor(Color color)
    {
        fillImg.color = color;
        handleImg.color = color;
    }
}
