// The full tutorial of SkyLand_09 (steps and their actions, the conditions met from the
// game's events, the hit-target mark, notices and the pop-up pages).
using System.Collections.Generic;
using System.Linq;
using Enemy.StateMachine;
using Start;
using Start.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class TutorialStageTests : StageNineTest
    {
        // Step 0 shows its notice and waits for a jump before its next action runs (estus 2), then for the mark; step 1
        // opens the pop-up (pause mode) and sets the sword man to freeze when he gives chase; its close makes him
        // invincible; the swing that lands (no damage) starts step 2, a bubble over him; the next swing ends his
        // invincibility and the tutorial, once, and the hub turns off. Further right, a trigger's ActionAssetRunner
        // unlocks the shuriken throw and saves it.
        [Fact]
        public void StepsRunTheirActionsInOrderUntilTheTutorialFinishes()
        {
            StartInStageNine();
            int finished = 0;
            ((UnityEvent)Wiring.Get(Hub, "onTutorialFinished")).AddListener(() => finished++);
            Assert.True(Hold("rightArrow", () => Hub.gameObject.activeSelf));
            Assert.True(WaitFor(() => Notices().Count == 1));
            Assert.Equal(0, Player.PlayerRunTimeData.Estus);
            GameWorld.Press("<Keyboard>/space");
            Assert.True(WaitFor(() => Player.PlayerRunTimeData.Estus == 2, 60));
            Assert.Equal(0, Step());

            Assert.True(Hold("rightArrow", () => Step() == 1));
            Assert.True(WaitFor(() => Find<PopUpView>() != null && Game.PlayMode == PlayMode.PauseMode, 60));
            Assert.False(Swordsman.Entity.IsInvincible);
            PopUpView view = Find<PopUpView>();
            Assert.True(WaitFor(() => Ready(view), 60));
            Keys("rightArrow");
            Assert.True(WaitFor(() => Ready(view), 60));
            Keys("escape");
            Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode, 30));
            Assert.True(Swordsman.Entity.IsInvincible);

            WalkToSwordMan();
            Swing();
            Assert.Equal(2, Step());
            Assert.Equal(3f, Swordsman.Entity.Health);
            Assert.True(WaitFor(() => Notices().Any(n => n.transform.parent.name == "SwordManAnchor"), 30));
            GameWorld.Run(60);
            Assert.Equal(EnemyStateType.Chase, Swordsman.CurrentStateType);
            Assert.Equal(25f, Swordsman.transform.position.x, 2);
            Assert.Equal(0, finished);
            Swing();
            Assert.Equal(1, finished);
            Assert.False(Hub.gameObject.activeSelf);
            Assert.False(Swordsman.Entity.IsInvincible);

            Assert.False(Player.PlayerRunTimeData.CanThrowShuriken);
            Assert.True(Hold("rightArrow", () => Player.PlayerRunTimeData.CanThrowShuriken));
            Assert.True(((PlayerRunTimeData)ES3.Load<Dictionary<string, object>>("InGameData", "GameSaveData0")["Player_RunTimeData"]).CanThrowShuriken);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The mark publishes a shuriken hit on weak point 0 of its own ID when walked into. It meets the condition of
        // step 0's second action at once, but that action waits for the jump: the step moves on only after it.
        [Fact]
        public void TheMarkPublishesItsHitWhichMeetsOnlyItsCondition()
        {
            StartInStageNine();
            List<HitEvent> hits = new List<HitEvent>();
            Game.EventBusManager.Subscribe<HitEvent>(hits.Add);
            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 13f));
            HitEvent hit = Assert.Single(hits);
            Assert.Equal((TutorialStage.MarkId, AttackType.ShurikenHit, 0), (hit.TargetID, hit.AttackType, hit.WeakPointIndex));
            Assert.Equal(0, Step());
            Assert.Equal(0, Player.PlayerRunTimeData.Estus);
            GameWorld.Press("<Keyboard>/space");
            Assert.True(WaitFor(() => Step() == 1, 60));
            Assert.Equal(2, Player.PlayerRunTimeData.Estus);
        }

        // Conditions match every argument of their event: an action message by target and message, a shuriken dash
        // on the weak point given or a higher one. A reset condition starts the step over: its met conditions must
        // be met again.
        [Fact]
        public void ConditionsMatchTheirEventAndAResetStartsTheStepOver()
        {
            StartInStageNine();
            GameObject go = new GameObject("TestHub");
            go.SetActive(false);
            TutorialHub hub = go.AddComponent<TutorialHub>();
            StepAsset step = TutorialStage.Step(
                TutorialStage.Action(ActionType.PlayerDataInject, new PlayerDataInjectConfig { DataKey = "Estus", DataValue = "5" },
                    TutorialStage.Condition(ConditionType.Action, "Lever", "{\"TargetID\":\"Lever\",\"ActionMessage\":\"Pulled\"}")),
                TutorialStage.Action(ActionType.PlayerDataInject, new PlayerDataInjectConfig { DataKey = "Estus", DataValue = "6" },
                    TutorialStage.Condition(ConditionType.HitTarget, "Core", "{\"TargetID\":\"Core\",\"AttackType\":" + (int)AttackType.ShurikenDashAttack + ",\"WeakPointIndex\":2}")));
            step.ResetConditions.Add(TutorialStage.Condition(ConditionType.Input, "Reset", "{\"Key\":\"Reset\"}"));
            Wiring.Set(hub, "steps", new List<StepAsset> { step });
            Wiring.Set(hub, "tutorialHubUI", Wiring.Get(Hub, "tutorialHubUI"));
            int finished = 0;
            Wiring.Set(hub, "onTutorialFinished", new UnityEvent());
            ((UnityEvent)Wiring.Get(hub, "onTutorialFinished")).AddListener(() => finished++);
            go.SetActive(true);
            EventBusManager bus = Game.EventBusManager;
            Assert.Equal(5, Player.PlayerRunTimeData.Estus);

            bus.Publish(new ActionEvent { TargetID = "Lever", ActionMessage = "Pushed" });
            bus.Publish(new ActionEvent { TargetID = "Gate", ActionMessage = "Pulled" });
            Assert.Equal(5, Player.PlayerRunTimeData.Estus);
            bus.Publish(new ActionEvent { TargetID = "Lever", ActionMessage = "Pulled" });
            Assert.Equal(6, Player.PlayerRunTimeData.Estus);
            bus.Publish(new HitEvent { TargetID = "Core", AttackType = AttackType.ShurikenDashAttack, WeakPointIndex = 1 });
            bus.Publish(new InputEvent("Reset"));
            bus.Publish(new HitEvent { TargetID = "Core", AttackType = AttackType.ShurikenDashAttack, WeakPointIndex = 3 });
            Assert.Equal(0, finished);
            bus.Publish(new ActionEvent { TargetID = "Lever", ActionMessage = "Pulled" });
            Assert.Equal(1, finished);
        }

        // Step 0's notice: its localized text with the bound key's icon for the device in use, rebuilt for the gamepad
        // (its own text, with an image) and for another locale; hidden while paused, darkened once its condition is
        // met and still after a rebuild, and closed and destroyed on the way back to the menu.
        [Fact]
        public void NoticeShowsTheBoundKeyForTheDeviceAndFollowsLocaleModeAndMenu()
        {
            StartInStageNine();
            Assert.True(Hold("rightArrow", () => Notices().Count == 1 && Notices()[0].GetComponent<CanvasGroup>().alpha == 1f));
            Assert.Equal(new[] { "Press |Key_Space", " to jump|" }, Rows());

            GameWorld.Press("<Gamepad>/buttonEast");
            Assert.True(WaitFor(() => Rows().Contains("Press |Pad_A"), 30));
            Assert.Equal(new[] { "Press |Pad_A", " to jump|", " then run|Icon_Shuriken" }, Rows());
            GameWorld.Press("<Keyboard>/f");
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales.First(l => l.Identifier.Code == "ko");
            Assert.True(WaitFor(() => Rows().SequenceEqual(new[] { " 점프|Key_Space" }), 30));

            GameWorld.Run(30);
            Keys("escape");
            Assert.Equal(0f, Notices()[0].GetComponent<CanvasGroup>().alpha);
            GameWorld.Run(10);
            Keys("escape");
            Assert.True(WaitFor(() => Notices()[0].GetComponent<CanvasGroup>().alpha == 1f, 30));
            GameWorld.Press("<Keyboard>/space");
            Assert.True(WaitFor(() => Notices()[0].GetComponent<CanvasGroup>().alpha == 0.2f, 30));
            GameWorld.Press("<Gamepad>/buttonEast");
            Assert.True(WaitFor(() => Rows().Contains(" 점프|Pad_A"), 30));
            GameWorld.Run(30);
            Assert.Equal(0.2f, Notices()[0].GetComponent<CanvasGroup>().alpha);

            PauseMainMenu();
            Prompt();
            Keys("enter");
            Assert.True(WaitFor(() => GameWorld.MainMenuUp));
            Assert.Empty(Notices());
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Step 1's pop-up: page 1 (title, text, the keyboard picture, a row with the attack key, two dots); cancel
        // is refused until the last page is seen; the gamepad picture on a device change; page 2 plays its video
        // without the arrow to the right; the close publishes one Cancel and removes the view.
        [Fact]
        public void PopUpPagesAndClosesOnceTheLastPageIsSeen()
        {
            StartInStageNine();
            Assert.True(Hold("rightArrow", () => Notices().Count == 1));
            GameWorld.Press("<Keyboard>/space");
            Assert.True(Hold("rightArrow", () => Find<PopUpView>() != null));
            PopUpView view = Find<PopUpView>();
            Assert.True(WaitFor(() => Ready(view) && view.GetComponent<CanvasGroup>().alpha == 1f, 60));
            Assert.Equal(("Attack", "Swing your sword."), (Text(view, "titleText"), Text(view, "descriptionText")));
            Assert.Equal("Icon_Attack", Content(view).sprite.name);
            NoticeViewItem row = Assert.Single(view.GetComponentsInChildren<NoticeViewItem>());
            Assert.Equal((" Swing", "Key_LMB"), (row.Text.text, row.KeyBox.image.sprite.name));
            Assert.Equal(new[] { Color.yellow, Color.gray }, Dots(view));
            int cancels = 0;
            Game.EventBusManager.Subscribe<InputEvent>(e => cancels += e.Key == "Cancel" ? 1 : 0);

            Keys("escape");
            Assert.True(view != null && Game.PlayMode == PlayMode.PauseMode);
            GameWorld.Press("<Gamepad>/dpad/left");
            Assert.True(WaitFor(() => Ready(view) && Content(view).sprite.name == "Icon_Shuriken", 60));
            Keys("rightArrow");
            Assert.True(WaitFor(() => Ready(view), 60));
            Assert.Equal("Dash", Text(view, "titleText"));
            VideoPlayer video = (VideoPlayer)Wiring.Get(view, "videoPlayer");
            Assert.True(video.isPlaying);
            Assert.Equal(TutorialAssets.VideoKey, video.clip.name);
            Assert.False(Content(view).enabled);
            Assert.False(((SelectableButtonUI)Wiring.Get(view, "rightBtn")).gameObject.activeSelf);
            Assert.Equal(new[] { Color.gray, Color.yellow }, Dots(view));
            Keys("escape");
            GameWorld.Run(2);
            Assert.True(view == null);
            Assert.Equal(1, cancels);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(0, Engine.ErrorCount);
        }

        private List<NoticeView> Notices()
        {
            return All<NoticeView>();
        }

        // Each row of the notice as "text|icon", in order.
        private List<string> Rows()
        {
            return Notices()[0].GetComponentsInChildren<NoticeViewItem>()
                .Select(i => (i.Text.gameObject.activeSelf ? i.Text.text : "") + "|" + (i.KeyBox.gameObject.activeSelf ? i.KeyBox.image.sprite.name : ""))
                .ToList();
        }

        // The page on show is built: paging and cancel are taken.
        private static bool Ready(PopUpView view)
        {
            return !(bool)Wiring.Get(view, "isRefreshingPage");
        }

        private static string Text(PopUpView view, string field)
        {
            return ((TMP_Text)Wiring.Get(view, field)).text;
        }

        private static Image Content(PopUpView view)
        {
            return (Image)Wiring.Get(view, "contentImage");
        }

        private static Color[] Dots(PopUpView view)
        {
            return ((RectTransform)Wiring.Get(view, "pageInfoContainer")).GetComponentsInChildren<Image>().Select(i => i.color).ToArray();
        }
    }
}
