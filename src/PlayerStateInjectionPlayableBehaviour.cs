/*
 * Injects the named state into the player state machine once, when the graph starts, not when the
 * playhead reaches the clip.
 */
using UnityEngine.Playables;

public class PlayerStateInjectionPlayableBehaviour : PlayableBehaviour
{
    public string StateName;

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);
        
        Singleton<GameManager>.Instance.PlayerStateMachine.TimelineStateInjection(StateName);
    }
}
