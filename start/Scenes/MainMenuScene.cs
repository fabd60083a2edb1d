// Stands in for the main menu scene made in Unity's editor (build index 0): its scene root in MenuMode, and
// the menu canvas — MainMenuInputManager and MainMenuUI with the play/options/language/credit/exit buttons,
// the save-slot screen (LoadUI, four rows of load and delete), mode select, credits and the options screens.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Start
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            // The out parameter returns the ground tilemap of the new scene root, which the next
            // line fills. The root is built for the main menu in MenuMode at the origin.
            GameSequenceManager sequence = Stage.Root(SceneList.MainMenu, PlayMode.MenuMode, Vector2.zero, out Tilemap ground);
            // Fills two rows of ground cells, -2 and -1, from x = -10 to 10. As in the movement
            // stage, the top row ending at -1 puts the ground's top at y = 0.
            Stage.Block(ground, -10, -2, 10, -1);

            Canvas canvas = Ui.Canvas("MainMenuCanvas");
            GameObject menu = Ui.Panel("MainMenu", canvas.transform);
            MainMenuInputManager input = menu.AddComponent<MainMenuInputManager>();
            // MainMenuUI is read with GetComponent rather than added. The panel is expected to
            // carry one once MainMenuInputManager is on it. If it did not, mainMenu would be null
            // and every Wiring.Set on it below would fail.
            MainMenuUI mainMenu = menu.GetComponent<MainMenuUI>();
            Wiring.Set(input, "mainMenuUI", mainMenu);

            // The mode-select panel is built before the menu is wired because the main menu and
            // LoadUI both take this one instance.
            GameModeSelectUI modeSelect = ModeSelect(canvas.transform);
            // The list order follows the layout top to bottom, 100 apart: play at y = 200, then
            // options, language, credit, and exit at y = -200.
            Wiring.Set(mainMenu, "selectButtons", new List<OutGameButtonUI>
            {
                Ui.Button(menu.transform, "playGame", "UI_MainMenu_Play", 0f, 200f),
                Ui.Button(menu.transform, "options", "UI_MainMenu_Options", 0f, 100f),
                Ui.Button(menu.transform, "language", "UI_MainMenu_Language", 0f, 0f),
                Ui.Button(menu.transform, "credit", "UI_MainMenu_Credit", 0f, -100f),
                Ui.Button(menu.transform, "exitGame", "UI_MainMenu_Exit", 0f, -200f)
            });
            // LoadUI receives the same mode-select panel that the main menu gets on the next line.
            Wiring.Set(mainMenu, "loadUI", Load(canvas.transform, modeSelect));
            Wiring.Set(mainMenu, "gameModeSelectUI", modeSelect);
            Wiring.Set(mainMenu, "optionUI", OptionScreens.Build(canvas.transform));
            // The credit panel is created switched off, with only its title label, and stays
            // hidden until the menu opens it.
            GameObject credit = Ui.Panel("CreditUI", canvas.transform, false);
            Ui.Label(credit.transform, "Title", "UI_Credit_Title");
            Wiring.Set(mainMenu, "creditUI", credit.AddComponent<CreditUI>());

        }

        // Four save slots, one row each: load (or start a new game in an empty slot) and delete. A used slot
        // shows its title (the save's SaveTriggerName) and date; an empty one shows "new game".
        private static LoadUI Load(Transform canvas, GameModeSelectUI modeSelect)
        {
            GameObject go = Ui.Panel("LoadUI", canvas, false);
            LoadUI load = go.AddComponent<LoadUI>();
            List<OutGameButtonUI> buttons = new List<OutGameButtonUI>();
            List<TextMeshProUGUI> newGame = new List<TextMeshProUGUI>();
            List<TextMeshProUGUI> titles = new List<TextMeshProUGUI>();
            List<TMP_Text> info = new List<TMP_Text>();
            // Each slot sits 100 lower than the one before, so y runs 150, 50, -50 and -150. For
            // example, slot 2 gives 150 - 2 * 100 = -50.
            for (int slot = 0; slot < 4; slot++)
            {
                float y = 150f - slot * 100f;
                // Every load button is made with the same key, so the rename to "Slot<n>_Load" is
                // what tells the four rows apart by name.
                OutGameButtonUI row = Ui.Button(go.transform, "load", "UI_Load_Load", -150f, y);
                row.name = "Slot" + slot + "_Load";
                buttons.Add(row);
                // The buttons list interleaves each row's two buttons. Load lands at index 2 *
                // slot and delete at 2 * slot + 1, so slot 3's delete button is entry 7.
                OutGameButtonUI delete = Ui.Button(go.transform, "delete", "UI_Load_Delete", 250f, y);
                delete.name = "Slot" + slot + "_Delete";
                buttons.Add(delete);
                // The three labels are children of the load button. The newGame, titles and info
                // lists each gain one entry per pass, so index n in any list is slot n.
                newGame.Add(Ui.Label(row.transform, "NewGameTitle", "UI_Load_NewGame"));
                TextMeshProUGUI title = Ui.Label(row.transform, "LoadTitle", null);
                LocalizedMultiStateTextUI states = title.gameObject.AddComponent<LocalizedMultiStateTextUI>();
                states.TextMeshProUGUI = title;
                // State 0 shows the new-game text and state 1 shows the SkyLand title, so a row's
                // title switches between the two by state index.
                states.LocalizedStates = new[] { Ui.Localized("UI_Load_NewGame"), Ui.Localized("UI_SkyLand") };
                titles.Add(title);
                info.Add(Ui.Label(row.transform, "LoadInfo", null));
            }
            Wiring.Set(load, "selectButtons", buttons);
            Wiring.Set(load, "gameModeSelectUI", modeSelect);
            Wiring.Set(load, "newGameTitle", newGame);
            Wiring.Set(load, "loadTitle", titles);
            Wiring.Set(load, "loadInfo", info);
            return load;
        }

        /// <summary>
        /// Both mode buttons sit on one line at y = 0, story at x = -200 and normal at x = 200. The
        /// panel is off until opened.
        /// </summary>
        private static GameModeSelectUI ModeSelect(Transform canvas)
        {
            GameObject go = Ui.Panel("GameModeSelectUI", canvas, false);
            GameModeSelectUI modeSelect = go.AddComponent<GameModeSelectUI>();
            Wiring.Set(modeSelect, "selectButtons", new List<OutGameButtonUI>
            {
                Ui.Button(go.transform, "storyMode", "UI_Mode_Story", -200f, 0f),
                Ui.Button(go.transform, "normalMode", "UI_Mode_Normal", 200f, 0f)
            });
            return modeSelect;
        }
    }
}
