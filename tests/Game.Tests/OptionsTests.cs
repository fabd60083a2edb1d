// The options hub from the main menu and the pause menu, the gameplay, video and audio
// settings, and the settings saved with Easy Save and applied at start-up.
using System.Collections.Generic;
using Cinemachine;
using Start;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test works the options screens through key presses sent by Keys, then checks the
    /// Settings values, the engine objects they drive (screen, frame rate, FMOD buses, a material,
    /// the input binding) and that Engine.ErrorCount stayed at 0.
    /// </summary>
    public class OptionsTests : SettingsTest
    {
        [Fact]
        public void TheHubPreviewsAndOpensEachPanelAndCancelReturns()
        {
            Assert.True(GameWorld.Boot());
            Options<GamePlaySettingUI>();
            OptionUI hub = Find<OptionUI>();
            // Opened from the main menu, the hub keeps the story-mode row hidden.
            Assert.False(StoryModeRow(hub));
            // Escape leaves the gameplay panel and puts the hub back on top.
            Keys("escape");
            Assert.Same(hub, Top);
            // Passing true also finds inactive children, so all five panels are counted even
            // though only the focused one is shown.
            SettingUIBase[] panels = hub.GetComponentsInChildren<SettingUIBase>(true);
            Assert.Equal(5, panels.Length);
            // The loop starts at 1 because panel 0 is already previewed. Down arrow previews the
            // next panel and hides the one before it; for example, at i = 2 panels[2] shows and
            // panels[1] hides. Enter opens that panel, escape returns, and the hub keeps focus at
            // i.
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
            // Escape on the hub closes it and leaves the main menu on top.
            Keys("escape");
            Assert.False(hub.gameObject.activeSelf);
            Assert.IsType<MainMenuUI>(Top);

            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
            Options<GamePlaySettingUI>();
            // In this game's pause the story-mode row is hidden as well.
            Assert.False(StoryModeRow(Find<OptionUI>()));
            // The first escape leaves the gameplay panel and the second leaves the hub; play stays
            // paused under the pause menu.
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
            // Enter turns mouse-direction attack off. Down and left lowers vibration from 1 to
            // 0.9, and down and left again lowers the dead-zone sensitivity from 0.7 to 0.6.
            Keys("enter", "downArrow", "leftArrow", "downArrow", "leftArrow");
            Assert.False(Settings.MouseDirAttack);
            Assert.Equal(0.9f, Settings.GamepadVibeAmount, 3);
            Assert.Equal(0.6f, Settings.GamePadDeadZoneSensitivity, 3);
            // The stick's dead zone is one minus the sensitivity: 0.6 gives 0.4, and the reset's
            // 0.7 gives 0.3 below.
            Assert.Equal(0.4f, StickDeadzone(), 3);

            // Two presses on the camera-shake row take it from Full to Half.
            Keys("downArrow", "enter", "enter");
            Assert.Equal(CameraShakeSetting.Half, Settings.CameraShakeSetting);
            Game.MainCamera.GetComponent<CameraShakeManager>().GenerateCameraShake(CameraShakeType.Attack);
            // At Half, the attack shake's last generated impulse has a velocity of 0.5.
            Assert.Equal(0.5f, CinemachineImpulseManager.Instance.Generated[^1].Velocity.magnitude, 3);

            Keys("downArrow", "enter");
            // State index 1 picks the prompt's wording for turning story mode on.
            Assert.Equal(1, Prompt().GetComponent<LocalizedMultiStateTextUI>().currentStateIndex);
            // Confirming turns on story mode, sets the player's HP to 3 and hides the row.
            Keys("enter");
            Assert.True(Game.DataManager.OutGameData.IsStoryMode);
            Assert.Equal(3f, Game.PlayerStateMachine.PlayerRunTimeData.PlayerHp);
            GamePlaySettingUI gameplay = Assert.IsType<GamePlaySettingUI>(Top);
            Assert.False(gameplay.transform.Find("StoryModeRow").gameObject.activeSelf);

            // Back from the prompt the focus is on the first row; up wraps to reset.
            Keys("upArrow", "enter");
            // Reset restores the defaults: mouse direction on, vibration 1, sensitivity 0.7 and
            // full shake.
            Assert.True(Settings.MouseDirAttack);
            Assert.Equal(1f, Settings.GamepadVibeAmount);
            Assert.Equal(0.7f, Settings.GamePadDeadZoneSensitivity);
            Assert.Equal(CameraShakeSetting.Full, Settings.CameraShakeSetting);
            Assert.Equal(0.3f, StickDeadzone(), 3);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Video from the main menu: brightness, screen mode, resolution, frame limit, VSync, reset.
        [Fact]
        public void VideoSettingsReachTheScreenQualityAndFrameRate()
        {
            Assert.True(GameWorld.Boot());
            Options<VideoSettingUI>(1);
            // Right arrow raises brightness from its default 0.5 to 0.6.
            Keys("rightArrow");
            Assert.Equal(0.6f, Settings.Brightness, 3);
            // The volume manager's private material is read so the test can check that the shader
            // value follows the setting.
            Material brightness = (Material)Wiring.Get(Singleton<VolumeManager>.Instance, "brightnessMaterial");
            Assert.Equal(0.6f, brightness.GetFloat("_Brightness"), 3);

            // Enter on the screen-mode row gives Window. Enter on the resolution row moves the
            // index from 4 to 5, which here is 3840 x 2160.
            Keys("downArrow", "enter", "downArrow", "enter");
            Assert.Equal(ScreenMode.Window, Settings.ScreenMode);
            Assert.Equal(5, Settings.ScreenResolutionIndex);
            Assert.Equal((3840, 2160, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));

            // Two presses on the frame-limit row give Thirty. That sets a 30 frame target with
            // VSync off.
            Keys("downArrow", "enter", "enter");
            Assert.Equal(FrameLimit.Thirty, Settings.FrameLimit);
            Assert.Equal((30, 0, false), (Application.targetFrameRate, QualitySettings.vSyncCount, Settings.VSyncOn));
            // Turning VSync on clears the frame limit. The target becomes -1, so the display's
            // sync paces frames.
            Keys("downArrow", "enter");
            Assert.Equal((-1, 1, FrameLimit.None), (Application.targetFrameRate, QualitySettings.vSyncCount, Settings.FrameLimit));
            // Enter again on the VSync row turns it off, and the limit falls back to Sixty.
            Keys("enter");
            Assert.Equal((60, 0, FrameLimit.Sixty), (Application.targetFrameRate, QualitySettings.vSyncCount, Settings.FrameLimit));

            // Reset gives brightness 0.5, full screen, index 4 (1920 x 1080 exclusive) and VSync
            // on.
            Keys("downArrow", "enter");
            Assert.Equal((0.5f, ScreenMode.FullScreen, 4, true), (Settings.Brightness, Settings.ScreenMode, Settings.ScreenResolutionIndex, Settings.VSyncOn));
            Assert.Equal((1920, 1080, FullScreenMode.ExclusiveFullScreen), (Screen.width, Screen.height, Screen.fullScreenMode));
            Assert.Equal((-1, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Audio from the pause: master, music and effects reach the FMOD buses (each times master); reset gives 0.7.
        [Fact]
        public void AudioSlidersSetTheBusesAndResetGivesSeventyPercent()
        {
            Play();
            Options<AudioSettingUI>(2);
            // Master goes from 0.7 to 0.8 and music from 0.7 to 0.5 after two steps; effects go
            // from 0.7 to 0.6.
            Keys("rightArrow", "downArrow", "leftArrow", "leftArrow", "downArrow", "leftArrow");
            Assert.Equal((0.8f, 0.5f, 0.6f), (Settings.MasterVolume, Settings.MusicVolume, Settings.SfxVolume), Near);
            // A bus volume is its slider times master: music 0.5 x 0.8 = 0.4 on both BGM and AMB,
            // and effects 0.6 x 0.8 = 0.48. After reset, 0.7 x 0.7 = 0.49.
            Assert.Equal(0.4f, Bus("bus:/BGM"), 3);
            Assert.Equal(0.4f, Bus("bus:/AMB"), 3);
            Assert.Equal(0.48f, Bus("bus:/SFX"), 3);

            Keys("downArrow", "enter");
            Assert.Equal((0.7f, 0.7f, 0.7f), (Settings.MasterVolume, Settings.MusicVolume, Settings.SfxVolume));
            Assert.Equal(0.49f, Bus("bus:/BGM"), 3);
            Assert.Equal(0.49f, Bus("bus:/SFX"), 3);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Changed in the panels (audio last: its setters alone raise the save), then the start is run again.
        [Fact]
        public void ChangedSettingsAreSavedAndAppliedAfterARestart()
        {
            Assert.True(GameWorld.Boot());
            Options<GamePlaySettingUI>();
            // The sequence is the gameplay panel's edits from the test above, except that one
            // press on camera shake gives Off where two gave Half.
            Keys("enter", "downArrow", "leftArrow", "downArrow", "leftArrow", "downArrow", "enter");
            // Video: brightness up to 0.6, screen mode to Window, then the resolution row is
            // skipped and two presses set the frame limit to Thirty.
            Keys("escape", "downArrow", "enter", "rightArrow", "downArrow", "enter", "downArrow", "downArrow", "enter", "enter");
            // Audio: master 0.8, music 0.6, effects 0.6, so the SFX bus reads 0.6 x 0.8 = 0.48
            // after the restart.
            Keys("escape", "downArrow", "enter", "rightArrow", "downArrow", "leftArrow", "downArrow", "leftArrow");

            // Booting again runs start-up, which loads the saved values and applies them.
            Assert.True(GameWorld.Boot());
            Assert.Equal((false, CameraShakeSetting.Off), (Settings.MouseDirAttack, Settings.CameraShakeSetting));
            Assert.Equal((0.9f, 0.6f, 0.6f), (Settings.GamepadVibeAmount, Settings.GamePadDeadZoneSensitivity, Settings.Brightness), Near);
            Assert.Equal((0.8f, 0.6f, 0.6f), (Settings.MasterVolume, Settings.MusicVolume, Settings.SfxVolume), Near);
            Assert.Equal((ScreenMode.Window, FrameLimit.Thirty, false), (Settings.ScreenMode, Settings.FrameLimit, Settings.VSyncOn));
            Assert.Equal((2560, 1440, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            Assert.Equal((30, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.Equal(0.48f, Bus("bus:/SFX"), 3);
            Material brightness = (Material)Wiring.Get(Singleton<VolumeManager>.Instance, "brightnessMaterial");
            Assert.Equal(0.6f, brightness.GetFloat("_Brightness"), 3);
            Assert.Equal(0.4f, StickDeadzone(), 3);
        }

        // A settings file without the settings key: the defaults, with the system language's locale (Japanese is
        // "ja"); a locale that is missing falls back to English once.
        [Fact]
        public void ASettingsFileWithoutItsKeyGetsTheDefaultsAndTheSystemLanguage()
        {
            // An unrelated key is saved so the settings file exists but holds no settings key.
            ES3.Save("Other", 1, "GameSettingData");
            GameWorld.Start();
            // The system language is set after Start and before the frames run, so the start-up
            // language choice sees Japanese.
            Application.systemLanguage = SystemLanguage.Japanese;
            Assert.True(GameWorld.RunUntil(() => GameWorld.MainMenuUp, 600));
            Assert.Equal((4, 0.5f, true), (Settings.ScreenResolutionIndex, Settings.Brightness, Settings.VSyncOn));
            Assert.Equal((true, 0.7f), (Settings.MouseDirAttack, Settings.GamePadDeadZoneSensitivity));
            Assert.Equal("ja", LocalizationSettings.SelectedLocale.Identifier.Code);

            // No locale exists for "de", so the selection falls back to English.
            GameSettingManager.SetLanguage("de");
            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
        }

        /// <summary>
        /// The sum of the three absolute differences must stay under 0.001. This lets float steps
        /// such as 0.7 - 0.1 - 0.1 match 0.5.
        /// </summary>
        private static readonly IEqualityComparer<(float, float, float)> Near =
            EqualityComparer<(float, float, float)>.Create((a, b) => Mathf.Abs(a.Item1 - b.Item1) + Mathf.Abs(a.Item2 - b.Item2) + Mathf.Abs(a.Item3 - b.Item3) < 0.001f);

        private static float Bus(string path)
        {
            // Reads the bus's current volume through the FMOD runtime's bus lookup.
            FMODUnity.RuntimeManager.GetBus(path).getVolume(out float volume);
            return volume;
        }

        // Story mode is offered only in the pause of a game not in story mode.
        private static bool StoryModeRow(OptionUI hub)
        {
            // The row lives under the hub's gameplay panel, so its active flag is read there.
            return hub.transform.Find("GamePlaySettingUI/StoryModeRow").gameObject.activeSelf;
        }

        // The dead zone on GP_Horizontal's stick binding (its axisDeadzone's min); the stick is read only in play,
        // with no menu holding the input.
        private static float StickDeadzone()
        {
            string processors = Game.InputManager.InputActionAsset.FindAction("GP_Horizontal").bindings[0].effectiveProcessors;
            // The code expects the processor string to be a single "axisDeadzone(min=…)". For
            // "axisDeadzone(min=0.3)", it drops the prefix, trims ")" and parses "0.3" in the
            // invariant culture so the decimal point reads the same in any locale.
            return float.Parse(processors.Substring("axisDeadzone(min=".Length).TrimEnd(')'), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
