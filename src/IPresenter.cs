/// <summary>
/// Links models and views in the MVP pattern.
/// </summary>
public interface IPresenter
{
    void AddView<T>(T view) where T : IView;
    void RemoveView<T>(T view) where T : IView;
    void AddModel<T>(T model) where T : IModel;
    void OnViewEvented<T>(T view, ViewEventType viewEventType) where T : IView;
    void OnModelEvented<T>(T model, ModelEventType modelEventType) where T : IModel;
}
