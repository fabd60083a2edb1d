/// <summary>
/// What a tutorial action does; its arguments are JSON of the matching config type.
/// </summary>
public enum ActionType
{
    ShowNotice,
    ShowPopUp,
    StateInject,
    InvincibleEntity,
    PlayerDataInject,
}
