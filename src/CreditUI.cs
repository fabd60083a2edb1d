/*
 * A credits screen that pushes itself onto the UI stack and shows its object; it never takes
 * focus, ignores navigation and submit, and cancelling only hides it again.
 */
using UnityEngine;

public class CreditUI : MonoPresenter, IInputControllableUI
{

    public IInputControllableUI LinkedUI { get; set; }

    public void Initialize(IInputControllable controllable)
    {
        controllable.PushToUiStack(this);
        gameObject.SetActive(true);
    }

    public void TakeFocus()
    { }
    public void ReleaseFocus() { }
    public bool IsFocused() => false;
    public void HandleNavigate(Vector2 direction) { }
    public void HandleSubmit() { }

    public bool HandleCancel()
    {
        gameObject.SetActive(false);
        return true;
    }
}
