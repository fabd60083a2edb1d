/*
 * Presenter holding a current and a maximum value for a SliderElement view, and each setter clamps
 * CurrentValue to 0–MaxValue. Initialize attaches the view. Later changes either go through
 * OnViewUpdated, for SliderElement.OnUpdate to read, or, in SetFillAnimated, drive the element
 * directly with FillDamping.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SliderUI : Presenter
{
    public SliderElement sliderElement;
    [field:NonSerialized] public float CurrentValue { get; private set; }
    
    [field:NonSerialized] public float MaxValue { get; private set; } = 1f;
    
    [field: NonSerialized] public float FillDamping { get; set; } = 0.05f;
    
    public void Initialize(float maxValue)
    {
        AddView(sliderElement);
        // Snaps the element to its own stored target, which is full by default, before the maximum
        // is applied.
        sliderElement.SetFillImmediate();
        SetMaxFill(maxValue);
    }
    
    public void Initialize(float maxValue, float currentValue)
    {
        AddView(sliderElement);
        MaxValue = maxValue;
        // For example, a max of 100 with a current of 150 stores 100, and a negative current
        // stores 0.
        CurrentValue = Mathf.Clamp(currentValue, 0, MaxValue);
        sliderElement.SetFillImmediate();
        OnViewUpdated();
    }
    
    public void SetFill(float value)
    {
        CurrentValue = Mathf.Clamp(value, 0, MaxValue);
        OnViewUpdated();
    }
    
    public void SetFillAnimated(float value, MonoBehaviour runner = null)
    {
        CurrentValue = Mathf.Clamp(value, 0, MaxValue);
        // Bypasses OnUpdate and hands the element the fraction directly; a MaxValue of 0 or less
        // gives 0.
        float targetAmount = MaxValue > 0 ? CurrentValue / MaxValue : 0f;
        sliderElement.SetTargetAndAnimate(targetAmount, FillDamping, runner);
    }
    
    public void SetMaxFill(float maxValue)
    {
        MaxValue = maxValue;
        // Also refills CurrentValue to the new maximum.
        SetFill(maxValue);
        OnViewUpdated();
    }

    public float IsFull()
    {
        // Zero when full and negative below full, because CurrentValue is clamped to MaxValue.
        return CurrentValue - MaxValue;
    }

    public bool IsEmpty()
    {
        return CurrentValue <= 0f;
    }
}
