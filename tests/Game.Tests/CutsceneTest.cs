// Shared by the cutscene tests: a new story game in SkyLand_08, the stage of cutscenes (the intro's trigger at
// x = 4, the talk's at x = 12 by the elder at x = 15, a sword man at x = 30, the shrine at x = -8, the way out at
// x = -16), and its timeline directors by name.
using Start;
using UnityEngine.Playables;
using Xunit;

namespace Game.Tests
{
    public abstract class CutsceneTest : FightTest
    {
        protected static void StartInCutsceneStage()
        {
            Assert.True(GameWorld.Boot(firstStage: CutsceneStage.Name));
            NewGame();
            Assert.True(WaitFor(() => InScene(CutsceneStage.Name) && Game.PlayMode == PlayMode.GameMode));
        }

        protected static PlayableDirector Director(string name)
        {
            return Scenes.CurrentSceneRoot.transform.Find(name).GetComponent<PlayableDirector>();
        }
    }
}
