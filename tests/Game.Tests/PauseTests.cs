// The pause menu in play (resume, cancel after its 0.2 s guard) and its skill select.
using System.Collections.Generic;
using FMOD.Studio;
using Start;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PauseTests : SettingsTest
    {
        [Fact]
        public void PauseStopsPlayAndResumeOrALateCancelGoesOn()
        {
            Play();
            List<bool> states = new List<bool>();
            Pause.OnPauseStateChanged += states.Add;
            EventInstance jump = Singleton<FmodSfxPool>.Instance.PlaySound("Jump", Game.PlayerStateMachine.transform,
                Singleton<FmodSfxPool>.Instance.SoundProfile.Player);

            Keys("escape");
            Assert.Equal(PlayMode.PauseMode, Game.PlayMode);
            Assert.Equal(0f, Game.TimeManager.TimeScale);
            Assert.IsType<PauseUI>(Top);
            jump.getPaused(out bool paused);
            Assert.True(paused);
            Keys("enter");
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(1f, Game.TimeManager.TimeScale);
            jump.getPaused(out paused);
            Assert.False(paused);

            // A cancel at once is ignored, one after 0.2 s closes.
            GameWorld.Press("<Keyboard>/escape");
            GameWorld.Press("<Keyboard>/escape");
            Assert.Equal(PlayMode.PauseMode, Game.PlayMode);
            GameWorld.Run(12);
            Keys("escape");
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(1f, Game.TimeManager.TimeScale);
            Assert.Equal(new[] { true, false, true, false }, states);

            // Pad A (submit and jump) on "resume" leaves the player on the ground; a press after it jumps.
            GameWorld.Press("<Gamepad>/start");
            GameWorld.Run(8);
            GameWorld.Press("<Gamepad>/buttonSouth");
            GameWorld.Run(8);
            Assert.Equal(PlayerStateType.Idle, Game.PlayerStateMachine.CurrentStateType);
            GameWorld.Press("<Gamepad>/buttonSouth");
            Assert.Equal(PlayerStateType.Jump, Game.PlayerStateMachine.CurrentStateType);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Tab in the pause menu: the skill select; right and enter show the second skill in the info panel, enter
        // equips it (SkillSwitched), left shows the first; escape goes back to the select, tab to the pause menu, and
        // again to the select.
        [Fact]
        public void TheSkillSelectShowsASkillAndEquipsIt()
        {
            Play();
            List<ModelEventType> events = new List<ModelEventType>();
            Game.DataManager.OutGameData.Attach(new Events(events));
            Keys("escape", "tab");
            PlayerSkillSelectUI select = Assert.IsType<PlayerSkillSelectUI>(Top);
            Keys("rightArrow", "enter");
            PlayerSkillInfoUI info = Assert.IsType<PlayerSkillInfoUI>(Top);
            Assert.Equal(("Multiple Throw", "Throw three shuriken in a fan."), (info.SkillTitleText.text, info.SkillInfoText.text));
            Keys("enter");
            Assert.Equal(new[] { ModelEventType.SkillSwitched }, events);
            Assert.True(Game.DataManager.OutGameData.PlayerSkills[PlayerSkillType.MultiThrow]);
            Assert.False(Game.DataManager.OutGameData.PlayerSkills[PlayerSkillType.Default]);
            Assert.False(info.transform.Find("equip").gameObject.activeSelf);
            Keys("leftArrow");
            Assert.Equal("Shuriken", info.SkillTitleText.text);
            Assert.True(info.transform.Find("equip").gameObject.activeSelf);
            // Escape in the info goes back one level, to the skill select.
            Keys("escape");
            Assert.Same(select, Top);

            Keys("tab");
            Assert.IsType<PauseUI>(Top);
            Keys("tab");
            Assert.Same(select, Top);
            EquipButtonUI[] buttons = select.transform.parent.GetComponentsInChildren<EquipButtonUI>(true);
            Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(buttons, b => b.IsEquipped));
            Assert.False(buttons[2].gameObject.activeSelf);
            Keys("escape");
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(0, Engine.ErrorCount);
        }

        private sealed class Events : Presenter
        {
            private readonly List<ModelEventType> seen;

            public Events(List<ModelEventType> seen)
            {
                this.seen = seen;
            }

            public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
            {
                seen.Add(modelEventType);
            }
        }
    }
}
