// Stands in for the UITable entries of the options screens (the list, on/off, reset and the values that the
// settings commands look up by key) and the skill select's buttons, beside the menu texts in Texts.
using UnityEngine.Localization.StandIn;

namespace Start.Assets
{
    public static class OptionTexts
    {
        // key, English, Korean, Japanese
        private static readonly string[,] Ui =
        {
            { "UI_Option_gameplay", "Gameplay", "게임플레이", "ゲームプレイ" },
            { "UI_Option_video", "Video", "비디오", "ビデオ" },
            { "UI_Option_audio", "Audio", "오디오", "オーディオ" },
            { "UI_Option_keyboard", "Keyboard", "키보드", "キーボード" },
            { "UI_Option_gamepad", "Gamepad", "게임패드", "ゲームパッド" },
            { "UI_Option_Default", "Reset", "초기화", "リセット" },
            { "UI_Option_On", "On", "켜기", "オン" },
            { "UI_Option_Off", "Off", "끄기", "オフ" },
            { "UI_MainMenu_CameraShake", "Off", "끄기", "オフ" },
            { "Ui_ScreenMode_FullScreen", "Full Screen", "전체 화면", "フルスクリーン" },
            { "Ui_ScreenMode_Window", "Window", "창 모드", "ウィンドウ" },
            { "Ui_ScreenMode_FullScreenWindow", "Borderless", "전체 창 모드", "ボーダーレス" },
            { "Ui_FrameLimit_Unlimit", "Unlimited", "제한 없음", "無制限" },
            { "Ui_None", "None", "없음", "なし" },
            { "UI_Skill_Equip", "Equip", "장착", "装備" },
            { "UI_Skill_Tutorial", "Tutorial", "튜토리얼", "チュートリアル" }
        };

        public static void Register()
        {
            for (int l = 0; l < Texts.Locales.Length; l++)
            {
                for (int i = 0; i < Ui.GetLength(0); i++)
                {
                    LocalizationRegistry.AddString("UITable", Ui[i, 0], Texts.Locales[l], Ui[i, l + 1]);
                }
            }
        }
    }
}
