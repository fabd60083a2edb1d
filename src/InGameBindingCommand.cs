/*
 * Enables or disables one bound component of a registered timeline provider. When that provider
 * has a listener, it also passes the same binding data and flag to the executing timeline player.
 * Nothing happens unless the executor implements ITimelinePlayer and a provider named by
 * BindingData.ListenerName is found.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "InGameBindingCommand", menuName = "ScriptableObj/Timeline/Commands/InGameBindingCommand", order = 5)]
public class InGameBindingCommand : Command
{
    public TimelineBindingData BindingData;
    public bool Enable;

    public override void Execute<T>(T player)
    {
        if (player is not ITimelinePlayer timelinePlayer)
            return;
        
        var provider = Singleton<GameManager>.Instance.DataManager;
        if (provider.GetTimelineProvider(BindingData.ListenerName, out var timelineProvider))
        {
            if (timelineProvider.Bindings.TryGetValue(BindingData.BindingName, out var component))
            {
                // Only Behaviour components have an enabled flag; other bound types are left
                // alone, but the listener is still notified below.
                if (component is Behaviour behaviour)
                    behaviour.enabled = Enable;
            }

            if (timelineProvider.WithOutListener == false)
            {
                timelinePlayer.SettingInGameBindingData(timelineProvider.Listener, BindingData, Enable);
            }
        }
    }
}
