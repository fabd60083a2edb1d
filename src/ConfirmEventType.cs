/// <summary>
/// What a "yes" in the confirm prompt does.
/// </summary>
public enum ConfirmEventType
{
    ExitGame,
    DeleteSaveFile,
    Go2Title,
    ChangeStoryMode,
}
