/// <summary>
/// Display side of the MVP pattern: presenters attach to it and hear its events.
/// </summary>
public interface IView
{
    void Attach(IPresenter presenter);
    void Detach(IPresenter presenter);
    void OnEvented(ViewEventType eventType);
    void OnUpdate<T>(T presenter) where T : IPresenter;
}
