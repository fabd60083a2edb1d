// The dummy and the enemy HP bar: a swing on the practice dummy plays its hit sound and shows its
// floating bar, cut at the health left, which hides again after its active time.
using Enemy;
using FMODUnity.StandIn;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EnemyUiTests : EnemyTest
    {
        [Fact]
        public void HitOnTheDummyShowsItsCutBarForAWhile()
        {
            int hitSounds = 0, shownFrame = 0, hiddenFrame = 0;
            Sprite full = null;
            bool cut = false, piece = false;
            PlayScript("enemy_hp_bar", () =>
            {
                EnemyDummy dummy = Enemy<EnemyDummy>(EnemyStage.DummyId);
                EnemyUIBar bar = dummy.GetComponentInChildren<EnemyUIBar>();
                SpriteRenderer fill = bar.GetComponent<SpriteRenderer>();
                full = full ?? fill.sprite;
                hitSounds = Mathf.Max(hitSounds, FmodBank.PlayingCount("event:/CommonEnemy/DummyHit"));
                if (shownFrame == 0 && fill.enabled)
                {
                    shownFrame = Engine.Frame;
                    cut = fill.sprite != full;
                }
                if (shownFrame != 0 && hiddenFrame == 0 && !fill.enabled)
                {
                    hiddenFrame = Engine.Frame;
                }
                piece |= Object.FindObjectOfType<CuttedImage>() != null;
            }, 200);
            Assert.Equal(1, hitSounds);
            Assert.True(cut);
            Assert.True(piece);
            Assert.InRange(hiddenFrame - shownFrame, 118, 122);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
