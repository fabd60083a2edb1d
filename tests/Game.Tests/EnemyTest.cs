// Shared by the enemy tests: each plays one of start/inputs/*.txt in SkyLand_05 (the enemy stage) as the start
// does, with a look at the game after every frame of play, and finds the stage's enemies by their IDs.
using System;
using System.Collections.Generic;
using Enemy.StateMachine;
using Start;
using UnityEngine.StandIn;

namespace Game.Tests
{
    public abstract class EnemyTest : GameTest
    {
        protected static PlayerStateMachine Player => Game.PlayerStateMachine;

        // A fresh world whose new game opens SkyLand_05, fed the script's events at their frames until framesAfterLast
        // after the last one; watch runs after every frame once the game is in play.
        protected static void PlayScript(string name, Action watch = null, int framesAfterLast = 120)
        {
            GameWorld.Start(SceneList.EnemyPlay);
            List<GameWorld.InputEvent> events = Script(name);
            int next = 0;
            int end = events[events.Count - 1].Frame + framesAfterLast;
            while (Engine.Frame < end)
            {
                while (next < events.Count && events[next].Frame <= Engine.Frame + 1)
                {
                    GameWorld.Feed(events[next].Path, events[next].Value);
                    next++;
                }
                Engine.Step();
                if (watch != null && Game != null && Game.PlayMode == PlayMode.GameMode && InScene(SceneList.EnemyPlay))
                {
                    watch();
                }
            }
        }

        // A new story game in SkyLand_05, the player at the spawn point.
        protected static void StartInStage()
        {
            Xunit.Assert.True(GameWorld.Boot(firstStage: SceneList.EnemyPlay));
            NewGame();
            Xunit.Assert.True(WaitFor(() => InScene(SceneList.EnemyPlay) && Game.PlayMode == PlayMode.GameMode));
        }

        protected static T Enemy<T>(string id) where T : EnemyStateMachine
        {
            return (T)Game.CurrentGameSequenceManager.EnemyStateMachines.Find(e => e.ID == id).EnemyStateMachine;
        }

        // The enemy's states in the order it went through them, each change once.
        protected static Action Watch(Func<EnemyStateMachine> enemy, List<EnemyStateType> states)
        {
            return () =>
            {
                EnemyStateType state = enemy().CurrentStateType;
                if (states.Count == 0 || states[states.Count - 1] != state)
                {
                    states.Add(state);
                }
            };
        }
    }
}
