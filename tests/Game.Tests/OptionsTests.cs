// Issue 7, jobs 2 to 6: the options hub from the main menu and the pause menu, the gameplay, video and audio
// settings, and the settings saved with Easy Save and applied at start-up.
using Start;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests : SettingsTest
    {
        [Fact]
        public void TheHubPreviewsAndOpensEachPanelAndCancelReturns()
        {
            Assert.True(GameWorld.Boot());
            Options<GamePlaySettingUI>();
            OptionUI hub = Find<OptionUI>();
            Keys("escape");
            Assert.Same(hub, Top);
            SettingUIBase[] panels = hub.GetComponentsInChildren<SettingUIBase>(true);
            Assert.Equal(5, panels.Length);
            for (int i = 1; i < panels.Length; i++)
            {
                Keys("downArrow");
                Assert.True(panels[i].gameObject.activeSelf);
                Assert.False(panels[i - 1].gameObject.activeSelf);
                Keys("enter");
                Assert.Same(panels[i], Top);
                Keys("escape");
                Assert.Same(hub, Top);
                Assert.Equal(i, hub.PannelPattern.CurrentFocusedIndex);
            }
            Keys("escape");
            Assert.False(hub.gameObject.activeSelf);
            Assert.IsType<MainMenuUI>(Top);

            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
            Options<GamePlaySettingUI>();
            Keys("escape", "escape");
            Assert.IsType<PauseUI>(Top);
            Assert.Equal(PlayMode.PauseMode, Game.PlayMode);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
