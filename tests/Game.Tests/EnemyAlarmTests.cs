// Issue 10, the alarm: the bow man that sees the player alerts the sword man in its line of sight, which comes
// to it, while the bow man carries on with its shot.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start;
using Xunit;

namespace Game.Tests
{
    public class EnemyAlarmTests : EnemyTest
    {
        [Fact]
        public void BowManAlarmCallsTheSwordManBehindIt()
        {
            List<EnemyStateType> bow = new List<EnemyStateType>(), ally = new List<EnemyStateType>();
            InGameEntity called = null;
            float closest = 108f;
            PlayScript("bow_man", () =>
            {
                EnemyBowMan bowMan = Enemy<EnemyBowMan>(EnemyStage.BowManId);
                EnemySwordMan swordMan = Enemy<EnemySwordMan>(EnemyStage.AllyId);
                Watch(() => bowMan, bow)();
                Watch(() => swordMan, ally)();
                if (swordMan.CurrentStateType == EnemyStateType.AlarmAction)
                {
                    called = swordMan.Target;
                }
                closest = UnityEngine.Mathf.Min(closest, swordMan.transform.position.x);
            });
            Assert.Equal(new[] { EnemyStateType.Idle, EnemyStateType.AlarmAction, EnemyStateType.Chase }, ally.GetRange(0, 3));
            Assert.Same(Enemy<EnemyBowMan>(EnemyStage.BowManId).Entity, called);
            Assert.True(closest < 103f);
            Assert.Equal(new[] { EnemyStateType.Idle, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack }, bow.GetRange(0, 4));
        }
    }
}
