// Issue 11, the elite boss in SkyLand_06: the intro's end starts the fight (bars, music, tree), the tree runs its
// patterns by sequence, repeat, trigger and phase, hits move HP, stamina, phase and lives, the bars follow, and the
// nodes' log reaches the debug log view.
using System.Collections.Generic;
using System.Linq;
using FMODUnity.StandIn;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    public class BossTests : GameTest
    {
        private BossBlackboard boss;
        private BehaviourTreeRunner runner;

        // A new game in SkyLand_06, run until the intro has handed the fight to the boss; the player, at the spawn
        // point to the boss's left, has health enough to stand every shot.
        private void StartFight()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.BossPlay));
            NewGame();
            Assert.True(WaitFor(() => InScene(SceneList.BossPlay) && Find<BossBlackboard>() != null));
            boss = Find<BossBlackboard>();
            runner = boss.GetComponent<BehaviourTreeRunner>();
            Game.PlayerStateMachine.Entity.Health = 1000f;
            Assert.True(WaitFor(() => boss.Blackboard != null));
        }

        private const string BossBgm = "event:/BGM/EliteBoss";

        private static bool Playing(string path)
        {
            return FmodBank.PlayingCount(path) > 0;
        }

        private string Node => boss.CurrentNode != null ? boss.CurrentNode.Label : null;

        private static SliderUI Bar<T>(string field) where T : MonoPresenter
        {
            return (SliderUI)Wiring.Get(Game.GetBossUI<T>(), field);
        }

        // Runs until the node with the label starts (or maxFrames pass), noting each started node and the bullets
        // it fires ("AirUpper 3").
        private List<string> Patterns(string until, int maxFrames = 1500)
        {
            List<string> patterns = new List<string>();
            HashSet<Arrow> flying = new HashSet<Arrow>();
            NodeBT current = null;
            int shots = 0;
            for (int f = 0; f < maxFrames && (current == null || current.Label != until); f++)
            {
                GameWorld.Run(1);
                if (boss.CurrentNode != current)
                {
                    if (current != null)
                    {
                        patterns.Add(current.Label + " " + shots);
                    }
                    current = boss.CurrentNode;
                    shots = 0;
                }
                foreach (Arrow arrow in Game.GetComponentsInChildren<Arrow>(true))
                {
                    if (!arrow.gameObject.activeSelf)
                    {
                        flying.Remove(arrow);
                    }
                    else if (flying.Add(arrow))
                    {
                        shots++;
                    }
                }
            }
            return patterns;
        }

        // Job 1: until the intro ends the boss stands still (animator and tree off, no bars, the stage music from
        // the spawn's music zone); its end enables the boss, shows both bars full, switches to the EliteBoss music
        // and starts the tree from its root.
        [Fact]
        public void IntroEndStartsTheFight()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.BossPlay));
            NewGame();
            Assert.True(WaitFor(() => InScene(SceneList.BossPlay) && Find<BossBlackboard>() != null && Playing(BossStage.StageBgm)));
            boss = Find<BossBlackboard>();
            runner = boss.GetComponent<BehaviourTreeRunner>();
            Assert.False(boss.Animator.enabled);
            Assert.False(runner.enabled);
            Assert.False(Game.GetBossUI<BossHpUI>().gameObject.activeInHierarchy);

            Assert.True(WaitFor(() => boss.Blackboard != null));
            Assert.True(boss.Animator.enabled);
            Assert.True(Game.GetBossUI<BossHpUI>().gameObject.activeInHierarchy);
            Assert.True(Game.GetBossUI<BossStaminaUI>().gameObject.activeInHierarchy);
            Assert.Equal(6f, Bar<BossHpUI>("bossHpSliderUI").MaxValue);
            Assert.Equal(5f, Bar<BossStaminaUI>("bossStaminaSliderUI").MaxValue);
            Assert.True(Playing(BossBgm) && !Playing(BossStage.StageBgm));
            GameWorld.Run(2);
            Assert.True(runner.enabled);
            Assert.Equal(NodeBT.BTNodeState.Running, runner.tree.rootNodeNode.State);
            Assert.Equal("AirUpper", Node);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
