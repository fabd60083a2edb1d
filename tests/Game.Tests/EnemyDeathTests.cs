// Enemy death: the player's swings kill the sword man, and a dead entity ignores hits and dies once.
using System.Collections.Generic;
using UnityEngine.StandIn;
using Xunit;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Game.Tests
{
    public class EnemyDeathTests : FightTest
    {
        // Three swings: onDead and onDeadCallback once, the Dead layer, switched off as the sword man's OnDead does,
        // out of the game's enemy lookup, and the kill's refund goes to the player.
        [Fact]
        public void ThreeSwingsKillTheSwordMan()
        {
            StartInSkyLand();
            int dead = 0, callbacks = 0;
            SwordMan.Entity.onDead.AddListener(d => dead++);
            SwordMan.Entity.onDeadCallback.AddListener(e => callbacks++);
            float skillPoint = Player.PlayerRunTimeData.SkillPoint;
            WalkToSwordMan();
            Swing();
            Swing();
            Assert.Equal(1f, SwordMan.Entity.Health);
            Assert.True(SwordMan.gameObject.activeSelf);
            Swing();
            Assert.Equal(1, dead);
            Assert.Equal(1, callbacks);
            Assert.True(SwordMan.Entity.IsDead);
            Assert.False(SwordMan.gameObject.activeSelf);
            Assert.Equal(GameLayer.Dead, SwordMan.gameObject.layer);
            Assert.Null(Game.GetEnemy(SwordMan.transform));
            Assert.True(Player.PlayerRunTimeData.SkillPoint > skillPoint);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A lethal hit kills once; afterwards a second lethal hit and Kill raise nothing and leave the health.
        [Fact]
        public void DeadSwordManIgnoresHitsAndDiesOnce()
        {
            StartInSkyLand();
            List<string> events = Record(SwordMan.Entity);
            SwordMan.Entity.RequestDamage(3f, Player.Entity);
            Assert.Equal(new[] { "damaged", "health 0", "ratio 0", "dead" }, events);
            events.Clear();
            SwordMan.Entity.RequestDamage(5f, Player.Entity);
            SwordMan.Entity.Kill();
            Assert.Empty(events);
            Assert.Equal(0f, SwordMan.Entity.Health);
        }
    }
}
