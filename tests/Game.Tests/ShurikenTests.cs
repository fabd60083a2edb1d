// The shuriken throw, the shuriken dash, the weak point and dash attack, the
// multi-throw and the shuriken balloon, in the combat stage.
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShurikenTests : CombatTest
    {
        private static List<ShurikenObject> Thrown => Player.ThrowingShurikens;

        // shuriken_throw.txt: locked until the player steps into the unlock zone; then the shurikens stick in the
        // dummy (a weak point on it) and in the wall, the one at the hard wall is gone at once, the one into the
        // open once past 12 (its last distance seen within a step of it), and X clears the stuck two. In the far-throw zone the range is 18; the gamepad's right
        // stick aims and its left trigger throws.
        [Fact]
        public void ShurikensStickBounceAndGoPastTheirRange()
        {
            Play("shuriken_throw", 285);
            GameWorld.Press("<Mouse>/rightButton");
            Assert.Empty(Thrown);
            Resume(340);
            Assert.True(Player.PlayerRunTimeData.CanThrowShuriken);
            Assert.Same(Dummy.Entity, Assert.Single(Thrown).StuckInGameEntity);
            Assert.Equal(1, Dummy.Entity.WeakPoint);
            Resume(385);
            ShurikenObject inWall = Thrown[1];
            Assert.True(inWall.IsHit);
            Assert.Equal("Wall", inWall.transform.parent.name);
            Resume(395);
            ShurikenObject bounced = Thrown[2];
            Resume(415);
            Assert.True(bounced == null);
            Resume(425);
            ShurikenObject far = Thrown[2];
            float distance = 0f;
            Assert.True(GameWorld.RunUntil(() => { if (far != null) distance = far.CurrentDistance; return far == null; }, 60));
            Assert.InRange(distance, 11.3f, 12f);
            List<ShurikenObject> stuck = new List<ShurikenObject>(Thrown);
            Resume(560);
            Assert.Empty(Thrown);
            Assert.All(stuck, s => Assert.True(s == null));

            Resume(595);
            far = Assert.Single(Thrown);
            Assert.True(GameWorld.RunUntil(() => { if (far != null) distance = far.CurrentDistance; return far == null; }, 90));
            Assert.InRange(distance, 17.3f, 18f);
            Resume(730);
            Assert.Same(Dummy.Entity, Assert.Single(Thrown).StuckInGameEntity);
        }

        // shuriken_dash.txt: E takes the player to the shuriken in the dummy for its 10 stamina, the frame stopped
        // for the ground's 3 fixed steps (4 frames), the throw cooling down after; to the one in the wall for 5,
        // the far-throw zone passed on the way; from the wall to the dummy, stopped for the air's 6 steps.
        [Fact]
        public void DashTeleportsToTheShurikenForStamina()
        {
            Play("shuriken_dash", 359);
            float stamina = Player.PlayerRunTimeData.Stamina;
            int stopped = FramesStopped(363);
            Assert.Equal(stamina - 10f, Player.PlayerRunTimeData.Stamina, 0);
            Assert.InRange(PlayerPosition.x, 0f, Dummy.transform.position.x);
            Assert.Equal(4, stopped + FramesStopped(400));
            Assert.Empty(Thrown);
            Assert.True(Player.ThrowShurikenCoolTime > 0f);
            Resume(469);
            stamina = Player.PlayerRunTimeData.Stamina;
            Resume(471);
            Assert.Equal(-6.6f, PlayerPosition.x, 0);
            Assert.Equal(stamina - 5f, Player.PlayerRunTimeData.Stamina, 0);
            Assert.Equal(6f, Player.AdditiveShurikenDistance);
            Resume(530);
            Assert.Equal(8, FramesStopped(580));
            Assert.InRange(PlayerPosition.x, 0f, Dummy.transform.position.x);
        }
    
        // weak_point.txt: with a shuriken in the dummy and the player in its weak range, the mouse over the dummy
        // selects it and shows the mark on its centre; the left button dashes the player through it for the first
        // tier's 2, a ShurikenDashAttack from the player, and the weak point is spent.
        [Fact]
        public void WeakPointMarkShowsAndTheDashAttackTakesIt()
        {
            Play("weak_point", 395);
            Assert.Same(Dummy.Entity, Player.NowSelectedEntity);
            Assert.True(Player.WeakMarkObject.ActiveSelf);
            Assert.True(Vector3.Distance(Dummy.Collision2D.GetCenter(), Player.WeakMarkObject.transform.position) < 0.05f);
            List<DamageInfo> hits = Hits(Dummy.Entity);
            Resume(450);
            DamageInfo hit = Assert.Single(hits);
            Assert.Equal(2f, hit.Amount);
            Assert.Equal(AttackType.ShurikenDashAttack, hit.AttackType);
            Assert.Same(Player.Entity, hit.Source);
            Assert.True(PlayerPosition.x > Dummy.transform.position.x);
            Assert.Equal(0, Dummy.Entity.WeakPoint);
            Assert.False(Player.WeakMarkObject.ActiveSelf);
        }

        // Three shurikens in the dummy (the top weak point, 3): the unlocked strong attack adds the third tier's 5
        // to its own 2 and pushes by that tier's 1.5.
        [Fact]
        public void StrongAttackOnThreeStacksTakesTheTopTier()
        {
            Play("weak_point", 355);
            for (int i = 0; i < 2; i++)
            {
                GameWorld.Press("<Mouse>/rightButton");
                GameWorld.Run(30);
            }
            Assert.Equal(3, Dummy.Entity.WeakPoint);
            List<DamageInfo> hits = Hits(Dummy.Entity);
            Player.PlayerRunTimeData.CanStrongAttack = true;
            GameWorld.Press("<Keyboard>/c");
            GameWorld.Run(40);
            DamageInfo hit = Assert.Single(hits);
            Assert.Equal(7f, hit.Amount);
            Assert.Equal(1.5f, hit.KnockbackInfo.Power);
            Assert.Equal(AttackType.ShurikenDashAttack, hit.AttackType);
        }
    
        // multi_throw.txt: Q does nothing before the straw dummy's kill fills the skill gauge; then it spends the
        // gauge and slows time to 0.1 with stamina full; each right click throws one shuriken for 10 stamina (a little
        // comes back meanwhile), E ends
        // the throwing, the player goes to each shuriken in turn (the frame stop at the dummy gives back the 0.1), and
        // time runs at 1 again.
        [Fact]
        public void MultiThrowSlowsTimeThrowsThenDashesToEach()
        {
            Play("multi_throw", 425);
            Assert.NotEqual(PlayerStateType.MultiThrow, Player.CurrentStateType);
            Resume(475);
            Assert.Equal(100f, Player.PlayerRunTimeData.SkillPoint);
            Resume(485);
            Assert.Equal(PlayerStateType.MultiThrow, Player.CurrentStateType);
            Assert.Equal(0f, Player.PlayerRunTimeData.SkillPoint);
            Assert.Equal(0.1f, Game.TimeManager.TimeScale);
            Assert.Equal(100f, Player.PlayerRunTimeData.Stamina, 0);
            Resume(598);
            List<ShurikenObject> thrown = new List<ShurikenObject>(Thrown);
            Assert.Equal(3, thrown.Count);
            Assert.All(thrown, s => Assert.True(s.IsHit));
            Assert.InRange(Player.PlayerRunTimeData.Stamina, 70f, 73f);
            Assert.Equal(0.1f, Game.TimeManager.TimeScale);
            Resume(620);
            Assert.Equal(PlayerStateType.MultiThrow, Player.CurrentStateType);
            Assert.Equal(0.1f, Game.TimeManager.TimeScale);
            Resume(660);
            Assert.All(thrown, s => Assert.True(s == null));
            Assert.Equal(1f, Game.TimeManager.TimeScale);
            Assert.Equal(PlayerStateType.Idle, Player.CurrentStateType);
        }

        // multi_throw.txt up to Q: E at once, with no shuriken thrown, still ends the multi throw; time runs at 1
        // again and the player is back in Idle.
        [Fact]
        public void SkillKeyBeforeAnyThrowEndsTheMultiThrow()
        {
            Play("multi_throw", 485);
            Assert.Equal(PlayerStateType.MultiThrow, Player.CurrentStateType);
            GameWorld.Press("<Keyboard>/e");
            GameWorld.Run(30);
            Assert.Empty(Thrown);
            Assert.Equal(PlayerStateType.Idle, Player.CurrentStateType);
            Assert.Equal(1f, Game.TimeManager.TimeScale);
        }
    
        // multi_throw.txt up to Q: a jump leaves the multi throw, and time runs at 1 again.
        [Fact]
        public void JumpOutOfTheMultiThrowRestoresTime()
        {
            Play("multi_throw", 485);
            GameWorld.Press("<Keyboard>/space");
            GameWorld.Run(30);
            Assert.NotEqual(PlayerStateType.MultiThrow, Player.CurrentStateType);
            Assert.Equal(1f, Game.TimeManager.TimeScale);
        }

        // shuriken_dash.txt up to the first shuriken in the dummy: a second one into the dummy takes its place, the
        // first fading out; E then goes to the second.
        [Fact]
        public void DashGoesToTheNewerShurikenInTheDummy()
        {
            Play("shuriken_dash", 340);
            GameWorld.Run(40);
            GameWorld.Press("<Mouse>/rightButton");
            GameWorld.Run(240);
            ShurikenObject newer = Assert.Single(Thrown);
            Assert.Same(newer, Dummy.Entity.GetEntityComponent<ShurikenComponent>().ShurikenObject);
            GameWorld.Press("<Keyboard>/e");
            GameWorld.Run(30);
            Assert.True(PlayerPosition.x < 1f);
        }

        // shuriken_dash.txt up to the shuriken in the dummy: with a newer one in the ground at the player's feet and
        // stamina short of the dummy's 10, E goes nowhere: the check is on the dummy's shuriken, the one E goes to.
        [Fact]
        public void DashChecksTheStaminaOfTheShurikenItGoesTo()
        {
            Play("shuriken_dash", 340);
            GameWorld.Feed("<Mouse>/position", "1000,40");
            GameWorld.Run(40);
            GameWorld.Press("<Mouse>/rightButton");
            GameWorld.Run(30);
            Assert.Equal(2, Thrown.Count);
            Player.PlayerRunTimeData.Stamina = 7f;
            GameWorld.Press("<Keyboard>/e");
            GameWorld.Run(30);
            Assert.Equal(-1f, PlayerPosition.x, 1);
            Assert.Equal(2, Thrown.Count);
        }

        // balloon.txt: the dash attack through the dummy pops the balloon behind it for 20 stamina; hidden and
        // passable, it keeps a lift for the next teleport, which arrives rising at the lift's 15 into an air jump,
        // and gives no more stamina; a second and a half later the balloon is back.
        [Fact]
        public void BalloonGivesStaminaAndLiftsTheNextTeleport()
        {
            Play("balloon", 398);
            ShurikenBalloon balloon = Find<ShurikenBalloon>();
            Player.PlayerRunTimeData.Stamina = 50f;
            Resume(445);
            Assert.InRange(Player.PlayerRunTimeData.Stamina, 70f, 78f);
            Assert.False(balloon.GetComponent<SpriteRenderer>().enabled);
            Assert.True(balloon.GetComponent<Collider2D>().isTrigger);
            float stamina = Player.PlayerRunTimeData.Stamina;
            balloon.RequestDamage(new DamageInfo { Amount = 10f, Source = Player.Entity });
            Assert.Equal(stamina, Player.PlayerRunTimeData.Stamina);
            Resume(511);
            Assert.Equal(15f, Player.Velocity.y);
            Resume(520);
            Assert.Equal(PlayerStateType.AirJump, Player.CurrentStateType);
            Assert.True(Player.Velocity.y > 0f);
            Resume(540);
            Assert.True(balloon.GetComponent<SpriteRenderer>().enabled);
            Assert.False(balloon.GetComponent<Collider2D>().isTrigger);
        }
    
        // shuriken_pointer.txt: with the shuriken in the wall out of view on the left, the world arrow shows left of
        // the player and the cursor at the screen's left edge; back in view, both are gone, the shuriken still out.
        [Fact]
        public void PointersShowAShurikenOutOfView()
        {
            Play("shuriken_pointer", 530);
            ShurikenAimKM arrow = Find<ShurikenAimKM>();
            ShurikenCursorController cursor = Find<ShurikenCursorController>();
            Image cursorImage = (Image)Wiring.Get(cursor, "cursorImg");
            Assert.True(arrow.render.enabled);
            Assert.True(arrow.transform.position.x < PlayerPosition.x - 5f);
            Assert.True(cursorImage.enabled);
            Assert.True(((RectTransform)Wiring.Get(cursor, "cursor")).anchoredPosition.x < 0f);
            Resume(680);
            Assert.Single(Thrown);
            Assert.False(arrow.render.enabled);
            Assert.False(cursorImage.enabled);
        }
    }
}
