/*
 * Panel pattern for slider rows: each slider is enabled when attached and disabled when removed,
 * and horizontal input changes the selected slider's value by 0.1 instead of moving focus.
 */
using UnityEngine;

public class SelectableSliderPannelPattern : FocusableUIPannelPattern<SelectableSliderUI>
{

    protected override void AddView(IPresenter owner, SelectableSliderUI view)
    {
        base.AddView(owner, view);
        view.SetEnable(true);
    }

    protected override void RemoveView(IPresenter owner, SelectableSliderUI view)
    {
        base.RemoveView(owner, view);
        view.SetEnable(false);
    }
    public override void OnHandleNavigate(Vector2 direction)
    {

        base.OnHandleNavigate(direction);
        
        // The base skips horizontal focus moves when a slider is selected, so here left and right
        // only adjust the value, which Unity's Slider clamps to its range.
        if (direction.x > 0.5f)
        {
            selectedButton.slider.value += 0.1f;
        }
        else if (direction.x < -0.5f)
        {
            selectedButton.slider.value -= 0.1f;
        }
    }
}
