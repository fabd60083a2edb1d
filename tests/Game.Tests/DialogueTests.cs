// Issue 13, jobs 3 and 6: the talk's dialogue in SkyLand_08 (the elder at x = 15): lines from "DialogueTable" in
// the main box or a bubble over the speaker, typed, waiting for input; the dialogue sheet's tagged text.
using System.Linq;
using Febucci.UI.Core;
using Start;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Timeline;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests : GameTest
    {
        // Walking right past the intro to the talk's trigger (x = 12): the elder's first line opens the main box with
        // its name and types; its "waitinput" stops the timeline while it types on; the first enter finishes the
        // line, the second moves on. The next lines are bubbles over their speakers: the elder's third line starts
        // while its second runs and stays up after the second ends; then the player's; the talk completes.
        [Fact]
        public void TalkShowsTypedLinesAndWaitsForInput()
        {
            Assert.True(GameWorld.Boot(firstStage: CutsceneStage.Name));
            NewGame();
            Assert.True(WaitFor(() => InScene(CutsceneStage.Name) && Game.PlayMode == PlayMode.GameMode));
            Transform root = Scenes.CurrentSceneRoot.transform;
            PlayableDirector talk = root.Find("Talk").GetComponent<PlayableDirector>();
            DialogueUIManager ui = Game.DialogueManager.DialogueUIManager;
            GameObject box = ui.transform.Find("DialogueMainTextBox").gameObject;
            TypewriterCore typewriter = box.transform.Find("Dialogue").GetComponent<TypewriterCore>();
            Assert.True(Hold("rightArrow", () => box.activeSelf, 1200));
            Assert.Equal("Elder", Text(box.transform, "Name"));
            Assert.True(typewriter.isShowingText);
            Assert.True(WaitFor(() => talk.state == PlayState.Paused));
            Assert.True(typewriter.isShowingText);
            Keys("enter");
            Assert.False(typewriter.isShowingText);
            Assert.Equal(PlayState.Paused, talk.state);
            Keys("enter");
            Assert.Equal(PlayState.Playing, talk.state);
            Assert.False(box.activeSelf);

            DialogueTextBubble bubble = null;
            Assert.True(WaitFor(() => (bubble = ui.GetComponentsInChildren<DialogueTextBubble>().FirstOrDefault(b => b.IsInUse)) != null));
            Assert.Same(root.Find("Elder"), bubble.TargetToTrack);
            Assert.Contains("bell", Text(bubble.transform, "Frame/Dialogue"));
            double secondEnd = ((TimelineAsset)talk.playableAsset).GetOutputTracks().OfType<DialogueTrack>().Single().GetClips().ElementAt(1).end;
            Assert.True(WaitFor(() => talk.time > secondEnd + 0.1));
            Assert.True(bubble.IsInUse);
            Assert.Contains("path", Text(bubble.transform, "Frame/Dialogue"));
            Assert.True(WaitFor(() => ui.GetComponentsInChildren<DialogueTextBubble>().Any(b => b.IsInUse && b.TargetToTrack == Game.PlayerStateMachine.transform)));
            Assert.True(WaitFor(() => talk.state == PlayState.Paused && !ui.GetComponentsInChildren<DialogueTextBubble>().Any(b => b.IsInUse)));
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(0, Engine.ErrorCount);
        }

        private static string Text(Transform parent, string path)
        {
            return parent.Find(path).GetComponent<TMPro.TMP_Text>().text;
        }
    }
}
