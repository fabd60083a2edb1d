// The map-name pop-up, the death screen, the scene fades (SkyLand_09) and the cut-scene skip
// gauge (SkyLand_08's talk).
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreensTests : StageNineTest
    {
        // The map-name zone (x = -3) saves the area's key as the save trigger's name and half a second later opens the
        // pop-up with the name localized, playing its open animation at the game's time scale (stopped while paused).
        [Fact]
        public void MapNameZoneShowsTheLocalizedAreaName()
        {
            StartInStageNine();
            MapInfoItem item = All<MapInfoItem>()[0];
            Assert.False(item.gameObject.activeSelf);
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -3.5f));
            Assert.Equal(TutorialStage.AreaKey, Saved(0).SaveTriggerName);
            Assert.True(WaitFor(() => item.gameObject.activeSelf, 60));
            Assert.Equal("Time Trial", ((TMP_Text)Wiring.Get(item, "textTMP")).text);
            Animator animator = (Animator)Wiring.Get(item, "animator");
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("MapInfoUI_Open"));
            Keys("escape");
            Assert.Equal(0f, animator.speed);
            GameWorld.Run(10);
            Keys("escape");
            Assert.Equal(1f, animator.speed);
        }

        // A death in the course (a jump into the dead zone hung over it): the death screen shows the count while the
        // scene reloads and starts fading out 2.5 s after the reload began, the load's own time counted in; it ends
        // clear. The tail fade stays down for a dead player.
        [Fact]
        public void DeathScreenShowsTheCountAndFadesOutAfterTheLoad()
        {
            StartInStageNine();
            DeathUI death = All<DeathUI>()[0];
            TMP_Text count = (TMP_Text)Wiring.Get(death, "deathCount");
            Material fade = ((Image)Wiring.Get(death, "backgroundImage")).material;
            StartTheRun();
            JumpIntoTheDeadZone();

            Assert.True(WaitFor(() => count.text == "1", 120));
            Assert.Equal((1f, -0.1f), (count.color.a, fade.GetFloat("_FadeAmount")));
            int shown = Engine.Frame;
            Assert.True(WaitFor(() => count.color.a < 1f, 300));
            Assert.InRange(Engine.Frame - shown, 145, 155);
            Assert.True(WaitFor(() => count.color.a == 0f, 120));
            Assert.Equal(1f, fade.GetFloat("_FadeAmount"));
            Assert.Equal(0f, Tail.alpha);
        }

        // A move to the title: the scene fade is dark when the old scene goes and clear once the move is over; the
        // tail fade is up before the change and down after it.
        [Fact]
        public void SceneMovesWaitForTheFadeAndTheTailFollows()
        {
            StartInStageNine();
            Image image = (Image)Wiring.Get(Scenes.SceneTranslationUI, "translationImg");
            float dark = 0f;
            float tail = 0f;
            Scenes.OnBeforeSceneChanged.AddListener(root => (dark, tail) = (image.color.a, Tail.alpha));
            PauseMainMenu();
            Prompt();
            Keys("enter");
            Assert.True(WaitFor(() => GameWorld.MainMenuUp));
            Assert.Equal((1f, 1f), (dark, tail));
            Assert.Equal(0f, image.color.a);
            Assert.True(WaitFor(() => Tail.alpha == 0f, 60));
        }

        // SkyLand_08's talk: holding cancel fills the skip gauge (its alpha half a gauge ahead); letting go before the
        // skip empties it.
        [Fact]
        public void SkipGaugeFillsWhileASkipIsHeld()
        {
            Assert.True(GameWorld.Boot(firstStage: CutsceneStage.Name));
            NewGame();
            Assert.True(WaitFor(() => InScene(CutsceneStage.Name) && Game.PlayMode == PlayMode.GameMode));
            PlayableDirector talk = Scenes.CurrentSceneRoot.transform.Find("Talk").GetComponent<PlayableDirector>();
            Assert.True(Hold("rightArrow", () => talk.state == PlayState.Playing));
            Image gauge = Scenes.SceneTranslationUI.cutSceneSkipImg;
            CanvasGroup group = gauge.GetComponent<CanvasGroup>();

            GameWorld.Feed("<Gamepad>/buttonEast", "1");
            GameWorld.Run(45);
            Assert.InRange(gauge.fillAmount, 0.3f, 0.7f);
            Assert.Equal(Mathf.Clamp01(gauge.fillAmount + 0.5f), group.alpha);
            GameWorld.Feed("<Gamepad>/buttonEast", "0");
            GameWorld.Run(2);
            Assert.Equal((0f, 0f), (gauge.fillAmount, group.alpha));
        }

        private static CanvasGroup Tail => Scenes.SceneTranslationUI.transform.parent.Find("TailFade").GetComponent<CanvasGroup>();
    }
}
