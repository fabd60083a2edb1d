// Player damage: the sword man's cut through InGameEntity's health rules (events in order,
// invincibility, AcceptHealthChange refusing a hit).
using System.Collections.Generic;
using Start;
using Xunit;

namespace Game.Tests
{
    public class PlayerDamageTests : FightTest
    {
        // Provoked by a swing, the sword man cuts back: one health off the run-time HP and the entity, onDamaged
        // first, then the health and ratio (of the profile's 5) events, and the player blinks, invincible.
        [Fact]
        public void ProvokedSwordManCutsThePlayer()
        {
            StartInSkyLand();
            WalkToSwordMan();
            List<string> events = Record(Player.Entity);
            Swing();
            Assert.True(WaitFor(() => Player.PlayerRunTimeData.PlayerHp < 3, 300));
            Assert.Equal(2, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(2f, Player.Entity.Health);
            Assert.Equal(new[] { "damaged", "health 2", "ratio 0.4" }, events);
            Assert.True(Player.Entity.IsInvincible);
        }

        // While the blink after a hit lasts, a hit keeps the health but is still raised as onDamaged, with no
        // health events; once the blink is over, a hit lands again.
        [Fact]
        public void BlinkingPlayerKeepsHealthButSeesTheHit()
        {
            StartInSkyLand();
            Player.Entity.RequestDamage(1f, null);
            List<string> events = Record(Player.Entity);
            Player.Entity.RequestDamage(1f, null);
            Assert.Equal(new[] { "damaged" }, events);
            Assert.Equal(2, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(2f, Player.Entity.Health);

            Assert.True(WaitFor(() => !Player.Entity.IsInvincible, 300));
            Player.Entity.RequestDamage(1f, null);
            Assert.Equal(1f, Player.Entity.Health);
        }

        // A dashing player refuses the hit (the dash state's AcceptHealthChange): only onDamageCanceled is raised.
        [Fact]
        public void DashRefusesTheHit()
        {
            StartInSkyLand();
            List<string> events = Record(Player.Entity);
            GameWorld.Feed("<Keyboard>/leftShift", "1");
            Assert.True(WaitFor(() => Player.CurrentStateType == PlayerStateType.Dash, 30));
            Player.Entity.RequestDamage(1f, null);
            GameWorld.Feed("<Keyboard>/leftShift", "0");
            Assert.Equal(new[] { "canceled" }, events);
            Assert.Equal(3f, Player.Entity.Health);
        }
    }
}
