// Shared by the combat tests: a new story game in SkyLand_04 (the combat stage), whose training dummy stands at
// x = 1.8, and the hits an entity takes.
using System.Collections.Generic;
using System.Linq;
using Enemy;
using Start;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public abstract class CombatTest : FightTest
    {
        protected EnemySwordMan Dummy { get; private set; }
        private List<GameWorld.InputEvent> script;

        protected void StartInCombatStage()
        {
            Assert.True(GameWorld.Boot(firstStage: CombatStage.Name));
            NewGame();
            Assert.True(WaitFor(() => InScene(CombatStage.Name) && Game.PlayMode == PlayMode.GameMode));
            Dummy = Find<EnemySwordMan>();
        }

        // Plays start/inputs/name.txt in a fresh world that opens SkyLand_04, up to frame to (its later events are
        // left for Resume).
        protected void Play(string name, int to)
        {
            GameWorld.Start(CombatStage.Name);
            script = Script(name);
            Resume(to);
            Dummy = Find<EnemySwordMan>();
        }

        // Goes on with the script up to frame to.
        protected void Resume(int to)
        {
            List<GameWorld.InputEvent> part = script.Where(e => e.Frame > Engine.Frame && e.Frame <= to).ToList();
            GameWorld.Play(part, to - (part.Count > 0 ? part[part.Count - 1].Frame : 0));
        }

        // Goes on with the script up to frame to, counting the frames in which the player's time stands still.
        protected int FramesStopped(int to)
        {
            int stopped = 0;
            while (Engine.Frame < to)
            {
                Resume(Engine.Frame + 1);
                stopped += Player.TimeScale == 0f ? 1 : 0;
            }
            return stopped;
        }

        // The player's states as they are entered from now on.
        protected static List<PlayerStateType> States()
        {
            List<PlayerStateType> states = new List<PlayerStateType>();
            Game.EventBusManager.Subscribe<PlayerStateEvent>(e => states.Add(e.StateType));
            return states;
        }

        // The hits the entity takes, each copied as it comes (the attack patterns reuse one DamageInfo).
        protected static List<DamageInfo> Hits(InGameEntity entity)
        {
            List<DamageInfo> hits = new List<DamageInfo>();
            entity.onDamaged.AddListener(d => hits.Add(new DamageInfo
            {
                Amount = d.Amount, Source = d.Source, AttackType = d.AttackType, KnockbackInfo = d.KnockbackInfo?.Copy(), Index = d.Index, Angle = d.Angle
            }));
            return hits;
        }
    }
}
