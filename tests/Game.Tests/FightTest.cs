// Shared by the fight tests (player damage, enemy death, tutorial): a new story game in SkyLand_01, whose stretch
// to the right holds the tutorial's start zone (x = 13), its mark (x = 17) and a neutral sword man (x = 25), and a
// record of an entity's health events in the order they are raised.
using System.Collections.Generic;
using System.Globalization;
using Enemy;
using Start;
using Xunit;

namespace Game.Tests
{
    public abstract class FightTest : GameTest
    {
        protected static PlayerStateMachine Player => Game.PlayerStateMachine;
        protected EnemySwordMan SwordMan { get; private set; }

        protected void StartInSkyLand()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
            SwordMan = Find<EnemySwordMan>();
        }

        // Walks right until the player stands two short of the sword man, the mouse aiming to the right.
        protected static void WalkToSwordMan()
        {
            GameWorld.Feed("<Mouse>/position", "1800,540");
            Assert.True(Hold("rightArrow", () => PlayerPosition.x >= 23f));
        }

        // One swing (the left mouse button) and a second for it to play out.
        protected static void Swing()
        {
            GameWorld.Press("<Mouse>/leftButton");
            GameWorld.Run(60);
        }

        protected static List<string> Record(InGameEntity entity)
        {
            List<string> events = new List<string>();
            entity.onDamaged.AddListener(d => events.Add("damaged"));
            entity.onDamageCanceled.AddListener(d => events.Add("canceled"));
            entity.onHealthChanged.AddListener(h => events.Add("health " + h.ToString("0.##", CultureInfo.InvariantCulture)));
            entity.onHealthRatioChanged.AddListener(r => events.Add("ratio " + r.ToString("0.##", CultureInfo.InvariantCulture)));
            entity.onDead.AddListener(d => events.Add("dead"));
            return events;
        }
    }
}
