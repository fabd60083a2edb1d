/*
 * Presenter that shows the boss's stamina on a slider, reacting only to events that carry
 * BossRunTimeData.
 */
using UnityEngine;

public class BossStaminaUI : MonoPresenter
{
    [SerializeField] private SliderUI bossStaminaSliderUI;

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);
        
        if (model is not BossRunTimeData bossRunTimeData)
        {
            return;
        }
        
        switch (modelEventType)
        {
            case ModelEventType.Init:
                // Init is the only event that activates this object, and nothing in this class
                // deactivates it.
                gameObject.SetActive(true);
                bossStaminaSliderUI.Initialize(bossRunTimeData.MaxStamina);
                break;
            case ModelEventType.StaminaCharged:
                bossStaminaSliderUI.SetFillAnimated(bossRunTimeData.CurrentStamina, this);
                break;
        }
    }
}
