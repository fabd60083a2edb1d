/// <summary>
/// Panel pattern for out-game buttons: after the base registers a button with the presenter, it
/// enables that button, and after the base unregisters a button, it disables it.
/// </summary>
public class OutGameButtonPannelPattern : FocusableUIPannelPattern<OutGameButtonUI>
{
    protected override void AddView(IPresenter owner, OutGameButtonUI view)
    {
        base.AddView(owner, view);
        view.SetEnable(true);
    }

    protected override void RemoveView(IPresenter owner, OutGameButtonUI view)
    {
        base.RemoveView(owner, view);
        view.SetEnable(false);
    }
}
