/// <summary>
/// A UI element that can gain and lose focus and be selected.
/// </summary>
public interface IFocusableUI
{
    void GainFocus();
    void LoseFocus();
    void Selected(bool isSelected);
}
