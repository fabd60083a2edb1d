// The player's damage and death in the combat stage: the pit, the spike, the restart at the
// checkpoint; knockback and projectiles.
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DeathTests : CombatTest
    {
        // death.txt: the save point makes x = 14 the checkpoint; the pit takes one health and puts the player back
        // at x = 16, blinking; the spike kills: the death is counted and saved, the stage starts again and the
        // player comes back at the checkpoint (not where it died) with its health full.
        [Fact]
        public void SpikeKillsAndTheStageRestartsAtTheCheckpoint()
        {
            Play("death", 505);
            Assert.Equal(2, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(16f, PlayerPosition.x, 0);
            Assert.True(Player.Entity.IsInvincible);
            Resume(700);
            Assert.Equal(PlayerStateType.Dead, Player.CurrentStateType);
            Assert.Equal(1, Saved(0).PlayerDeadCount);
            SceneRoot root = Scenes.CurrentSceneRoot;
            Resume(900);
            Assert.NotSame(root, Scenes.CurrentSceneRoot);
            Assert.True(InScene(CombatStage.Name));
            Assert.Equal(PlayerStateType.Idle, Player.CurrentStateType);
            Assert.False(Player.Entity.IsDead);
            Assert.Equal(14f, PlayerPosition.x, 0);
            Assert.Equal(3, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(3f, Player.Entity.Health);
        }
    
        // An arrow shot at the player takes one health and is put away; a sticky bomb lobbed at the player's feet
        // sticks to the floor, and when its fuse is out takes one more.
        [Fact]
        public void ArrowsAndStickyBombsHurtThePlayer()
        {
            StartInCombatStage();
            Projectile arrow = Game.ObjectPoolingManager.ProjectilePoolingManager.Pop("Arrow");
            arrow.transform.position = PlayerPosition + new Vector3(-4f, 0.9f, 0f);
            arrow.Shoot(1, 20f, Dummy.Entity);
            Assert.True(WaitFor(() => Player.PlayerRunTimeData.PlayerHp == 2, 60));
            GameWorld.Run(1);
            Assert.False(arrow.gameObject.activeSelf);

            Assert.True(WaitFor(() => !Player.Entity.IsInvincible, 180));
            StickyBomb bomb = (StickyBomb)Game.ObjectPoolingManager.ProjectilePoolingManager.Pop("StickyBomb");
            bomb.transform.position = PlayerPosition + new Vector3(-3f, 3f, 0f);
            bomb.TargetPosition = PlayerPosition;
            bomb.Shoot(1, new Vector2(3f, 2f), 1f, Dummy.Entity);
            Assert.True(WaitFor(() => bomb.rigid.isKinematic, 120));
            Assert.Equal(2, Player.PlayerRunTimeData.PlayerHp);
            Assert.True(WaitFor(() => Player.PlayerRunTimeData.PlayerHp == 1, 120));
            Assert.False(bomb.gameObject.activeSelf);
        }

        // An enemy's hit that carries knockback pushes the player along its direction by about its power (the curve
        // stops a step short), and the player blinks, invincible.
        [Fact]
        public void KnockbackPushesThePlayer()
        {
            StartInCombatStage();
            float x = PlayerPosition.x;
            Player.Entity.RequestDamage(new DamageInfo
            {
                Amount = 1f, Source = Dummy.Entity,
                KnockbackInfo = new KnockbackInfo { DirectionX = -1f, Power = 2f, Duration = 0.2f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) }
            });
            GameWorld.Run(30);
            Assert.InRange(x - PlayerPosition.x, 1.5f, 2f);
            Assert.True(Player.Entity.IsInvincible);
        }
    }
}
