/*
 * Shows the player's Estus count as text. The text is refreshed whenever the player's runtime data
 * model raises an event that passes CheckModelType.
 */
using UnityEngine;
using UnityEngine.UI;

public class EstusUI : MonoPresenter
{

    [SerializeField] private Text estusText;

    private void Start()
    {
        // Subscribes on Start, so GameManager and its PlayerStateMachine must already exist by
        // then.
        AddModel<PlayerRunTimeData>(GameManager.Instance.PlayerStateMachine.PlayerRunTimeData);
    }
    
    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);
        
        if (model is PlayerRunTimeData playerRunTimeData && CheckModelType(modelEventType))
        {
            estusText.text = playerRunTimeData.Estus.ToString();
        }
    }
    
    public override int ModelMask { get; } = 256;
    
}
