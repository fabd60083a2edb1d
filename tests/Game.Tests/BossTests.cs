// The elite boss in SkyLand_06: the intro's end starts the fight (bars, music, tree), the tree runs its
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
        private BehaviourTree asset;

        // A new game in SkyLand_06, run until the intro has handed the fight to the boss; the player, at the spawn
        // point to the boss's left, has health enough to stand every shot.
        private void StartFight()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.BossPlay));
            NewGame();
            Assert.True(WaitFor(() => InScene(SceneList.BossPlay) && Find<BossBlackboard>() != null));
            boss = Find<BossBlackboard>();
            runner = boss.GetComponent<BehaviourTreeRunner>();
            asset = runner.tree;
            Game.PlayerStateMachine.Entity.Health = 1000f;
            Assert.True(WaitFor(() => boss.CurrentNode != null));
        }

        // A hit as the player's swing gives it (damage, attack type, knockback by facing).
        private void Hit(float amount, AttackType type = AttackType.CommonAttack)
        {
            boss.RequestDamage(new DamageInfo
            {
                Amount = amount, AttackType = type, Source = Game.PlayerStateMachine.Entity, KnockbackInfo = new KnockbackInfo { DirectionX = 1f }
            });
        }

        private BossRunTimeData RunTimeData => (BossRunTimeData)Wiring.Get(boss, "bossRunTimeData");

        // The bullets out now.
        private static HashSet<Arrow> Flying()
        {
            return new HashSet<Arrow>(Game.GetComponentsInChildren<Arrow>());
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
                HashSet<Arrow> now = Flying();
                shots += now.Except(flying).Count();
                flying = now;
            }
            return patterns;
        }

        // Until the intro ends the boss stands still (animator and tree off, no bars, the stage music from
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
            Assert.Equal(4f, Bar<BossHpUI>("bossHpSliderUI").MaxValue);
            Assert.Equal(4f, Bar<BossStaminaUI>("bossStaminaSliderUI").MaxValue);
            Assert.True(Playing(BossBgm) && !Playing(BossStage.StageBgm));
            GameWorld.Run(2);
            Assert.True(runner.enabled);
            Assert.Equal(NodeBT.BTNodeState.Running, runner.tree.rootNodeNode.State);
            Assert.Equal("AirUpper", Node);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // Phase 1's sequence runs air (3 shots), ground (2), idle, teleport (2 aimed shots) and jump (1)
        // patterns; the third finished pattern asked for the wave, which comes once the sequence is done and shows
        // its enemy after its stamp. The tree that ran is a clone: the asset's root never started.
        [Fact]
        public void PhaseOnePatternsRunInOrderThenTheWaveComes()
        {
            StartFight();
            Assert.Equal(new[] { "AirUpper 3", "GroundRow 2", "Idle 0", "TeleportShoot 2", "JumpShoot 1", "LogWave 0" }, Patterns("Spawn"));
            Assert.True(WaitFor(() => Find<SpawnManager>() != null && Find<SpawnManager>().spawnDatas[0].Phase.activeSelf, 200));
            Assert.True(WaitFor(() => Find<SpawnManager>().spawnDatas[0].EnemyPrefab[0].gameObject.activeInHierarchy, 200));

            Assert.NotSame(asset, runner.tree);
            Assert.False(asset.rootNodeNode.Started);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // Three hits within one pattern (over the counter threshold, while not pairing) send the boss to its counter
        // branch, run twice: a counter shot, then a run away to the point farthest off, again; then the phase goes
        // on (phase 3 by now). The repeat counted down the clone's count, not the asset's.
        [Fact]
        public void HitsInAPatternSendTheBossToCounterAndRunAwayTwice()
        {
            StartFight();
            Hit(1f);
            Hit(1f);
            Hit(1f);
            Assert.True(WaitFor(() => Node == "CounterShoot", 5));
            NodeBT runAway = runner.tree.nodes.First(n => n is EliteRunAwayState);
            Assert.True(WaitFor(() => runAway.State == NodeBT.BTNodeState.Success, 300));
            Assert.Contains(Mathf.Round(boss.Collision2D.GetCenter().x), new[] { 6f, 18f });
            Assert.Equal(new[] { "CounterShoot 1", "RunAway 0" }, Patterns("AirSideFlipped"));
            Assert.Equal(2, Wiring.Get(runner.tree.nodes.First(n => n is RepeatNodeBt), "repeatTimes"));
            Assert.Equal(2, Wiring.Get(asset.nodes.First(n => n is RepeatNodeBt), "repeatTimes"));
        }

        // The counter branch a second time: once the first counter and run away are done, three more hits (at the
        // start of phase 3's ground pattern, stamina regained so the boss is not groggy) send the boss to
        // CounterShoot again; the repeat had used up its count on the first run.
        [Fact]
        public void ASecondRoundOfHitsSendsTheBossToCounterAgain()
        {
            StartFight();
            Hit(1f);
            Hit(1f);
            Hit(1f);
            Assert.True(WaitFor(() => Node == "CounterShoot", 5));
            Assert.True(WaitFor(() => Node == "AirSideFlipped", 1500));
            Assert.True(WaitFor(() => Node == "GroundSameTime" && RunTimeData.CurrentStamina > 3f, 1500));
            Hit(1f);
            Hit(1f);
            Hit(1f);
            Assert.True(WaitFor(() => Node == "CounterShoot", 5));
        }

        // Each hit takes its damage from HP and stamina; at 70% and 40% of HP the phase goes up (phase 2's
        // sequence takes over after the running pattern); at 0 HP the spare life is spent and HP refilled; at 0 on
        // the last life the tree stops, the boss dies (Dead layer), the bars hide and the outro brings back the stage
        // music.
        [Fact]
        public void HitsTakeHpStaminaAndLivesUntilTheBossDies()
        {
            StartFight();
            Hit(1f);
            Assert.Equal((3f, 1), (boss.Health, boss.Phase));
            Assert.True(RunTimeData.CurrentStamina < 3.5f);
            Hit(1f);
            Assert.Equal(2, boss.Phase);
            Assert.True(WaitFor(() => Node == "AirSameTime"));
            Hit(2f);
            Assert.Equal((4f, 3, 0), (boss.Health, boss.Phase, RunTimeData.CurrentLife));
            Assert.False(boss.IsDead);

            Hit(4f);
            Assert.True(boss.IsDead);
            Assert.Equal(VelvaBex.LayerMask.GetLayer.Dead, boss.gameObject.layer);
            Assert.False(Game.GetBossUI<BossHpUI>().gameObject.activeSelf);
            Assert.False(Game.GetBossUI<BossStaminaUI>().gameObject.activeSelf);
            string last = Node;
            Assert.True(WaitFor(() => Playing(BossStage.StageBgm) && !Playing(BossBgm)));
            Assert.Equal(last, Node);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The HP bar, its life stack and the stamina bar show BossRunTimeData: full at the start, lowered by
        // a hit, the life greyed out when it is spent and the HP bar full again.
        [Fact]
        public void BarsFollowTheBossRunTimeData()
        {
            StartFight();
            SliderUI hp = Bar<BossHpUI>("bossHpSliderUI");
            SliderUI stamina = Bar<BossStaminaUI>("bossStaminaSliderUI");
            StackLifeUI lives = Game.GetBossUI<StackLifeUI>();
            Assert.Equal((4f, 1), (hp.CurrentValue, lives.CurrentLife));
            Hit(2f);
            Assert.Equal(2f, hp.CurrentValue);
            Assert.Equal(RunTimeData.CurrentStamina, stamina.CurrentValue);
            Assert.True(stamina.CurrentValue < 3.5f);
            Hit(2f);
            Assert.Equal((4f, 0), (hp.CurrentValue, lives.CurrentLife));
            Assert.Equal(Color.gray, lives.GetComponentInChildren<UnityEngine.UI.Image>().color);
        }

        // boss.txt: facing left, the boss turns its aim and ends its teleport shots; the player's swings take it through
        // its three phases and wear the stamina bar to 0 (it comes back at StaminaRecover, the defence gauge never above
        // MaxStamina): the groggy branch stuns it, and at its end the stamina is full.
        [Fact]
        public void SwingsFromTheScriptMakeTheBossGroggyUntilItIsRefilled()
        {
            GameWorld.Start(SceneList.BossPlay);
            List<GameWorld.InputEvent> events = Script("boss");
            List<string> nodes = new List<string>();
            List<int> phases = new List<int>();
            float lowest = float.MaxValue, highestDefence = 0f, at480 = 0f, at540 = 0f, afterGroggy = 0f;
            bool leftAim = false, groggyAtZero = false;
            int next = 0;
            while (Engine.Frame < events[events.Count - 1].Frame + 120)
            {
                while (next < events.Count && events[next].Frame <= Engine.Frame + 1)
                {
                    GameWorld.Feed(events[next].Path, events[next].Value);
                    next++;
                }
                Engine.Step();
                boss = Find<BossBlackboard>();
                if (boss == null || boss.CurrentNode == null || boss.IsDead)
                {
                    continue;
                }
                float stamina = Bar<BossStaminaUI>("bossStaminaSliderUI").CurrentValue;
                at480 = Engine.Frame == 480 ? stamina : at480;
                at540 = Engine.Frame == 540 ? stamina : at540;
                lowest = Mathf.Min(lowest, stamina);
                highestDefence = Mathf.Max(highestDefence, boss.defenceComponent.Defence);
                leftAim |= Node == "TeleportShoot" && boss.Collision2D.CollisionInfo.faceDir < 0 && boss.RotationPart.RotationAngle < -1f;
                groggyAtZero |= stamina == 0f && boss.IsGroggy;
                if (nodes.Count == 0 || nodes[nodes.Count - 1] != Node)
                {
                    afterGroggy = nodes.LastOrDefault() == "Groggy" ? stamina : afterGroggy;
                    nodes.Add(Node);
                    phases.Add(boss.Phase);
                }
            }
            Assert.True(leftAim);
            Assert.Equal("JumpShoot", nodes.ElementAtOrDefault(nodes.IndexOf("TeleportShoot") + 1));
            Assert.Equal(boss.Profile.StaminaRecover, at540 - at480, 2);
            Assert.True(highestDefence <= boss.Profile.MaxStamina);
            Assert.Equal(new[] { 1, 2, 3 }, phases.Distinct());
            Assert.Equal(0f, lowest);
            Assert.True(groggyAtZero);
            Assert.Equal(boss.Profile.MaxStamina, afterGroggy);
            Assert.True(boss.IsDead);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A shuriken dash onto a boss carrying stacks spends them and skips the running pattern: the next one starts.
        [Fact]
        public void ShurikenDashOnStacksSkipsToTheNextPattern()
        {
            StartFight();
            Assert.True(WaitFor(() => Node == "Idle", 400));
            boss.EnemyWeakPointComponent.AddStick(new WeakPointInfo());
            Assert.Equal(1, boss.WeakPoint);
            Hit(1f, AttackType.ShurikenDashAttack);
            Assert.Equal(0, boss.WeakPoint);
            Assert.True(WaitFor(() => Node == "TeleportShoot", 5));
        }

        // Stopping the runner (the boss switched off) resets its tree, the branch node too.
        [Fact]
        public void StoppingTheRunnerStopsTheBranchNode()
        {
            StartFight();
            NodeBT patterns = runner.tree.rootNodeNode.child;
            Assert.True(patterns.Started);
            runner.enabled = false;
            Assert.False(patterns.Started);
            Assert.Equal(NodeBT.BTNodeState.Stop, patterns.State);
        }

        // Phase 2's simultaneous air shot fires all three entries. Phase 3's flipped side shot fires its entries last
        // to first, each at its own entry's frame (the first, going right, at frame 5); its ground volley waits the
        // longest post delay of its entries (0.4 s) before the reload; its jump to a landing point higher than the
        // jump starts with a finite speed, and gravity is the profile's again after it.
        [Fact]
        public void PatternsTakeEachEntrysOwnDataAndPutGravityBack()
        {
            StartFight();
            boss.Phase = 2;
            Assert.Contains("AirSameTime 3", Patterns("GroundAimed"));
            boss.Phase = 3;
            Patterns("AirSideFlipped");
            HashSet<Arrow> before = Flying();
            Assert.True(WaitFor(() => Flying().Except(before).Any()));
            Assert.True(Flying().Except(before).First().rigid.velocity.x > 0f);
            Assert.Equal(5, boss.GetCurrentAnimationFrame());

            Assert.True(WaitFor(() => Node == "GroundSameTime", 300));
            before = Flying();
            Assert.True(WaitFor(() => Flying().Except(before).Any()));
            int volley = Engine.Frame;
            Assert.True(WaitFor(() => boss.IsPairing));
            Assert.True(Engine.Frame - volley >= 23);

            EliteJumpShootState jump = (EliteJumpShootState)runner.tree.nodes.Last(n => n is EliteJumpShootState);
            jump.EndPosition = jump.StartPosition + Vector3.up * 4f;
            Assert.True(WaitFor(() => boss.CurrentNode == jump, 300));
            GameWorld.Run(1);
            Assert.False(float.IsNaN(boss.Velocity.x));
            Assert.True(WaitFor(() => jump.State == NodeBT.BTNodeState.Success, 300));
            Assert.Equal(boss.Profile.Gravity, boss.Gravity);
        }

        // What the running tree's nodes log reaches the boss's debug log view, newest line first.
        [Fact]
        public void NodeLogsReachTheLogViewNewestFirst()
        {
            StartFight();
            ScrollView log = boss.GetComponentInChildren<UIDocument>().rootVisualElement.Q<ScrollView>();
            List<string> posted = new List<string>();
            runner.tree.Traverse(runner.tree.rootNodeNode, node => node.OnLogPosted += entry => posted.Add(entry.ToString()));
            int before = log.Children().Count();
            Patterns("TeleportShoot");
            List<string> lines = log.Children().Select(line => ((Label)line).text).ToList();
            Assert.NotEmpty(posted);
            Assert.Equal(before + posted.Count, lines.Count);
            Assert.Equal(Enumerable.Reverse(posted), lines.Take(posted.Count));
        }
    }
}
