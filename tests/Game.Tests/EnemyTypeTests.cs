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
    }
}
