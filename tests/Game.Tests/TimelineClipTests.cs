// The talk's video, time-scale and sprite-animation tracks in SkyLand_08.
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class TimelineClipTests : CutsceneTest
    {
        // While the talk waits for input the elder's sprite keeps changing. After the lines the vision's clip shows
        // its video player and plays it in step with the talk while time slows down across the clip; the pause menu
        // puts the time scale back to 1 and takes the video with the talk; at the clip's end the player is hidden
        // and time runs at 1 again.
        [Fact]
        public void VisionPlaysWithTheTalkAsTimeSlowsAndSpriteLoopsWhilePaused()
        {
            StartInCutsceneStage();
            Transform root = Scenes.CurrentSceneRoot.transform;
            PlayableDirector talk = Director("Talk");
            SpriteRenderer elder = root.Find("Elder").GetComponent<SpriteRenderer>();
            VideoPlayer vision = root.Find("StageCanvas/Vision").GetComponent<VideoPlayer>();
            Assert.True(Hold("rightArrow", () => talk.state == PlayState.Playing, 1200));
            Assert.True(WaitFor(() => talk.state == PlayState.Paused));
            HashSet<string> frames = new HashSet<string>();
            for (int i = 0; i < 30; i++)
            {
                GameWorld.Run(1);
                frames.Add(elder.sprite.name);
            }
            Assert.Equal(PlayState.Paused, talk.state);
            Assert.Equal(4, frames.Count);
            Keys("enter", "enter");

            Assert.True(WaitFor(() => vision.gameObject.activeSelf && vision.isPlaying, 600));
            GameWorld.Run(20);
            float scale = Time.timeScale;
            Assert.InRange(scale, 0.5f, 0.99f);
            Assert.True(vision.time > 0);
            Keys("escape");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(vision.isPlaying);
            GameWorld.Run(20);
            Keys("escape");
            GameWorld.Run(5);
            Assert.True(vision.isPlaying);
            Assert.True(Time.timeScale < scale);
            Assert.True(WaitFor(() => !vision.gameObject.activeSelf, 600));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
