// Shared by the settings tests (pause, options, settings, key rebinding, key icons, skill select): the UI that holds
// the input now, a game started in SkyLand_01, and the options screens reached from the menu or the pause.
using System.Linq;
using Start;
using Xunit;

namespace Game.Tests
{
    public abstract class SettingsTest : GameTest
    {
        protected static PauseInputManager Pause => Game.UIManager.PauseInputManager;
        protected static GameSettingData Settings => Game.GameSettingManager.GameSettingData;

        // The top of the pause menu's stack while it is open, else of the main menu's (null in play).
        protected static IInputControllableUI Top
        {
            get
            {
                UIInputManager owner = Pause.uiStack.Count > 0 ? Pause : Find<MainMenuInputManager>();
                return owner != null ? owner.uiStack.FirstOrDefault() : null;
            }
        }

        protected static void Play(bool story = true)
        {
            Assert.True(GameWorld.Boot());
            NewGame(story);
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
        }

        // Options from the main menu (second row) or the pause menu (second row); the gameplay panel takes the input,
        // then with panel > 0 escape goes back to the list and the panel-th entry opens.
        protected static T Options<T>(int panel = 0) where T : class, IInputControllableUI
        {
            Keys(Pause.uiStack.Count == 0 && Game.PlayMode == PlayMode.GameMode ? new[] { "escape", "downArrow", "enter" } : new[] { "downArrow", "enter" });
            if (panel > 0)
            {
                Keys("escape");
                Keys(Enumerable.Repeat("downArrow", panel).Append("enter").ToArray());
            }
            GameWorld.Run(2);
            return Assert.IsAssignableFrom<T>(Top);
        }
    }
}
