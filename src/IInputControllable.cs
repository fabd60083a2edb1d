using UnityEngine;

/// <summary>
/// Owner of a stack of input-controllable UI screens; UI input is routed to it.
/// </summary>
public interface IInputControllable
{
    void PushToUiStack(IInputControllableUI ui, IInputControllableUI linkedUI = null);
    void PopFromUiStack();
    void ClearUiStack();
    void OnNavigate(Vector2 direction);
    void OnSubmit();
    void OnCancel();
    void OnTab();
}
