// The cutscenes of SkyLand_08 on TimelineModulePlayer: the intro (a trigger at x = 4, its start
// point at x = 7), played once in the game world with its signals' commands.
using Cinemachine;
using FMODUnity.StandIn;
using Start;
using Start.Assets;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class CutsceneTests : CutsceneTest
    {
        // The trigger switches to the in-game cutscene mode; the player walks to the start point and the intro plays
        // (its state track makes the player jump) with the player's sprite bound through the "Player" provider; its signals change the BGM, ring and stop
        // the bell, set the brain's blends and the global volume, hand the animator back, teach the strong attack
        // and set the reward; the completion signal returns to GameMode, saves the spawn point and the intro as
        // played, and turns it off with its trigger; loaded again, the scene keeps it off.
        [Fact]
        public void IntroPlaysOnceWithItsCommands()
        {
            StartInCutsceneStage();
            PlayableDirector intro = Director("Intro");
            PlayerStateMachine player = Game.PlayerStateMachine;
            Assert.True(Hold("rightArrow", () => Game.PlayMode == PlayMode.InGameCutSceneMode));
            Assert.True(WaitFor(() => intro.state == PlayState.Playing));
            Assert.InRange(PlayerPosition.x, 6f, 7.5f);
            Assert.True(WaitFor(() => PlayerPosition.y > 1f, 30));
            Assert.True(WaitFor(() => intro.time > 0.8));
            Assert.False(player.Animator.enabled);
            Assert.StartsWith("Frame", player.GFX.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(1, FmodBank.PlayingCount("event:/Timeline/" + Cutscenes.Bell));
            Assert.Equal(1, FmodBank.PlayingCount(Cutscenes.SkyLandBgm));

            // SkyLand_08 is not the game's first play scene (SkyLand_01), where a finished cutscene would stop the BGM.
            Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode));
            Assert.Equal(1, FmodBank.PlayingCount(Cutscenes.SkyLandBgm));
            Assert.Equal(0, FmodBank.PlayingCount("event:/Timeline/" + Cutscenes.Bell));
            Assert.NotNull(Game.MainCamera.GetComponent<CinemachineBrain>().m_CustomBlends);
            Assert.Equal("SecondVolume", VolumeManager.Instance.GlobalVolume.name);
            Assert.True(player.Animator.enabled);
            Assert.True(player.PlayerRunTimeData.CanStrongAttack);
            Assert.Equal(3, Saved(0).Reward);
            Assert.Equal(9f, Saved(0).SpawnPoint.x, 1);
            Assert.Equal(true, Game.DataManager.LoadInGameDataPartial(CutsceneStage.IntroId + "_IsPlayed")[CutsceneStage.IntroId + "_IsPlayed"]);
            Assert.False(intro.gameObject.activeSelf);

            Game.ReStartGame();
            Assert.True(WaitFor(() => Scenes.IsLoadingScene));
            Assert.True(WaitFor(() => InScene(CutsceneStage.Name) && Game.PlayMode == PlayMode.GameMode));
            Assert.False(Director("Intro").gameObject.activeSelf);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The talk (a trigger at x = 12) plays in GameMode: the pause menu pauses it and its listeners, closing the
        // menu resumes them; its first line stops it for input; holding cancel (the gamepad's east button) past 1.5 s
        // skips it before its chime: the listeners hear it complete and stop, and its main box is hidden. Walked onto
        // again, it plays anew and its first line stops it for input again.
        [Fact]
        public void TalkPausesWithTheGameAndSkipsOnAHeldCancel()
        {
            StartInCutsceneStage();
            PlayableDirector talk = Director("Talk");
            Assert.True(Hold("rightArrow", () => talk.state == PlayState.Playing));
            Listener listener = new Listener();
            talk.GetComponent<TimelineModulePlayer>().SettingInGameBindingData(listener, new TimelineBindingData());
            Keys("escape");
            Assert.Equal(PlayState.Paused, talk.state);
            GameWorld.Run(20);
            Keys("escape");
            Assert.Equal(PlayState.Playing, talk.state);

            Assert.True(WaitFor(() => talk.state == PlayState.Paused));
            GameWorld.Feed("<Gamepad>/buttonEast", "1");
            Assert.True(WaitFor(() => listener.Heard.Contains("complete"), 120));
            GameWorld.Feed("<Gamepad>/buttonEast", "0");
            GameWorld.Run(400);
            Assert.Equal(0, FmodBank.PlayingCount("event:/Timeline/" + Cutscenes.Chime));
            Assert.Equal(new[] { "pause", "resume", "pause", "complete", "stop" }, listener.Heard);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.False(Game.DialogueManager.DialogueUIManager.transform.Find("DialogueMainTextBox").gameObject.activeSelf);

            // The skip does not carry over: walked onto again, the talk plays on, and its first line stops it again.
            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 14f));
            Assert.True(Hold("leftArrow", () => talk.state == PlayState.Playing));
            GameWorld.Run(30);
            Assert.Equal(PlayState.Playing, talk.state);
            Assert.True(WaitFor(() => talk.state == PlayState.Paused, 60));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The way out (a trigger at x = -16, past the shrine) moves to SkyLand_01 by its signal, where the player
        // walks again.
        [Fact]
        public void ExitSignalMovesToSkyLand01()
        {
            StartInCutsceneStage();
            Assert.True(Hold("leftArrow", () => Scenes.IsLoadingScene));
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
            float x = PlayerPosition.x;
            Assert.True(Hold("rightArrow", () => PlayerPosition.x > x + 2f, 300));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The shrine (x = -8), off while the player is out of its zone, plays on each entry by the reward: the first
        // visit's timeline, then at reward 0 the one for too little; at reward 3 the newly reached stage, saved; each
        // ends by its director stopping, after the shrine has been turned off and on again.
        [Fact]
        public void ShrinePlaysByRewardAndSavesWhatItPlayed()
        {
            StartInCutsceneStage();
            GameObject shrine = Scenes.CurrentSceneRoot.transform.Find("Shrine").gameObject;
            System.Collections.Generic.List<string> played = new System.Collections.Generic.List<string>();
            shrine.GetComponent<PlayableDirector>().played += d => played.Add(d.playableAsset.name);
            int stage = -1;
            shrine.GetComponent<SequenceTriggerTimelinePlayer>().OnNewStageAchieved.AddListener(i => stage = i);
            for (int visit = 0; visit < 3; visit++)
            {
                if (visit == 2)
                {
                    Game.DataManager.OutGameData.SetReward(3);
                }
                Assert.True(Hold("leftArrow", () => Game.PlayMode == PlayMode.InGameCutSceneMode));
                Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode));
                Assert.True(Hold("rightArrow", () => !shrine.activeSelf));
            }
            Assert.Equal(new[] { "ShrineFirst", "ShrineInsufficient", "ShrineStage3" }, played);
            Assert.Equal(0, stage);
            Assert.Equal(3, Game.DataManager.LoadInGameDataPartial("SkyLand_08_Shrine_LastReward")["SkyLand_08_Shrine_LastReward"]);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Stages reached together (3 and 7 at a reward of 10) are played in turn, one a visit after the first.
        [Fact]
        public void ShrinePlaysStagesReachedTogetherInTurn()
        {
            StartInCutsceneStage();
            GameObject shrine = Scenes.CurrentSceneRoot.transform.Find("Shrine").gameObject;
            SequenceTriggerTimelinePlayer player = shrine.GetComponent<SequenceTriggerTimelinePlayer>();
            TimelineTriggerSequenceData data = (TimelineTriggerSequenceData)Wiring.Get(player, "sequenceData");
            data.Stages.Add(new TimelineSequenceStage { RequiredReward = 7, Timeline = data.Stages[0].Timeline, PlayOnce = false });
            System.Collections.Generic.List<int> stages = new System.Collections.Generic.List<int>();
            player.OnNewStageAchieved.AddListener(stages.Add);
            Game.DataManager.OutGameData.SetReward(10);
            for (int visit = 0; visit < 3; visit++)
            {
                Assert.True(Hold("leftArrow", () => Game.PlayMode == PlayMode.InGameCutSceneMode));
                Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode));
                Assert.True(Hold("rightArrow", () => !shrine.activeSelf));
            }
            Assert.Equal(new[] { 0, 1 }, stages);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Records what a timeline player tells it.
        private class Listener : ITimelineListener
        {
            public readonly System.Collections.Generic.List<string> Heard = new System.Collections.Generic.List<string>();

            public System.Collections.IEnumerator OnTimelineStart(ITimelinePlayer player)
            {
                yield break;
            }

            public void OnTimelineStop(ITimelinePlayer player) => Heard.Add("stop");
            public void OnTimelinePause(ITimelinePlayer player) => Heard.Add("pause");
            public void OnTimelineResume(ITimelinePlayer player) => Heard.Add("resume");
            public void OnTimelineComplete(ITimelinePlayer player) => Heard.Add("complete");
            public void OnTimelineCommandExecute(ITimelinePlayer player)
            {
            }
        }
    }
}
