// Waves and respawn: the spawn trigger starts the SpawnManager's waves, the next one coming when the
// selected enemy falls to its ratio, the door opening at the end, and a cleared spawner staying cleared after a
// reload; a RepeatingMonsterSpawner brings a dead enemy back.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EnemySpawnTests : EnemyTest
    {
        [Fact]
        public void TriggerRunsTheWavesAndTheEndStaysAfterAReload()
        {
            List<e_EnemyCharacterType> first = new List<e_EnemyCharacterType>();
            bool stamp = false, blockedDuring = false, openAfter = false, comeBack = false;
            int hit = 0, dead = 0, second = 0, endScenes = 0;
            bool listening = false;
            PlayScript("waves", () =>
            {
                if (!listening)
                {
                    Object.FindObjectOfType<TimelineModulePlayer>().OnTimelineStartEvent.AddListener(() => endScenes++);
                    listening = true;
                }
                EnemySwordMan one = Enemy<EnemySwordMan>(EnemyStage.FirstWaveId);
                EnemySwordMan two = Enemy<EnemySwordMan>(EnemyStage.SecondWaveId);
                Collider2D blocker = (Collider2D)Wiring.Get(Object.FindObjectOfType<Door>(), "invisibleCollider");
                if (Engine.Frame < 2900)
                {
                    if (one.gameObject.activeInHierarchy && (first.Count == 0 || first[first.Count - 1] != one.CharacterType))
                    {
                        first.Add(one.CharacterType);
                    }
                    stamp |= Object.FindObjectOfType<EnemySpawnStamp>() != null;
                    hit = hit == 0 && one.Entity.Health == 1f ? Engine.Frame : hit;
                    dead = dead == 0 && one.Entity.IsDead ? Engine.Frame : dead;
                    if (second == 0 && two.gameObject.activeInHierarchy)
                    {
                        second = Engine.Frame;
                        blockedDuring = blocker.enabled;
                    }
                    openAfter = !blocker.enabled;
                }
                else
                {
                    comeBack |= one.gameObject.activeInHierarchy || two.gameObject.activeInHierarchy;
                }
            });
            Assert.Equal(new[] { e_EnemyCharacterType.Peaceful, e_EnemyCharacterType.Wild }, first);
            Assert.True(stamp);
            // The second wave comes 1 s (PhaseChangingTime) and the stamp's 1.2 s after the first wave's sword man
            // fell to half health, not as long after its death.
            Assert.InRange(second - hit, 130, 134);
            Assert.True(second < dead + 130);
            Assert.True(blockedDuring);
            Assert.True(openAfter);
            Assert.Equal(1, endScenes);
            Assert.True(PlayerPosition.x > -189f);
            Assert.False(comeBack);
            Assert.Equal(0, Engine.ErrorCount);
        }
    
        // Each death brings a new copy of the sword man two seconds later, faded in, listed with the sequence's
        // enemies in place of the dead one; the copies are gone once the scene changes.
        [Fact]
        public void DeadSwordManComesBackUntilTheSceneChanges()
        {
            List<EnemySwordMan> seen = new List<EnemySwordMan>();
            List<int> frames = new List<int>();
            bool fadedIn = true;
            PlayScript("respawn", () =>
            {
                foreach (EnemySwordMan swordMan in Object.FindObjectsOfType<EnemySwordMan>())
                {
                    if (swordMan.Entity.ID == EnemyStage.RespawnId && !seen.Contains(swordMan))
                    {
                        seen.Add(swordMan);
                        frames.Add(Engine.Frame);
                        fadedIn &= seen.Count == 1 || swordMan.GFX.color.a < 0.1f;
                        Assert.Contains(swordMan.Entity, Game.CurrentGameSequenceManager.EnemyStateMachines);
                    }
                }
            });
            Assert.Equal(3, seen.Count);
            Assert.True(fadedIn);
            Assert.True(seen[0].Entity.IsDead && seen[1].Entity.IsDead);
            Assert.True(seen[1].IsRepeated && seen[2].IsRepeated);
            Assert.InRange(frames[2] - frames[1], 180, 200);
            Assert.True(InScene(SceneList.MainMenu));
            Assert.True(seen[2] == null);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
