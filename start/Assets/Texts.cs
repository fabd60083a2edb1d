// Stands in for the game's Localization settings made in the editor: the locales and the string and font
// tables (UITable) behind the menu texts the start's scenes show.
using TMPro;
using UnityEngine;
using UnityEngine.Localization.StandIn;
using UnityEngine.StandIn;

namespace Start.Assets
{
    /// <summary>
    /// Registers the locales, one font per locale and the UI strings with the localization
    /// registry. AddStrings is also used for other tables, such as the tutorial's NoticeTable.
    /// </summary>
    public static class Texts
    {
        /// <summary>
        /// The order of this array fixes the text columns of every row table and matches
        /// LocaleNames. A new locale needs a name there and a text column in every table passed to
        /// AddStrings.
        /// </summary>
        public static readonly string[] Locales = { "en", "ko", "ja" };

        // key, English, Korean, Japanese
        private static readonly string[,] Ui =
        {
            { "UI_MainMenu_Play", "Play", "게임 시작", "ゲームスタート" },
            { "UI_MainMenu_Options", "Options", "설정", "設定" },
            { "UI_MainMenu_Language", "English", "한국어", "日本語" },
            { "UI_MainMenu_Credit", "Credits", "크레딧", "クレジット" },
            { "UI_MainMenu_Exit", "Exit", "게임 종료", "ゲーム終了" },
            { "UI_Load_NewGame", "New Game", "새 게임", "ニューゲーム" },
            { "UI_Load_Load", "Load", "불러오기", "ロード" },
            { "UI_Load_Delete", "Delete", "삭제", "削除" },
            { "UI_SkyLand", "Sky Land", "하늘 섬", "空の島" },
            { "UI_SkyLand_07", "Sky Land: Waterfall", "하늘 섬: 폭포", "空の島：滝" },
            { "UI_Mode_Story", "Story Mode", "스토리 모드", "ストーリーモード" },
            { "UI_Mode_Normal", "Normal Mode", "일반 모드", "ノーマルモード" },
            { "UI_Credit_Title", "Credits", "크레딧", "クレジット" },
            { "UI_Pause_Resume", "Resume", "계속하기", "再開" },
            { "UI_Pause_Option", "Options", "설정", "設定" },
            { "UI_Pause_MainMenu", "Main Menu", "메인 메뉴", "メインメニュー" },
            { "UI_Confirm_Yes", "Yes", "예", "はい" },
            { "UI_Confirm_No", "No", "아니오", "いいえ" },
            { "UI_Confirm_ExitGame", "Quit the game?", "게임을 종료하시겠습니까?", "ゲームを終了しますか？" },
            { "UI_Confirm_StoryMode", "Switch to story mode?", "스토리 모드로 바꾸시겠습니까?", "ストーリーモードに変更しますか？" },
            { "UI_Confirm_Go2Title", "Return to the main menu?", "메인 메뉴로 돌아가시겠습니까?", "メインメニューに戻りますか？" },
            { "UI_Confirm_DeleteSave", "Delete save {0}?", "{0}번 저장을 삭제하시겠습니까?", "セーブ{0}を削除しますか？" },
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

        private static readonly string[] LocaleNames = { "English", "Korean", "Japanese" };

        public static void Register()
        {
            // GameWorld.Start calls Register on every start, so the registry is cleared before
            // anything is added again.
            LocalizationRegistry.Clear();
            for (int l = 0; l < Locales.Length; l++)
            {
                // Each locale is added before the fonts and strings that refer to its code.
                LocalizationRegistry.AddLocale(Locales[l], LocaleNames[l]);
                string code = Locales[l];
                // Each locale gets one font asset, named after its code (Font_ko for "ko"). It
                // goes under both the dialogue and the default font key, so both keys give the
                // same font in that locale.
                TMP_FontAsset font = Engine.BuildAsset(() => ScriptableObject.CreateInstance<TMP_FontAsset>());
                font.name = "Font_" + code;
                LocalizationRegistry.AddAsset(LocalizedUtil.FontTable, LocalizedUtil.DialogueFontKey, code, font);
                LocalizationRegistry.AddAsset(LocalizedUtil.FontTable, LocalizedUtil.DefaultFontKey, code, font);
            }
            // Strings go in only after the loop has added all three locales. The cutscene dialogue
            // gets the same Locales array, so its columns line up.
            AddStrings("UITable", Ui);
            Cutscenes.DialogueTable(Locales);
        }

        // Rows of a key and its text in each locale, in the order of Locales.
        public static void AddStrings(string table, string[,] rows)
        {
            // The locale loop runs outside and the row loop inside. Column 0 is the key and column
            // l + 1 is the text for Locales[l], so for l = 1 ("ko") the row UI_Confirm_Yes gives
            // 예. A table needs Locales.Length + 1 columns: extra columns are skipped, and fewer
            // throw IndexOutOfRangeException.
            for (int l = 0; l < Locales.Length; l++)
            {
                for (int i = 0; i < rows.GetLength(0); i++)
                {
                    LocalizationRegistry.AddString(table, rows[i, 0], Locales[l], rows[i, l + 1]);
                }
            }
        }
    }
}
