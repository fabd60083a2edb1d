using System;

/// <summary>
/// Unity serializes enums as their integer value, so reordering changes saved choices.
/// </summary>
[Serializable]
public enum ScreenMode
{
    FullScreen,    // 전체 화면
    Window,        // 창 모드
    FullScreenWindow  // 전체 화면 창 모드
}
