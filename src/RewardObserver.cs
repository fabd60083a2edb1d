/*
 * When notified, refreshes the player's move speed buff and adds one reward, saving both out-game
 * and in-game data.
 */
using UnityEngine;

public class RewardObserver : Observer
{
    public override void Notify(ISubject subject, ObserverType observerType)
    {
        base.Notify(subject, observerType);

        OnNotify();
    }
    protected override void OnNotify()
    {
        PlayerStateMachine psm = Singleton<GameManager>.Instance.PlayerStateMachine;

        BuffInfo buffInfo = psm.Entity.BuffInfo;
        // Skipped when there is no buff or its level is 0. The level indexes WindBuffDurations, so
        // it must be within that array.
        if (buffInfo != null && buffInfo.MoveSpeedLevel > 0)
        {
            psm.Entity.BuffComponent.RequestBuff(buffInfo, psm.combatProfile.WindBuffDurations[buffInfo.MoveSpeedLevel]);
        }

        Singleton<GameManager>.Instance.DataManager.OutGameData.AddReward(1);
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
        Singleton<GameManager>.Instance.DataManager.SaveInGameData();
    }

    public void OnEventNotify()
    {
        OnNotify();
    }
}
