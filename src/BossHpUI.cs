/*
 * Presenter that mirrors boss runtime data onto a health slider and a stack-of-lives display.
 * After the base handler runs, any model that is not BossRunTimeData is ignored. Init sets each
 * widget's maximum, and later events push only the value that changed.
 */
using UnityEngine;

public class BossHpUI : MonoPresenter
{
    [SerializeField] private SliderUI bossHpSliderUI;
    [SerializeField] private StackLifeUI bossHpStackLifeUI;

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
                bossHpSliderUI.Initialize(bossRunTimeData.MaxHp);
                bossHpStackLifeUI.Initialize(bossRunTimeData.MaxLife);
                break;
            case ModelEventType.HpChanged:
                bossHpSliderUI.SetFillAnimated(bossRunTimeData.CurrentHp, this);
                break;
            case ModelEventType.LifeChanged:
                bossHpStackLifeUI.SetLife(bossRunTimeData.CurrentLife);
                break;
        }
    }
}
