// Issue 9, job 7: the player's damage and death in the combat stage: the pit, the spike, the restart at the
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
            Resume(900);
            Assert.True(InScene(CombatStage.Name));
            Assert.Equal(PlayerStateType.Idle, Player.CurrentStateType);
            Assert.False(Player.Entity.IsDead);
            Assert.Equal(14f, PlayerPosition.x, 0);
            Assert.Equal(3, Player.PlayerRunTimeData.PlayerHp);
            Assert.Equal(3f, Player.Entity.Health);
        }
    }
}
