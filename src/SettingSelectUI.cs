/*
 * Defines commands that link one UI control to one value in a settings data object: Execute writes
 * the control's input into the data, and Sync copies the data back onto the control. The toggle
 * flips a boolean through its getter and setter. The slider stores the slider's current value and
 * then passes that value to an optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class SettingCommand<TData>
{
    public abstract void Execute(SelectableUI ui, TData data);
    public abstract void Sync(SelectableUI ui, TData data);
}

public class ToggleCommand<TData> : SettingCommand<TData>
{
    private readonly Func<TData, bool> _getter;
    private readonly Action<TData, bool> _setter;

    public ToggleCommand(Func<TData, bool> getter, Action<TData, bool> setter)
    {
        _getter = getter;
        _setter = setter;
    }

    public override void Execute(SelectableUI ui, TData data)
    {
        // The toggle ignores the control and only inverts the stored value, so one Execute on a
        // stored true writes false.
        bool nextValue = !_getter(data);
        _setter(data, nextValue);
    }

    public override void Sync(SelectableUI ui, TData data)
    {
        if (ui is OutGameButtonUI button)
        {
            bool currentValue = _getter(data);
            if (button.TryGetComponent<LocalizedMultiStateTextUI>(out var multiState))
            {
                multiState.SetState(currentValue ? 0 : 1); // 0: On, 1: Off
            }
        }
    }
}

public class SliderCommand<TData> : SettingCommand<TData>
{
    private readonly Func<TData, float> _getter;
    private readonly Action<TData, float> _setter;
    private readonly float _maxValue;
    private readonly Action<float> _onChanged;

    public SliderCommand(Func<TData, float> getter, Action<TData, float> setter, float maxValue = 1f, Action<float> onChanged = null)
    {
        _getter = getter;
        _setter = setter;
        _maxValue = maxValue;
        _onChanged = onChanged;
    }

    public override void Execute(SelectableUI ui, TData data)
    {
        if (ui is SelectableSliderUI slider)
        {
            _setter(data, slider.slider.value);
            _onChanged?.Invoke(slider.slider.value);
        }
    }

    public override void Sync(SelectableUI ui, TData data)
    {
        if (ui is SelectableSliderUI slider)
        {
            // Sync gives the slider the stored value and the maximum passed to the constructor,
            // which defaults to 1.
            slider.Initialize(_getter(data), _maxValue);
        }
    }
}
