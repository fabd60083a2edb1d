// The common enemy AI: the sword man of SkyLand_05 patrols, sees the player, chases, strikes in its
// attack frames, gives up past its leash and walks home, and dies; and the rules its body runs on.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Game.Tests
{
    public class EnemyAiTests : EnemyTest
    {
        [Fact]
        public void SwordManPatrolsChasesStrikesGoesHomeAndDies()
        {
            List<EnemyStateType> states = new List<EnemyStateType>();
            float left = 50f, right = 50f, home = 0f;
            int dead = 0, gone = 0;
            List<int> strikes = new List<int>();
            PlayScript("enemy_ai", () =>
            {
                EnemySwordMan e = Enemy<EnemySwordMan>(EnemyStage.PatrolId);
                Watch(() => e, states)();
                if (e.CurrentStateType == EnemyStateType.Attack && (strikes.Count == 0 || strikes[strikes.Count - 1] != e.AttackIndex))
                {
                    strikes.Add(e.AttackIndex);
                }
                if (!states.Contains(EnemyStateType.Chase))
                {
                    left = Mathf.Min(left, e.transform.position.x);
                    right = Mathf.Max(right, e.transform.position.x);
                }
                if (states.Contains(EnemyStateType.LeashBack) && e.CurrentStateType == EnemyStateType.Check && home == 0f)
                {
                    home = e.transform.position.x;
                }
                dead = dead == 0 && e.Entity.IsDead ? Engine.Frame : dead;
                gone = gone == 0 && dead != 0 && !e.gameObject.activeSelf ? Engine.Frame : gone;
            });
            EnemySwordMan swordMan = Enemy<EnemySwordMan>(EnemyStage.PatrolId);
            Assert.True(left < 49.5f && right > 50.5f);
            Assert.Equal(new[]
            {
                EnemyStateType.Check, EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack,
                EnemyStateType.AttackPost
            }, states.GetRange(0, 6));
            // Its first attack a single strike (entry 2), its next the two-hit combo (entries 0 and 1).
            Assert.Equal(new[] { 2, 0, 1 }, strikes.GetRange(0, 3));
            Assert.True(states.IndexOf(EnemyStateType.LeashBack) > states.IndexOf(EnemyStateType.Idle));
            Assert.InRange(home, 48.5f, 51.5f);
            // Its strike (a knockback hit) took a heart, and the pushes went on copies of the profile's knockback.
            Assert.True(Player.Entity.Health < 3f);
            Assert.Equal(2, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(0f, swordMan.Profile.AttackInfoList[0].AttackCheckInfo.KnockBackMovementInfo.DirectionX);
            Assert.True(swordMan.Entity.IsDead);
            Assert.Equal(GameLayer.Dead, swordMan.gameObject.layer);
            // Switched off once its half-second death animation has played.
            Assert.InRange(gone - dead, 29, 33);
            Assert.True(Player.PlayerRunTimeData.SkillPoint > 0f);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // A sword man whose first attack is the double one goes on to its combo: entry 0, then entry 1.
        [Fact]
        public void SwordMansFirstDoubleAttackGoesOnToItsCombo()
        {
            List<int> strikes = new List<int>();
            EnemyStateType last = EnemyStateType.Idle;
            PlayScript("enemy_ai", () =>
            {
                EnemySwordMan e = Enemy<EnemySwordMan>(EnemyStage.PatrolId);
                if (strikes.Count == 0)
                {
                    Wiring.Set(e, "isFirstAttackDouble", true);
                }
                if (e.CurrentStateType == EnemyStateType.Attack && last != EnemyStateType.Attack)
                {
                    strikes.Add(e.AttackIndex);
                }
                last = e.CurrentStateType;
            });
            Assert.Equal(new[] { 0, 1 }, strikes.GetRange(0, 2));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A buff of speed 2 makes a fall run twice as fast (gravity four times over the same time), not sixteen.
        [Fact]
        public void SpeedBuffScalesAFallOnce()
        {
            StartInStage();
            EnemyDummy dummy = Enemy<EnemyDummy>(EnemyStage.DummyId);
            dummy.Entity.BuffComponent.RequestBuff(new BuffInfo { Speed = 2f });
            dummy.transform.position = new Vector3(6f, 5.05f, 0f);
            GameWorld.Run(10);
            // Ten frames of 20 * 4 gravity: 80 / 60 / 60 * 55 = 1.22 down.
            Assert.InRange(dummy.transform.position.y, 3.7f, 3.95f);
        }

        // A stun holds the Hit state, animator frozen, for its whole time (30 frames for 0.5 s), then lets it go.
        [Fact]
        public void StunHoldsTheHitStateForItsTime()
        {
            StartInStage();
            EnemyDummy dummy = Enemy<EnemyDummy>(EnemyStage.DummyId);
            dummy.StunEnemy(0f, 0.5f);
            Assert.True(WaitFor(() => dummy.CurrentStateType == EnemyStateType.Hit, 5));
            int frames = 0;
            while (dummy.CurrentStateType == EnemyStateType.Hit && frames < 100)
            {
                Assert.Equal(0f, dummy.Animator.speed);
                GameWorld.Run(1);
                frames++;
            }
            Assert.InRange(frames, 29, 32);
            Assert.Equal(EnemyStateType.Idle, dummy.CurrentStateType);
            Assert.Equal(1f, dummy.Animator.speed);
        }
    }
}
