// Issue 7, jobs 1 and 9: the pause menu in play (resume, cancel after its 0.2 s guard) and its skill select.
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
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
