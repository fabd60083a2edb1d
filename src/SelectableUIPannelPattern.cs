/*
 * Panel pattern for general selectable rows: it enables entries on attach and disables them on
 * removal, and adds slider handling on top of the base grid navigation.
 */
using UnityEngine;

public class SelectableUIPannelPattern : FocusableUIPannelPattern<SelectableUI>
{
    
    protected override void AddView(IPresenter owner, SelectableUI view)
    {
        base.AddView(owner, view);
        view.SetEnable(true);
    }
    
    protected override void RemoveView(IPresenter owner, SelectableUI view)
    {
        base.RemoveView(owner, view);
        view.SetEnable(false);
    }

    public override void OnHandleNavigate(Vector2 direction)
    {
        base.OnHandleNavigate(direction);
        // Ordinary selectables already moved focus sideways in the base call. Only when the
        // selected entry is a slider, whose focus move the base skipped, do left and right change
        // its value by 0.1.
        if (direction.x > 0.5f || direction.x < -0.5f)
        {
            if (selectedButton is SelectableSliderUI slider)
            {
                if(direction.x > 0.5f)
                {
                    slider.slider.value += 0.1f;
                }
                else if(direction.x < -0.5f)
                {
                    slider.slider.value -= 0.1f;
                }
            }
        }
    }
}
