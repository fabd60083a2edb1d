/// <summary>
/// Names of the localization tables: UI, notice, dialogue, and others.
/// </summary>
public enum LocalizedTableType
{
    UI,
    Notice,
    Dialogue,
    ETC
}
