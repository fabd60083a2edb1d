// The player's movement in SkyLand_03: ground (top at y = 0), the ledge on the left (face at x = -9, top at
// y = 5), the ceiling block (x 4 to 7, bottom at y = 3), the one-way platform (x 10 to 14, top at y = 3) and the
// moving platform (x 30 to 33) that slides to the wall at x = 39 once its trigger is entered.
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PlayerStateType;

namespace Game.Tests
{
    public class MovementTests : GameTest
    {
        private readonly List<PlayerStateType> states = new List<PlayerStateType>();

        private static PlayerStateMachine Player => Game.PlayerStateMachine;
        private static PlayerCollision2D Body => Player.Collision2D;
        private static bool Grounded => Body.CollisionInfo.below;

        // A new story game opened in SkyLand_03, the player standing at the spawn point (x = 0); states entered from
        // then on are recorded.
        private void StartInStage()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.MovementPlay));
            NewGame();
            Assert.True(WaitFor(() => InScene(SceneList.MovementPlay) && Game.PlayMode == PlayMode.GameMode && Grounded));
            Game.EventBusManager.Subscribe<PlayerStateEvent>(e => states.Add(e.StateType));
        }

        // Holds a key for a number of frames and releases it.
        private static void HoldFor(string key, int frames)
        {
            GameWorld.Feed("<Keyboard>/" + key, "1");
            GameWorld.Run(frames);
            GameWorld.Feed("<Keyboard>/" + key, "0");
        }

        // The highest the player's feet get until it lands.
        private static float Peak()
        {
            float peak = PlayerPosition.y;
            WaitFor(() =>
            {
                peak = Mathf.Max(peak, PlayerPosition.y);
                return Grounded && Player.CurrentStateType != Jump && Player.CurrentStateType != Falling;
            }, 300);
            return peak;
        }

        // Runs right and jumps over the pillar, on off it onto the moving platform (into its trigger), and stops there.
        private static void OntoThePlatform()
        {
            GameWorld.Feed("<Keyboard>/rightArrow", "1");
            Assert.True(WaitFor(() => PlayerPosition.x > 25.5f, 600));
            HoldFor("space", 20);
            Assert.True(WaitFor(() => Grounded && PlayerPosition.y < 2f, 120));
            GameWorld.Feed("<Keyboard>/rightArrow", "0");
        }

        // Held left, the player runs up (RunReady), runs, and the ledge's face stops it (braking to Idle);
        // held right from the face, its first run frame still touches it (a brake, then the run goes on);
        // released mid-run, it brakes and stands within a few tenths.
        [Fact]
        public void RunStopsAtAWallAndOnRelease()
        {
            StartInStage();
            Assert.True(Hold("leftArrow", () => Player.CurrentStateType == Idle && Body.CollisionInfo.left, 300));
            Assert.Equal(new[] { RunReady, Run, RunBraking, Idle }, states);
            Assert.Equal(-8.6f, PlayerPosition.x, 1);

            states.Clear();
            Assert.True(Hold("rightArrow", () => PlayerPosition.x > -5f, 120));
            float released = PlayerPosition.x;
            Assert.True(WaitFor(() => Player.CurrentStateType == Idle, 120));
            Assert.Equal(new[] { RunReady, Run, RunBraking, Run, RunBraking, Idle }, states);
            Assert.InRange(PlayerPosition.x - released, 0f, 0.5f);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Stopped against the ledge's face, a one-frame tap away from it starts a run (RunReady): only input
        // toward the touching wall keeps Idle.
        [Fact]
        public void ATapAwayFromTheWallStartsARun()
        {
            StartInStage();
            Assert.True(Hold("leftArrow", () => Player.CurrentStateType == Idle && Body.CollisionInfo.left, 300));
            GameWorld.Run(30);
            states.Clear();
            GameWorld.Press("<Keyboard>/rightArrow", 1);
            Assert.Contains(RunReady, states);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A tap jumps lower than a held jump, both come down through Falling to Landing. Off the one-way
        // platform's edge, a jump just after leaving it is a full jump (coyote time) that keeps the air jump; the
        // air jump then works once.
        [Fact]
        public void JumpsHighOrLowWithCoyoteTimeAndOneAirJump()
        {
            StartInStage();
            GameWorld.Press("<Keyboard>/space");
            float low = Peak();
            HoldFor("space", 30);
            float high = Peak();
            Assert.InRange(low, 1f, 2f);
            Assert.InRange(high, 4f, 6f);
            Assert.Equal(new[] { Jump, Falling, Landing, Jump, Falling, Landing }, states.GetRange(0, 6));

            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 12f, 300));
            HoldFor("space", 30);
            Assert.True(WaitFor(() => Grounded, 120));
            Assert.Equal(3f, PlayerPosition.y, 1);
            Assert.True(Hold("rightArrow", () => !Grounded, 120));
            GameWorld.Press("<Keyboard>/space");
            Assert.Equal(Jump, Player.CurrentStateType);
            Assert.True(Body.CanAirJump);
            GameWorld.Run(10);
            GameWorld.Press("<Keyboard>/space");
            Assert.Equal(AirJump, Player.CurrentStateType);
            Assert.False(Body.CanAirJump);
            float vy = Player.Velocity.y;
            GameWorld.Press("<Keyboard>/space");
            Assert.True(Player.Velocity.y < vy);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // At the ledge's face, a jump soon after landing grabs the wall on the way down (Climb); a jump from it
        // pushes off to the right. Grabbed again with up held, the player climbs to the corner and the up-corner jump
        // lifts it onto the ledge. Under the ceiling's left edge, a jump is nudged aside and passes it. On the one-way
        // platform, sit and jump drop through it.
        [Fact]
        public void ClimbsWallsPassesCeilingEdgesAndDropsThroughPlatforms()
        {
            StartInStage();
            GameWorld.Feed("<Keyboard>/leftArrow", "1");
            Assert.True(WaitFor(() => Body.CollisionInfo.left, 300));
            GameWorld.Press("<Keyboard>/space");
            Assert.True(WaitFor(() => Grounded, 120));
            HoldFor("space", 20);
            Assert.True(WaitFor(() => Player.CurrentStateType == Climb, 60));
            Assert.True(Body.CollisionInfo.climbingWall);
            GameWorld.Feed("<Keyboard>/leftArrow", "0");
            GameWorld.Run(5);
            GameWorld.Press("<Keyboard>/space");
            Assert.Equal(PlayerCollisionType.ClimbJump, Body.CollisionType);
            GameWorld.Run(10);
            Assert.True(PlayerPosition.x > -8f && Player.Velocity.y > 0f);
            Assert.Equal(Jump, Player.CurrentStateType);

            Assert.True(WaitFor(() => Grounded, 120));
            GameWorld.Feed("<Keyboard>/leftArrow", "1");
            Assert.True(WaitFor(() => Body.CollisionInfo.left, 120));
            GameWorld.Press("<Keyboard>/space");
            Assert.True(WaitFor(() => Grounded, 120));
            GameWorld.Feed("<Keyboard>/upArrow", "1");
            HoldFor("space", 20);
            Assert.True(WaitFor(() => Body.CollisionType == PlayerCollisionType.UpCornerJump, 60));
            GameWorld.Feed("<Keyboard>/upArrow", "0");
            GameWorld.Feed("<Keyboard>/leftArrow", "0");
            Assert.True(WaitFor(() => Grounded, 120));
            Assert.Equal(5f, PlayerPosition.y, 1);
            Assert.True(PlayerPosition.x < -9.4f);

            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 3.4f, 300));
            Assert.True(WaitFor(() => Player.CurrentStateType == Idle, 60));
            Assert.InRange(PlayerPosition.x, 3.6f, 4f);
            HoldFor("space", 30);
            Assert.True(PlayerPosition.y > 3f);
            Assert.True(PlayerPosition.x < 3.2f);
            Assert.True(WaitFor(() => Grounded, 120));

            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 11.5f, 300));
            HoldFor("space", 30);
            Assert.True(WaitFor(() => Grounded, 120));
            Assert.Equal(3f, PlayerPosition.y, 1);
            GameWorld.Feed("<Keyboard>/downArrow", "1");
            Assert.True(WaitFor(() => Player.CurrentStateType == Sit, 30));
            GameWorld.Press("<Keyboard>/space");
            GameWorld.Feed("<Keyboard>/downArrow", "0");
            Assert.True(WaitFor(() => Grounded && PlayerPosition.y < 0.1f, 120));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The dash key carries the player the dash distance (5) along its facing within the dash's frames (6
        // fixed steps), its collider a trigger meanwhile so bodies are passed, leaving afterimages that fade. Once
        // the dash state is left (input cuts its recovery to Idle short), a press within the cooldown (0.5 s) does nothing,
        // one after it dashes again.
        [Fact]
        public void DashMovesAlongItsCurveThenCoolsDown()
        {
            StartInStage();
            float start = PlayerPosition.x;
            GameWorld.Press("<Keyboard>/leftShift", 1);
            Assert.Equal(Dash, Player.CurrentStateType);
            Assert.True(Body.Collider2D.isTrigger);
            Assert.True(WaitFor(() => Body.CollisionType != PlayerCollisionType.Dash, 8));
            Assert.Equal(start + 5f, PlayerPosition.x, 0);
            Assert.NotNull(Object.FindObjectOfType<AlphaFade>());

            Assert.True(WaitFor(() => Player.CurrentAnimationHash == VelvaBex.Player.Animation.GetAnimationParameter.DashToIdle, 30));
            Assert.True(Hold("rightArrow", () => Player.CurrentStateType != Dash, 5));
            Assert.False(Body.Collider2D.isTrigger);
            GameWorld.Press("<Keyboard>/leftShift", 1);
            Assert.NotEqual(Dash, Player.CurrentStateType);
            Assert.True(WaitFor(() => Player.CurrentDashCoolTime < Time.time, 30));
            GameWorld.Press("<Keyboard>/leftShift", 1);
            Assert.Equal(Dash, Player.CurrentStateType);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Off the pillar onto the moving platform, the player enters the trigger over its lane, whose observer
        // starts it: after its wait it slides six to the wall, carrying the player standing on it. Off it again and
        // back into the trigger (a jump leaves it at the top), the player is caught between the returning platform
        // and the pillar: crushed, it dies.
        [Fact]
        public void MovingPlatformCarriesThenCrushesThePlayer()
        {
            StartInStage();
            PlatformController platform = Find<PlatformController>();
            OntoThePlatform();
            Assert.True(WaitFor(() => Player.CurrentStateType == Idle, 60));
            Assert.Equal(1f, PlayerPosition.y, 1);
            float onPlatform = PlayerPosition.x - platform.transform.position.x;
            Assert.True(WaitFor(() => platform.IsMoving, 60));
            Assert.True(WaitFor(() => !platform.IsMoving, 180));
            Assert.Equal(37.5f, platform.transform.position.x, 2);
            Assert.Equal(onPlatform, PlayerPosition.x - platform.transform.position.x, 1);

            Assert.True(Hold("leftArrow", () => Grounded && PlayerPosition.x < 34f, 120));
            HoldFor("space", 30);
            Assert.True(WaitFor(() => Player.Entity.IsDead, 300));
            Assert.Equal(30.4f, PlayerPosition.x, 1);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The platform's observer answers only its kind of notice (Default): another kind leaves the platform where it
        // is. A notice while it moves turns it back, to stop where it came from.
        [Fact]
        public void PlatformObserverTakesItsKindOfNoticeAndANoticeTurnsItBack()
        {
            StartInStage();
            PlatformController platform = Find<PlatformController>();
            Trigger notifier = Scenes.CurrentSceneRoot.transform.Find("MovingPlatformTrigger").GetComponent<Trigger>();
            notifier.NotifyObservers(ObserverType.PlayerMoneyUI);
            GameWorld.Run(60);
            Assert.Equal(31.5f, platform.transform.position.x);

            notifier.NotifyObservers();
            Assert.True(WaitFor(() => platform.transform.position.x > 33f, 120));
            notifier.NotifyObservers();
            Assert.True(WaitFor(() => !platform.IsMoving, 120));
            Assert.Equal(31.5f, platform.transform.position.x, 2);

            // Started again, it sets off from where it stopped (no jump to the far end); two notices mid-run turn it
            // back and out again, to stop at the wall, with no error.
            notifier.NotifyObservers();
            Assert.True(WaitFor(() => platform.IsMoving, 60));
            Assert.InRange(platform.transform.position.x, 31.5f, 31.6f);
            Assert.True(WaitFor(() => platform.transform.position.x > 33f, 120));
            notifier.NotifyObservers();
            notifier.NotifyObservers();
            Assert.True(WaitFor(() => !platform.IsMoving, 180));
            Assert.Equal(37.5f, platform.transform.position.x, 2);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // Saved at its far end (x = 37.5), the platform loads there, on its way back: started again, it returns.
        [Fact]
        public void PlatformSavedAtItsFarEndLoadsThere()
        {
            StartInStage();
            Scenes.CurrentSceneRoot.transform.Find("MovingPlatformTrigger").GetComponent<Trigger>().NotifyObservers();
            Assert.True(WaitFor(() => Find<PlatformController>().IsMoving, 60));
            Assert.True(WaitFor(() => !Find<PlatformController>().IsMoving, 180));
            Game.DataManager.SaveInGameData();
            Game.MainMenu2MoveScene(0);
            Assert.True(WaitFor(() => InScene(SceneList.MovementPlay) && Game.PlayMode == PlayMode.GameMode));
            PlatformController platform = Find<PlatformController>();
            Assert.Equal(37.5f, platform.transform.position.x, 2);
            platform.MovePlatform();
            Assert.True(WaitFor(() => platform.transform.position.x < 31.6f, 180));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // TimeManager.SetTimeScale(0.5) reaches the player, a subscribed time object: running, it covers half
        // the ground a frame. The hit-stop (StartFrameStop) holds it still for its fixed steps of real time (6 x
        // 0.02 s), then it runs at full speed again.
        [Fact]
        public void TimeScaleSlowsAndHitStopHoldsThePlayer()
        {
            StartInStage();
            GameWorld.Feed("<Keyboard>/rightArrow", "1");
            GameWorld.Run(15);
            Assert.Equal(0.6f, Travel(6), 2);
            Game.TimeManager.SetTimeScale(0.5f);
            Assert.Equal(0.5f, Player.Animator.speed);
            Assert.Equal(0.3f, Travel(6), 2);

            Game.TimeManager.SetTimeScale(1f);
            Player.StartFrameStop(6);
            Assert.Equal(0f, Travel(6));
            GameWorld.Run(2);
            Assert.Equal(0.6f, Travel(6), 2);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The new game turned the player off (main menu) and on again. Jumping from the pillar into the
        // platform's lane, the player starts it and is crushed at the wall; the scene restarts once, its handlers run
        // once (one HP reset), and the player stands at the spawn point, alive, with input unlocked.
        [Fact]
        public void AfterARestartThePlayerIsAtTheSpawnPointOnce()
        {
            StartInStage();
            EventCount hpResets = new EventCount(ModelEventType.HpChanged);
            GameWorld.Feed("<Keyboard>/rightArrow", "1");
            Assert.True(WaitFor(() => PlayerPosition.x > 24.5f, 600));
            HoldFor("space", 20);
            Assert.True(WaitFor(() => Grounded && PlayerPosition.y > 2f, 120));
            GameWorld.Feed("<Keyboard>/rightArrow", "0");
            Assert.True(WaitFor(() => Player.CurrentStateType == Idle, 60));
            GameWorld.Feed("<Keyboard>/rightArrow", "1");
            HoldFor("space", 20);
            Assert.True(WaitFor(() => Player.Entity.IsDead, 300));
            GameWorld.Feed("<Keyboard>/rightArrow", "0");
            Assert.True(WaitFor(() => Scenes.IsLoadingScene, 300));
            Player.PlayerRunTimeData.Attach(hpResets);
            Assert.True(WaitFor(() => !Scenes.IsLoadingScene && Player.CurrentStateType == Idle, 600));
            Assert.Equal(1, hpResets.Count);
            Assert.Equal(0f, PlayerPosition.x, 1);
            Assert.Equal(0f, PlayerPosition.y, 1);
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < -1f, 60));
        }

        // Counts the model events of one type that a model raises to it.
        private sealed class EventCount : IPresenter
        {
            private readonly ModelEventType type;
            public int Count;

            public EventCount(ModelEventType type)
            {
                this.type = type;
            }

            public void AddView<T>(T view) where T : IView { }
            public void RemoveView<T>(T view) where T : IView { }
            public void AddModel<T>(T model) where T : IModel { }
            public void OnViewEvented<T>(T view, ViewEventType viewEventType) where T : IView { }

            public void OnModelEvented<T>(T model, ModelEventType modelEventType) where T : IModel
            {
                if (modelEventType == type)
                {
                    Count++;
                }
            }
        }

        // How far right the player gets in a number of frames.
        private static float Travel(int frames)
        {
            float x = PlayerPosition.x;
            GameWorld.Run(frames);
            return PlayerPosition.x - x;
        }

        // Passengers move by their own computed share of the platform's move: a player walking against the motion
        // keeps its own pace (6 a second) instead of being carried back.
        [Fact]
        public void WalkingAgainstTheMovingPlatformKeepsItsOwnPace()
        {
            StartInStage();
            PlatformController platform = Find<PlatformController>();
            OntoThePlatform();
            Assert.True(WaitFor(() => platform.IsMoving && Player.CurrentStateType == Idle, 60));
            GameWorld.Feed("<Keyboard>/leftArrow", "1");
            GameWorld.Run(8);
            float x = PlayerPosition.x;
            GameWorld.Run(5);
            Assert.Equal(-0.5f, PlayerPosition.x - x, 2);
            Assert.Equal(1f, PlayerPosition.y, 1);
        }
    }
}
