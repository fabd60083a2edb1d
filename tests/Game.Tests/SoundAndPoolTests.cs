// Sound and pools: FmodSfxPool and BGMManager as the stage's objects use them, and the object pools.
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using FMODUnity.StandIn;
using Start;
using UnityEngine;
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
            PlayUntil(script, 350);
            Assert.Equal(PLAYBACK_STATE.PLAYING, State(Only("event:/Object/Waterfall")));
            Only("event:/Object/Waterfall").getParameterByName("Distance_Volume", out float near);
            Assert.Equal(1f - Mathf.Sqrt(5f) / 10f, near, 2);
            Assert.Equal(PLAYBACK_STATE.PLAYING, State(Only("event:/Object/SteamPuff")));
            PlayUntil(script, 520);
            Assert.Single(FmodBank.Instances("event:/Object/SteamPuff"));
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

        // A pooled sound follows its source: moved out of its range, the sound falls silent.
        [Fact]
        public void PooledSoundFollowsItsSourceOutOfRange()
        {
            StartInWorld();
            Transform source = Wiring.Make("Source", null, PlayerPosition.x, PlayerPosition.y).transform;
            EventInstance sound = FmodSfxPool.Instance.PlaySound("Lever", source, FmodSfxPool.Instance.SoundProfile.Object);
            source.position += Vector3.right * 100f;
            GameWorld.Run(1);
            sound.getParameterByName("Distance_Volume", out float volume);
            Assert.Equal(0f, volume);
        }

        // pools.txt: the sword man's hits and death take an effect and oil from their pools; the effect goes back
        // when its particles stop; the debris falls to the floor and bounces; back at the title the pools take
        // back what is still out (the oil, the debris).
        [Fact]
        public void PooledObjectsAreHandedOutAndTakenBack()
        {
            List<GameWorld.InputEvent> script = Script("pools");
            GameWorld.Start(World);
            PlayUntil(script, 1100);
            Assert.Contains("Eff_AttackHit(Clone)", Out());
            Assert.Contains("HitOil(Clone)", Out());
            PlayUntil(script, 1280);
            Assert.DoesNotContain("Eff_AttackHit(Clone)", Out());

            PlayUntil(script, 1300);
            Transform piece = Game.transform.Find("Debris(Clone)/Piece");
            float lowest = piece.position.y;
            PlayUntil(script, 1340);
            lowest = Mathf.Min(lowest, piece.position.y);
            Assert.InRange(lowest, 0f, 0.2f);
            PlayUntil(script, 1350);
            Assert.True(piece.position.y > lowest + 0.2f);
            Assert.Contains("DeadOil(Clone)", Out());

            PlayUntil(script, 1440);
            Assert.True(WaitFor(() => GameWorld.MainMenuUp, 50));
            Assert.Equal(new[] { "DistortionLine" }, Out());
        }

        // A projectile from its profile goes back to its pool when switched off, and the next one handed out is
        // the same.
        [Fact]
        public void ProjectileReturnsWhenSwitchedOff()
        {
            StartInWorld();
            ProjectilePoolingManager pool = Game.ObjectPoolingManager.ProjectilePoolingManager;
            Projectile arrow = pool.Pop("Arrow");
            Assert.True(arrow.gameObject.activeSelf);
            arrow.gameObject.SetActive(false);
            Assert.Same(arrow, pool.Pop("Arrow"));
        }

        // The names of GameManager's active children: the pooled objects out, and the distortion line.
        private static List<string> Out()
        {
            List<string> names = new List<string>();
            foreach (Transform child in Game.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    names.Add(child.name);
                }
            }
            return names;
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
