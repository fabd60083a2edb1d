/*
 * Listens to the out-of-game data model and shows the map info popup on a MapNameShow event, using
 * the data's SaveTriggerName as the localization key. Every other event type is ignored.
 */
using UnityEngine;

public class MapInfoUI : MonoPresenter
{

    [SerializeField] private MapInfoItem mapInfoItem;

    private void Start()
    {
        // Subscribes on Start; the RemoveModel call in OnDestroy undoes this.
        AddModel<OutGameData>(GameManager.Instance.DataManager.OutGameData);
    }

    private void OnDestroy()
    {
        // The out-of-game data outlives this popup, so the popup detaches from it when destroyed.
        if (GameManager.Instance != null)
            RemoveModel<OutGameData>(GameManager.Instance.DataManager.OutGameData);
    }
    
    
    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);
        
        if (model is OutGameData outGameData)
        {
            if (modelEventType == ModelEventType.MapNameShow)
            {
                mapInfoItem.Show(outGameData.SaveTriggerName);
            }
        }
    }
}
