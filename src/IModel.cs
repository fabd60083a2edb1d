/// <summary>
/// Data side of the MVP pattern: presenters attach to it and hear its events.
/// </summary>
public interface IModel
{
    void Attach(IPresenter presenter);
    void Detach(IPresenter presenter);
    void OnEvent(ModelEventType eventType);
    void OnUpdate<T>(T presenter) where T : IPresenter;
}
