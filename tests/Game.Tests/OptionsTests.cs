// Issue 7, jobs 2 to 6: the options hub from the main menu and the pause menu, the gameplay, video and audio
// settings, and the settings saved with Easy Save and applied at start-up.
using Cinemachine;
using Start;
using UnityEngine;
using UnityEngine.InputSystem;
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
    
        // Gameplay (story off, from the pause): mouse direction, vibration, dead zone, camera shake, story mode, reset.
        [Fact]
        public void GameplaySettingsChangeStoryModeAsksAndResetRestores()
        {
            Play(story: false);
            Options<GamePlaySettingUI>();
            Keys("enter", "downArrow", "leftArrow", "downArrow", "leftArrow");
            Assert.False(Settings.MouseDirAttack);
            Assert.Equal(0.9f, Settings.GamepadVibeAmount, 3);
            Assert.Equal(0.6f, Settings.GamePadDeadZoneSensitivity, 3);
            Assert.Equal(0f, StickX(0.35f));

            Keys("downArrow", "enter", "enter");
            Assert.Equal(CameraShakeSetting.Half, Settings.CameraShakeSetting);
            Game.MainCamera.GetComponent<CameraShakeManager>().GenerateCameraShake(CameraShakeType.Attack);
            Assert.Equal(0.5f, CinemachineImpulseManager.Instance.Generated[^1].Velocity.magnitude, 3);

            Keys("downArrow", "enter");
            Assert.Equal(1, Prompt().GetComponent<LocalizedMultiStateTextUI>().currentStateIndex);
            Keys("enter");
            Assert.True(Game.DataManager.OutGameData.IsStoryMode);
            Assert.Equal(3f, Game.PlayerStateMachine.PlayerRunTimeData.PlayerHp);
            GamePlaySettingUI gameplay = Assert.IsType<GamePlaySettingUI>(Top);
            Assert.False(gameplay.transform.Find("StoryModeRow").gameObject.activeSelf);

            // Back from the prompt the focus is on the first row; up wraps to reset.
            Keys("upArrow", "enter");
            Assert.True(Settings.MouseDirAttack);
            Assert.Equal(1f, Settings.GamepadVibeAmount);
            Assert.Equal(0.7f, Settings.GamePadDeadZoneSensitivity);
            Assert.Equal(CameraShakeSetting.Full, Settings.CameraShakeSetting);
            Assert.True(StickX(0.35f) > 0f);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // GP_Horizontal's value with the gamepad's left stick pushed right by x.
        private static float StickX(float x)
        {
            GameWorld.Feed("<Gamepad>/leftStick", x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0");
            GameWorld.Run(1);
            float value = Game.InputManager.InputActionAsset.FindAction("GP_Horizontal").ReadValue<float>();
            GameWorld.Feed("<Gamepad>/leftStick", "0,0");
            GameWorld.Run(1);
            return value;
        }
    }
}
