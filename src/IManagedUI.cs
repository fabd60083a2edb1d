/// <summary>
/// A UI that the UIManager shows and hides.
/// </summary>
public interface IManagedUI
{
    void Show();
    void Hide();
}
