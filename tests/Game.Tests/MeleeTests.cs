// The melee combo, the air attack and the strong attack on the training dummy.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Start;
using Xunit;

namespace Game.Tests
{
    public class MeleeTests : CombatTest
    {
        // melee_combo.txt: three presses within the swings chain the combo's three steps, each a CommonAttack from
        // the player that pushes the dummy right, shakes the camera and gives stamina; the profile's knockback is
        // left as it was.
        [Fact]
        public void PressesChainTheCombo()
        {
            Play("melee_combo", 295);
            List<DamageInfo> hits = Hits(Dummy.Entity);
            float x = Dummy.transform.position.x;
            Player.PlayerRunTimeData.Stamina = 50f;
            Resume(400);
            Assert.Equal(new[] { 0, 1, 2 }, hits.Select(h => h.Index));
            Assert.All(hits, h => Assert.Same(Player.Entity, h.Source));
            Assert.All(hits, h => Assert.Equal(AttackType.CommonAttack, h.AttackType));
            Assert.All(hits, h => Assert.Equal(1f, h.KnockbackInfo.DirectionX));
            Assert.Equal(0f, Player.combatProfile.AttackProfile.AttackInfo.AttackInfos[0].AttackKnockBackInfo.DirectionX);
            Assert.Equal(17f, Dummy.Entity.Health);
            Assert.True(Dummy.transform.position.x > x + 0.5f);
            Assert.True(Player.PlayerRunTimeData.Stamina > 50f + 15f + 10f * 100 / 60f - 1f);
            Assert.Equal(3, CinemachineImpulseManager.Instance.Generated.Count(e => e.Source.name == "Shake_Attack"));
        }

        // air_strong_attack.txt: the attack after a jump hits the dummy once; the one after the air jump gives no
        // second air attack, and C does nothing while the strong attack is locked. Unlocked, C deals 2 as a
        // StrongAttack, and again only once its second of cooldown is over.
        [Fact]
        public void AirAttackOncePerJumpAndStrongAttackOnceUnlocked()
        {
            Play("air_strong_attack", 295);
            List<DamageInfo> hits = Hits(Dummy.Entity);
            List<PlayerStateType> states = States();
            Resume(460);
            Assert.Equal(1, states.Count(s => s == PlayerStateType.JumpAttack));
            Assert.Contains(PlayerStateType.AirJump, states);
            Assert.DoesNotContain(PlayerStateType.StrongAttack, states);
            Assert.Single(hits);

            Player.PlayerRunTimeData.CanStrongAttack = true;
            GameWorld.Press("<Keyboard>/c");
            GameWorld.Run(40);
            GameWorld.Press("<Keyboard>/c");
            GameWorld.Run(20);
            Assert.Equal(1, states.Count(s => s == PlayerStateType.StrongAttack));
            Assert.Equal(2f, hits[1].Amount);
            Assert.Equal(AttackType.StrongAttack, hits[1].AttackType);
            GameWorld.Press("<Keyboard>/c");
            GameWorld.Run(20);
            Assert.Equal(2, states.Count(s => s == PlayerStateType.StrongAttack));
        }
    }
}
