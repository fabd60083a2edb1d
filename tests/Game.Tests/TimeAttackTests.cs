// The time-attack course of SkyLand_09, left of the spawn point: its start (x = -8) behind which
// the start door (x = -11) is shut, the linked save point (x = -18), a dead zone hung over the path (x = -23), the
// destination (x = -33) and its goal door (x = -36); ten seconds to run it.
using FMODUnity.StandIn;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TimeAttackTests : StageNineTest
    {
        // The start shows its prompt; interacting saves (the spawn point moves to it), sweeps the camera to the
        // destination and back, opens the start door and starts the timer UI and a countdown on each post (a tick
        // sound each), which rolls their digits. At the destination in time, the interaction opens the goal door,
        // hides the timer and saves the course as done; a death after it leaves the course done.
        [Fact]
        public void TheCourseRunsFromThePromptToTheGoalInTime()
        {
            StartInStageNine();
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -7.5f));
            Assert.True(Starter.transform.Find("InteractPrompt").gameObject.activeSelf);
            GameWorld.Press("<Keyboard>/f");
            Assert.Equal(-8f, Saved(0).SpawnPoint.x, 1);
            Assert.Equal(PlayMode.InGameCutSceneMode, Game.PlayMode);
            Assert.True(WaitFor(() => Player.VirtualCamera.transform.position.x < -30f, 120));
            Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode));
            Assert.True(WaitFor(() => !Blocker("StartDoor").enabled, 120));
            Assert.Equal(1f, TimerGroup.alpha);
            Assert.Equal("00:09", TimerText);
            Assert.True(WaitFor(() => FmodBank.PlayingCount("event:/Object/TimerTimeDown") > 0, 90));
            Assert.Equal(2, FmodBank.PlayingCount("event:/Object/TimerTimeDown"));
            Assert.NotEqual(0.9f, Dest.GetComponentInChildren<SpriteRenderer>().material.GetFloat("_OffsetUvY"), 2);

            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -32.5f));
            Assert.True(Blocker("GoalDoor").enabled);
            GameWorld.Press("<Keyboard>/f");
            Assert.True(WaitFor(() => !Blocker("GoalDoor").enabled, 120));
            Assert.True(WaitFor(() => TimerGroup.alpha == 0f, 60));
            Assert.False(Dest.isTimeOver);
            Assert.False(Saved<bool>("SkyLand_09_TimerDest_CollEnabled"));
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -40f, 300));
            Player.Entity.Kill();
            Assert.False(Saved<bool>("SkyLand_09_TimerDest_IsTimeOver"));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Left to run out, the time locks the course: both posts have counted down (their tens of seconds rolled
        // from 1 to 0), the start's time-out hides the timer and returns its loop sound; the destination's collider
        // goes off and it offers no prompt.
        [Fact]
        public void TimeOutLocksTheCourse()
        {
            StartInStageNine();
            StartTheRun();
            Assert.True(WaitFor(() => Dest.isTimeOver, 1200));
            Assert.Equal("00:00", TimerText);
            Assert.Equal(5f / 6f, TensOfSeconds(Starter), 2);
            Assert.Equal(5f / 6f, TensOfSeconds(Dest), 2);
            Assert.False(Dest.GetComponent<BoxCollider2D>().enabled);
            Assert.True(WaitFor(() => TimerGroup.alpha == 0f, 60));
            Assert.Equal(0, FmodBank.PlayingCount("event:/Object/TimerActLoop"));
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -34f, 600));
            Assert.Null(Player.InAreaTrigger);
        }

        // Touching the linked save point and then dying locks the course, saved at once: the reloaded destination
        // is locked. Its death listener goes with it, so a later death reaches no destroyed destination.
        [Fact]
        public void DyingAfterTheLinkedSavePointLocksTheCourse()
        {
            StartInStageNine();
            StartTheRun();
            JumpIntoTheDeadZone();
            Assert.True(WaitFor(() => Player.Entity.IsDead, 60));
            Assert.True(Saved<bool>("SkyLand_09_TimerDest_IsTimeOver"));
            Assert.True(WaitFor(() => Scenes.IsLoadingScene, 120));
            Assert.True(WaitFor(() => InScene(StageNine) && !Player.Entity.IsDead));
            Assert.True(Dest.isTimeOver);
            Assert.False(Dest.GetComponent<BoxCollider2D>().enabled);

            Player.Entity.Kill();
            Assert.True(WaitFor(() => InScene(StageNine) && !Player.Entity.IsDead));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A run in a game started again from the save has no camera sweep: the interaction opens the start door
        // and starts the run once ("TimerAct" once, one loop on the start and one on the destination).
        [Fact]
        public void ARunWithoutTheSweepStartsOnce()
        {
            StartInStageNine();
            StartTheRun();
            Assert.True(GameWorld.Boot(firstStage: StageNine));
            Keys("enter", "enter");
            Assert.True(WaitFor(() => InScene(StageNine) && Player.InAreaTrigger == Starter));

            GameWorld.Press("<Keyboard>/f");
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(1, FmodBank.PlayingCount("event:/Object/TimerAct"));
            Assert.Equal(2, FmodBank.PlayingCount("event:/Object/TimerActLoop"));
            Assert.True(WaitFor(() => TimerGroup.alpha == 1f && TimerText == "00:09", 60));
            Assert.True(WaitFor(() => !Blocker("StartDoor").enabled, 120));
        }

        private static TimeAttackTrigger Starter => Find<TimeAttackTrigger>();

        private static TimeAttackTriggerDest Dest => Find<TimeAttackTriggerDest>();

        private static float TensOfSeconds(TimeAttackTimerBase timer)
        {
            return timer.transform.Find("Digit2").GetComponent<SpriteRenderer>().material.GetFloat("_OffsetUvY");
        }

        private static CanvasGroup TimerGroup => Game.timerUI.GetComponent<CanvasGroup>();

        private static string TimerText => ((TMP_Text)Wiring.Get(Game.timerUI, "timerText")).text;

        private static BoxCollider2D Blocker(string door)
        {
            return Scenes.CurrentSceneRoot.transform.Find(door).GetComponent<BoxCollider2D>();
        }

        private static T Saved<T>(string key)
        {
            return (T)ES3.Load<System.Collections.Generic.Dictionary<string, object>>("InGameData", "GameSaveData0")[key];
        }
    }
}
