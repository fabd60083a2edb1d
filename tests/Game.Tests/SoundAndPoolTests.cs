// Issue 12, sound and pools: FmodSfxPool and BGMManager as the stage's objects use them, and the object pools.
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using FMODUnity.StandIn;
using Start;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SoundAndPoolTests : WorldTest
    {
        // sound.txt: the music zone changes the BGM (its bus at the settings' volume); the ice machine's hum loops
        // and the door's close sound, borrowed with its volume by distance, is reused once returned; the pause
        // menu pauses the hum and resuming plays it on; back at the title every sound is returned, the stage's
        // music faded out and released; on quit the BGM manager releases its events, the death snapshot too.
        [Fact]
        public void SoundsArePooledPausedReturnedAndReleased()
        {
            List<GameWorld.InputEvent> script = Script("sound");
            GameWorld.Start(World);
            PlayUntil(script, 520);
            Assert.Equal(PLAYBACK_STATE.PLAYING, State(Only(WorldStage.StageBgm)));
            RuntimeManager.GetBus("bus:/BGM").getVolume(out float bus);
            Assert.Equal(Game.GameSettingManager.GetBGMVolume(), bus);
            Assert.Equal(PLAYBACK_STATE.PLAYING, State(Only(Hum)));
            Only(Close).getParameterByName("Distance_Volume", out float volume);
            Assert.InRange(volume, 0.8f, 0.9f);

            PlayUntil(script, 650);
            Assert.Equal(PLAYBACK_STATE.STOPPED, State(Only(Close)));
            PlayUntil(script, 680);
            Assert.True(Paused(Only(Hum)));
            PlayUntil(script, 720);
            Assert.False(Paused(Only(Hum)));

            PlayUntil(script, 900);
            Assert.Equal(PLAYBACK_STATE.STOPPED, State(Only(Hum)));
            Assert.Empty(FmodBank.Instances(WorldStage.StageBgm));
            Assert.Equal(1, FmodBank.PlayingCount(Start.Assets.Sound.MainMenuBgm));
            PlayUntil(script, 1000);
            Assert.True(Engine.QuitRequested);
            Assert.False(BGMManager.Instance.DieSnapShot.isValid());
        }

        // A sound returned by hand is pooled once, though its STOPPED callback follows: two borrows then get two
        // instances.
        [Fact]
        public void ReturnedSoundIsPooledOnce()
        {
            StartInWorld();
            FmodSfxPool pool = FmodSfxPool.Instance;
            EventReference sound = pool.SoundProfile.Object["Lever"];
            EventInstance first = pool.Borrow(sound, Game.PlayerStateMachine.transform);
            first.start();
            GameWorld.Run(2);
            pool.Return(first);
            GameWorld.Run(5);
            EventInstance a = pool.Borrow(sound, Game.PlayerStateMachine.transform);
            EventInstance b = pool.Borrow(sound, Game.PlayerStateMachine.transform);
            Assert.NotEqual(a.handle, b.handle);
        }

        private const string Hum = "event:/Object/IceMachineLoop";
        private const string Close = "event:/Object/DoorGearClose";

        // The event's one instance.
        private static EventInstance Only(string path)
        {
            return Assert.Single(FmodBank.Instances(path));
        }

        private static PLAYBACK_STATE State(EventInstance instance)
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            return state;
        }

        private static bool Paused(EventInstance instance)
        {
            instance.getPaused(out bool paused);
            return paused;
        }
    }
}
