/// <summary>
/// Values follow declared order, 0 to 2, with Dialogue taking highest priority.
/// </summary>
public enum InputPriority
{
    Player,    // 기본값
    UI,        // UI 조작 시
    Dialogue   // 대화 중 (최우선)
}
