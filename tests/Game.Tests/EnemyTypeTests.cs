// What each enemy type does of its own (and the bow man's alarm), each through its input script in
// SkyLand_05.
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
    
        // Seeing the player, the bow man raises the alarm: the sword man in its line of sight comes to it, while the
        // bow man carries on with its shot. From afar it shoots an arrow that hits the player; close up it drops the
        // shot and strikes.
        [Fact]
        public void BowManAlarmsShootsFromAfarAndStrikesUpClose()
        {
            bool arrow = false;
            float afterArrow = 0f, closest = 108f;
            InGameEntity called = null;
            List<int> strikes = new List<int>();
            List<EnemyStateType> states = new List<EnemyStateType>(), ally = new List<EnemyStateType>();
            PlayScript("bow_man", () =>
            {
                EnemyBowMan bowMan = Enemy<EnemyBowMan>(EnemyStage.BowManId);
                EnemySwordMan swordMan = Enemy<EnemySwordMan>(EnemyStage.AllyId);
                Watch(() => bowMan, states)();
                Watch(() => swordMan, ally)();
                if (swordMan.CurrentStateType == EnemyStateType.AlarmAction)
                {
                    called = swordMan.Target;
                }
                closest = Mathf.Min(closest, swordMan.transform.position.x);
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
            Assert.Equal(new[] { EnemyStateType.Idle, EnemyStateType.AlarmAction, EnemyStateType.Chase }, ally.GetRange(0, 3));
            Assert.Same(Enemy<EnemyBowMan>(EnemyStage.BowManId).Entity, called);
            Assert.True(closest < 103f);
            Assert.Equal(new[] { EnemyStateType.Idle, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm, EnemyStateType.Attack }, states.GetRange(0, 4));
            Assert.True(arrow);
            Assert.Equal(2f, afterArrow);
            Assert.Equal(new[] { 0, 1 }, strikes);
            Assert.Contains(EnemyStateType.AttackCancel, states);
            Assert.Equal(1f, Player.Entity.Health);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // The spike man's charge carries it four units into the player. A shuriken stuck in it as it winds up (a
        // weak point) makes it step back after the charge, and so does falling below 30% of its health, each time
        // for the whole back-step animation (24 frames); then it dies to the next swing.
        [Fact]
        public void SpikeManChargesAndStepsBack()
        {
            float start = 0f, charged = 0f;
            List<float> backSteps = new List<float>();
            int frames = 0;
            PlayScript("spike_man", () =>
            {
                EnemySpikeMan spikeMan = Enemy<EnemySpikeMan>(EnemyStage.SpikeManId);
                if (spikeMan.CurrentStateType == EnemyStateType.AttackConfirm && charged == 0f)
                {
                    start = spikeMan.transform.position.x;
                }
                if (spikeMan.CurrentStateType == EnemyStateType.AttackPost && charged == 0f)
                {
                    charged = spikeMan.transform.position.x - start;
                }
                if (spikeMan.CurrentStateType == EnemyStateType.BackStep)
                {
                    if (frames == 0)
                    {
                        backSteps.Add(spikeMan.Entity.HealthRatio);
                    }
                    frames++;
                }
                else if (frames > 0)
                {
                    Assert.InRange(frames, 25, 35);
                    frames = 0;
                }
            });
            Assert.InRange(charged, 3.9f, 4.1f);
            Assert.True(Player.Entity.Health < 3f);
            Assert.Equal(new[] { 1f, 0.25f }, backSteps);
            Assert.True(Enemy<EnemySpikeMan>(EnemyStage.SpikeManId).Entity.IsDead);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // In range the bomb man arms (its glow on) and blows up: one health off the player, and itself dead.
        [Fact]
        public void BombManArmsAndBlowsItselfUp()
        {
            int armed = 0, exploded = 0;
            PlayScript("bomb_man", () =>
            {
                EnemyBombMan bombMan = Enemy<EnemyBombMan>(EnemyStage.BombManId);
                armed = armed == 0 && bombMan.material.GetFloat("_HitEffectGlow") == 1f ? Engine.Frame : armed;
                exploded = exploded == 0 && bombMan.Entity.IsDead ? Engine.Frame : exploded;
            }, 240);
            EnemyBombMan bomb = Enemy<EnemyBombMan>(EnemyStage.BombManId);
            // Armed as it chases, it confirms within the fuse's second (pulled earlier each frame in range), then
            // holds its confirm animation and confirm time (1.2 s) before the blast.
            Assert.InRange(exploded - armed, 100, 125);
            Assert.Equal(2f, Player.Entity.Health);
            Assert.False(bomb.gameObject.activeSelf);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The gun man's ball flies an arc above three units high and lands by the player, whom its blast hurts;
        // walked up to, the gun man runs away.
        [Fact]
        public void GunManLobsItsBallAtThePlayerAndRunsFromCloseUp()
        {
            float top = 0f, landed = 0f, landedPlayer = 0f;
            List<EnemyStateType> states = new List<EnemyStateType>();
            PlayScript("gun_man", () =>
            {
                EnemyGunMan gunMan = Enemy<EnemyGunMan>(EnemyStage.GunManId);
                Watch(() => gunMan, states)();
                StickyBomb ball = Object.FindObjectOfType<StickyBomb>();
                if (ball != null && landed == 0f)
                {
                    top = Mathf.Max(top, ball.transform.position.y);
                    if (ball.rigid.isKinematic)
                    {
                        landed = ball.transform.position.x;
                        landedPlayer = PlayerPosition.x;
                    }
                }
            });
            Assert.True(top > 3f);
            Assert.InRange(landed - landedPlayer, -1.5f, 1.5f);
            Assert.True(Player.Entity.Health < 3f);
            Assert.Contains(EnemyStateType.RunAway, states);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A ball that comes down short of its target (here moved ten units on past the player) sticks where it lands
        // and blows up all the same.
        [Fact]
        public void GunMansBallLandingShortOfItsTargetStillExplodes()
        {
            StickyBomb ball = null;
            bool stuck = false, exploded = false;
            PlayScript("gun_man", () =>
            {
                if (ball == null && Object.FindObjectOfType<StickyBomb>() != null)
                {
                    ball = Object.FindObjectOfType<StickyBomb>();
                    ball.TargetPosition += new Vector3(-10f, 0f, 0f);
                }
                stuck |= ball != null && ball.rigid.isKinematic;
                exploded |= ball != null && !ball.gameObject.activeSelf;
            });
            Assert.True(stuck);
            Assert.True(exploded);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The rifle man reloads, aims its laser with the animator held, and fires a ray that hits; killed, it fades
        // out before it is switched off.
        [Fact]
        public void RifleManAimsFiresAndFadesOnDeath()
        {
            bool laserWhileAiming = false, faded = false;
            float afterShot = 0f;
            PlayScript("rifle_man", () =>
            {
                EnemyRifleMan rifleMan = Enemy<EnemyRifleMan>(EnemyStage.RifleManId);
                if (rifleMan.CurrentStateType == EnemyStateType.AttackConfirm && !rifleMan.Animator.enabled)
                {
                    laserWhileAiming = ((LineRenderer)Wiring.Get(rifleMan, "LineRenderer")).enabled;
                }
                if (Engine.Frame == 2328)
                {
                    afterShot = Player.Entity.Health;
                }
                faded |= rifleMan.Entity.IsDead && rifleMan.gameObject.activeSelf && rifleMan.GFX.color.a < 0.5f;
            }, 200);
            EnemyRifleMan rifle = Enemy<EnemyRifleMan>(EnemyStage.RifleManId);
            Assert.True(laserWhileAiming);
            Assert.Equal(2f, afterShot);
            Assert.True(faded);
            Assert.False(rifle.gameObject.activeSelf);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
