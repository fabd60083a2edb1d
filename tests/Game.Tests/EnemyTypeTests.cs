// Issue 10, what each enemy type does of its own, each through its input script in SkyLand_05.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EnemyTypeTests : EnemyTest
    {
        // The buff man's dummy stays whole under the shield; once the buff man dies its line and shield go and
        // the dummy takes the next hit.
        [Fact]
        public void BuffManShieldsItsDummyUntilItDies()
        {
            bool shielded = false;
            float shieldedHealth = 0f;
            PlayScript("buff_man", () =>
            {
                EnemyDummy dummy = Enemy<EnemyDummy>(EnemyStage.BuffedId);
                if (Engine.Frame == 480)
                {
                    shielded = dummy.Entity.IsInvincible && Object.FindObjectOfType<BuffLineRenderer>() != null;
                    shieldedHealth = dummy.Entity.Health;
                }
            });
            EnemyInGameBuffMan buffMan = (EnemyInGameBuffMan)Game.GetEntity(EnemyStage.BuffManId);
            EnemyDummy buffed = Enemy<EnemyDummy>(EnemyStage.BuffedId);
            Assert.True(shielded);
            Assert.Equal(5f, shieldedHealth);
            Assert.True(buffMan.IsDead);
            Assert.False(buffed.Entity.IsInvincible);
            Assert.Null(Object.FindObjectOfType<BuffLineRenderer>());
            Assert.Equal(4f, buffed.Entity.Health);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // From afar the bow man shoots an arrow that hits the player; close up it drops the shot and strikes.
        [Fact]
        public void BowManShootsFromAfarAndStrikesUpClose()
        {
            bool arrow = false;
            float afterArrow = 0f;
            List<int> strikes = new List<int>();
            List<EnemyStateType> states = new List<EnemyStateType>();
            PlayScript("bow_man", () =>
            {
                EnemyBowMan bowMan = Enemy<EnemyBowMan>(EnemyStage.BowManId);
                Watch(() => bowMan, states)();
                arrow |= Object.FindObjectOfType<Arrow>() != null;
                if (Engine.Frame == 1365)
                {
                    afterArrow = Player.Entity.Health;
                }
                if (bowMan.CurrentStateType == EnemyStateType.Attack && !strikes.Contains(bowMan.AttackIndex))
                {
                    strikes.Add(bowMan.AttackIndex);
                }
            });
            Assert.True(arrow);
            Assert.Equal(2f, afterArrow);
            Assert.Equal(new[] { 0, 1 }, strikes);
            Assert.Contains(EnemyStateType.AttackCancel, states);
            Assert.Equal(1f, Player.Entity.Health);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
