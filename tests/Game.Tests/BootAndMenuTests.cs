// The start boots to the main menu; credits and language; exit asks, then quits.
using FMODUnity.StandIn;
using Start;
using Start.Assets;
using TMPro;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BootAndMenuTests : GameTest
    {
        [Fact]
        public void BootReachesTheMainMenuWithItsMusic()
        {
            GameWorld.Start();
            // Starts a fresh world and plays the boot script's inputs. The asserts below then
            // check the state left at the script's end.
            GameWorld.Play(Script("boot"));

            Assert.True(GameWorld.MainMenuUp);
            Assert.NotNull(Game.InputManager.InputActionAsset);
            Assert.Same(Game.PlayerStateMachine, Game.PathFindingManager.Player);
            // Exactly one scene root has a game sequence entry, and it is the main menu.
            SceneRoot root = Assert.Single(Scenes.GameSequenceDictionary.Keys);
            Assert.Equal(SceneList.MainMenu, root.SceneName);
            Assert.Same(Scenes.GameSequenceDictionary[root], Game.CurrentGameSequenceManager);
            Assert.Equal(PlayMode.MenuMode, Game.PlayMode);
            Assert.Equal(1, FmodBank.PlayingCount(Sound.MainMenuBgm));
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void CreditsOpenAndCloseAndLanguageCyclesTheLocales()
        {
            Assert.True(GameWorld.Boot());
            MainMenuUI menu = Find<MainMenuUI>();
            CreditUI credits = menu.transform.parent.GetComponentInChildren<CreditUI>(true);
            // From the first row (index 0), three presses of down reach the fourth row, and enter
            // opens the credits.
            Keys("downArrow", "downArrow", "downArrow", "enter");
            Assert.True(credits.gameObject.activeSelf);
            Assert.False(menu.IsFocused());
            Keys("escape");
            Assert.False(credits.gameObject.activeSelf);
            Assert.True(menu.IsFocused());
            // Closing the credits puts focus back on the first row, not on the credits row that
            // opened them.
            Assert.Equal(0, menu.PannelPattern.CurrentFocusedIndex);

            TextMeshProUGUI play = menu.transform.Find("playGame").GetComponent<OutGameButtonUI>().buttonText;
            // From index 0 again, two presses of down reach the third row, the language one. The
            // play button still reads English before any press.
            Keys("downArrow", "downArrow");
            Assert.Equal("Play", play.text);
            // Each enter moves to the next locale in the order ko, ja, en. Starting from English,
            // three presses come back to English, and the play button's text follows each step.
            foreach ((string code, string text) in new[] { ("ko", "게임 시작"), ("ja", "ゲームスタート"), ("en", "Play") })
            {
                Keys("enter");
                Assert.Equal(code, LocalizationSettings.SelectedLocale.Identifier.Code);
                Assert.Equal(text, play.text);
            }
        }

        // quit.txt answers "no" first (back to the menu, focus on its first row, so up wraps to exit again),
        // then "yes": the run ends there, not at the script's end.
        [Fact]
        public void ExitAsksAndQuitsTheStartWithExitCodeZero()
        {
            // Main runs the whole start on the quit script and gives 0 when that run ends by the
            // player quitting.
            Assert.Equal(0, Program.Main(new[] { ScriptPath("quit") }));
            Assert.True(Engine.QuitRequested);
            // The "yes" answer ends the run somewhere between frames 300 and 400.
            Assert.InRange(Engine.Frame, 300, 400);
        }
    }
}
