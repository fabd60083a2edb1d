// The talk's dialogue in SkyLand_08 (the elder at x = 15): lines from "DialogueTable" in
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
    public class DialogueTests : CutsceneTest
    {
        // Walking right past the intro to the talk's trigger (x = 12): the elder's first line opens the main box with
        // its name and types; its "waitinput" stops the timeline while it types on; the first enter finishes the
        // line, the second moves on. The next lines are bubbles over their speakers: the elder's third line starts
        // while its second runs and stays up after the second ends; then the player's; the talk completes.
        [Fact]
        public void TalkShowsTypedLinesAndWaitsForInput()
        {
            StartInCutsceneStage();
            Transform root = Scenes.CurrentSceneRoot.transform;
            PlayableDirector talk = Director("Talk");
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

        // The elder's first line comes from the dialogue sheet through the tagged-text parser: in DialogueTable its
        // keywords are coloured from the sheet's KeywordColorConfig (place gold, item blue) and its typewriter event
        // is kept; its clip lasts as long as its 65 characters take at 33 a second.
        [Fact]
        public void SheetLinesAreColouredAndTimedByTheirTags()
        {
            StartInCutsceneStage();
            string line = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("DialogueTable", "DLG_Talk_Dialogue_0_DIALOGUE");
            Assert.Equal("Listen, <?waitinput>traveller. The <color=#FFD600>shrine</color> remembers every <color=#66CCFF>reward</color>.", line);
            PlayableDirector talk = Director("Talk");
            TimelineClip first = ((TimelineAsset)talk.playableAsset).GetOutputTracks().OfType<DialogueTrack>().Single().GetClips().First();
            Assert.Equal(65 / 33.0, first.duration, 3);
        }

        // Event tags take a value and time the text after them (speed divides each character's 1/33 s, waitfor adds
        // its seconds); an open tag marks the text up to the next close tag, the innermost tag winning; a close tag
        // with nothing open is dropped; only tags in the colour map colour their text.
        [Fact]
        public void ParserTimesEventsAndTagsKeywords()
        {
            DialogueDocument doc = DialogueParser.Parse("ab<speed=2>cd<waitfor=0.5><item>e<key>f</key></item></x>g<name>h</name>");
            Assert.Equal(new[] { "speed:2", "waitfor:0.5" }, doc.Events.Select(e => e.TagName + ":" + e.Param));
            Assert.Equal(2 / 33f + 6 / 66f + 0.5f, doc.DisplayTime, 4);
            Assert.Equal(new[] { "ab:", "cd:", "e:item", "f:key", "g:", "h:name" }, doc.Segments.Select(g => g.Content + ":" + g.TagName));
            KeywordColorConfig colors = ScriptableObject.CreateInstance<KeywordColorConfig>();
            colors.Map["item"] = Color.red;
            Assert.Equal("abcd<color=#FF0000>e</color>fgh", DialogueRenderer.ToRichText(doc, colors));
            Assert.Equal("abcdefgh", DialogueRenderer.ToPlainText(doc));
        }

        private static string Text(Transform parent, string path)
        {
            return parent.Find(path).GetComponent<TMPro.TMP_Text>().text;
        }
    }
}
