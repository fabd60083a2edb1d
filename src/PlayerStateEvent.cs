using System;

/// <summary>
/// Published when the player enters a state.
/// </summary>
[Serializable]
public class PlayerStateEvent
{
    public PlayerStateType StateType;

    public PlayerStateEvent(PlayerStateType stateType)
    {
        StateType = stateType;
    }
}
