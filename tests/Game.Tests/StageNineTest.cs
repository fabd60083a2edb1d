// Shared by the stage-nine tests: a new story game in SkyLand_09 (the full tutorial from x = 4, the time-attack course
// from x = -8 leftwards), its tutorial hub, and the UI pieces found under the persistent canvas and the stage.
using System.Collections.Generic;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public abstract class StageNineTest : FightTest
    {
        protected const string StageNine = SceneList.TutorialPlay;

        protected TutorialHub Hub { get; private set; }

        protected static Enemy.EnemySwordMan Swordsman => Find<Enemy.EnemySwordMan>();

        protected void StartInStageNine()
        {
            Assert.True(GameWorld.Boot(firstStage: StageNine));
            NewGame();
            Assert.True(WaitFor(() => InScene(StageNine) && Game.PlayMode == PlayMode.GameMode));
            Hub = Scenes.CurrentSceneRoot.transform.Find("TutorialHub").GetComponent<TutorialHub>();
        }

        protected int Step()
        {
            return (int)Wiring.Get(Hub, "index");
        }

        // Walks left onto the time-attack start and interacts with it.
        protected static void StartTheRun()
        {
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -7.5f));
            GameWorld.Press("<Keyboard>/f");
        }

        // Once the camera sweep is over, runs left past the linked save point and jumps into the dead zone hung over
        // the course.
        protected static void JumpIntoTheDeadZone()
        {
            Assert.True(WaitFor(() => Game.PlayMode == PlayMode.GameMode));
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -21.5f));
            GameWorld.Feed("<Keyboard>/leftArrow", "1");
            GameWorld.Press("<Keyboard>/space", 10);
            GameWorld.Feed("<Keyboard>/leftArrow", "0");
        }

        // Every T under the persistent canvas and the current stage, live or not.
        protected static List<T> All<T>() where T : Component
        {
            List<T> found = new List<T>(Scenes.SceneTranslationUI.transform.parent.GetComponentsInChildren<T>(true));
            found.AddRange(Scenes.CurrentSceneRoot.GetComponentsInChildren<T>(true));
            return found;
        }
    }
}
