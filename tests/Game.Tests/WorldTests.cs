// Issue 12, the world: the save point (SkyLand_01), and the doors, interaction points, breakables and zones of
// SkyLand_07.
using System.Collections.Generic;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        private const string World = WorldStage.Name;

        // save_point.txt: the save point at x = 8 writes the scene, its spawn point, facing right and every
        // registered object's data; loaded from the title, the player is back there facing right (though it
        // turned left before leaving) and the used save point is off.
        [Fact]
        public void SavePointSavesAndTheLoadComesBackThere()
        {
            GameWorld.Start();
            GameWorld.Play(Script("save_point"), 200);

            OutGameData save = Saved(0);
            Assert.Equal(FirstPlay, save.CurrentSceneName);
            Assert.Equal(8f, save.SpawnPoint.x, 1);
            Assert.Equal(1, save.PlayerDirectionX);
            Dictionary<string, object> objects = ES3.Load<Dictionary<string, object>>("InGameData", "GameSaveData0");
            Assert.Equal(false, objects["SkyLand_01_SavePoint_IsActive"]);
            Assert.Contains("Player_RunTimeData", objects.Keys);
            Assert.Contains("SkyLand_01_SwordMan_IsDead", objects.Keys);

            Assert.True(InScene(FirstPlay));
            Assert.Equal(8f, PlayerPosition.x, 1);
            Assert.Equal(1, Game.PlayerStateMachine.GetFaceDirection());
            Assert.Null(Find<InteractiveSaveTrigger>());
        }
    
        // doors.txt: the open door (x = 8) closes when the DoorContactTrigger behind it is entered, blocks the way
        // back, its machine HardWall while it moves and Wall once closed, and opens to the lever's hit. Loaded from the
        // title, it is closed as the save point (x = 14) saved it, and the once-only trigger stays off.
        [Fact]
        public void DoorClosesBlocksOpensToTheLeverAndLoadsAsSaved()
        {
            List<GameWorld.InputEvent> script = Script("doors");
            GameWorld.Start(World);
            PlayUntil(script, 400);
            Assert.True(WaitFor(() => Blocker().enabled, 50));
            Assert.Equal(GameLayer.HardWall, Machine().layer);
            Assert.False(Find<DoorContactTrigger>().GetComponent<BoxCollider2D>().enabled);

            PlayUntil(script, 600);
            Assert.InRange(PlayerPosition.x, 8.5f, 9.5f);
            Assert.Equal(GameLayer.Wall, Machine().layer);
            PlayUntil(script, 800);
            Assert.False(Blocker().enabled);
            Assert.True(PlayerPosition.x < 5f);

            PlayUntil(script, 1200);
            Assert.True(InScene(World));
            Assert.Equal(14f, PlayerPosition.x, 1);
            Assert.True(Blocker().enabled);
            Assert.False(Find<DoorContactTrigger>().GetComponent<BoxCollider2D>().enabled);
        }

        // interact.txt: the interact key takes the reward (counted and saved, its item gone), runs the elevator (its
        // door closes, the lift rises 6, the door opens) and, at the SceneTrigger, moves to SkyLand_01.
        [Fact]
        public void InteractTakesTheRewardRunsTheElevatorAndMovesScene()
        {
            List<GameWorld.InputEvent> script = Script("interact");
            GameWorld.Start(World);
            PlayUntil(script, 640);
            Assert.Equal(1, Game.DataManager.OutGameData.Reward);
            Assert.Equal(1, Saved(0).Reward);
            Assert.False(Part<InteractableObjectTrigger>("Reward").objects[0].gameObject.activeSelf);
            Dictionary<string, object> objects = ES3.Load<Dictionary<string, object>>("InGameData", "GameSaveData0");
            Assert.Equal(false, objects["SkyLand_07_Reward_IsObjectActive"]);

            PlayUntil(script, 760);
            Assert.True(LiftDoor().enabled);
            PlayUntil(script, 900);
            Assert.Equal(6.5f, Find<ElevatorPlatform>().transform.position.y, 2);
            Assert.False(LiftDoor().enabled);

            PlayUntil(script, 1120);
            Assert.True(InScene(FirstPlay));
        }

        // Loaded again after the reward was taken, the point offers nothing: no prompt, no second reward.
        [Fact]
        public void TakenRewardIsNotGivenTwice()
        {
            GameWorld.Start(World);
            PlayUntil(Script("interact"), 640);
            Game.MainMenu2MoveScene(0);
            Assert.True(WaitFor(() => InScene(World) && Game.IsGameMode()));
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < 18f));
            Keys("f");
            GameWorld.Run(120);
            Assert.Equal(1, Game.DataManager.OutGameData.Reward);
            Assert.Null(Game.PlayerStateMachine.InAreaTrigger);
            Assert.False(Part<InteractableObjectTrigger>("Reward").objects[0].gameObject.activeSelf);
        }

        // Shurikens out when the elevator is called are destroyed (each leaving the player's list as it goes),
        // and the elevator still runs.
        [Fact]
        public void ElevatorCalledWithShurikensOutDestroysThemAndRuns()
        {
            GameWorld.Start(World);
            PlayUntil(Script("interact"), 716);
            PlayerStateMachine player = Game.PlayerStateMachine;
            player.CreateShuriken(0f);
            player.CreateShuriken(0f);
            player.InAreaTrigger.NotifyObservers();
            Assert.Empty(player.ThrowingShurikens);
            Assert.True(WaitFor(() => Find<ElevatorPlatform>().transform.position.y > 6f, 200));
        }

        private static BoxCollider2D LiftDoor()
        {
            return Part<BoxCollider2D>("LiftDoor");
        }

        // The component T of the current stage's object of that name.
        private static T Part<T>(string name) where T : Component
        {
            return Scenes.CurrentSceneRoot.transform.Find(name).GetComponent<T>();
        }

        private static GameObject Machine()
        {
            return Find<Door>().transform.Find("Machine").gameObject;
        }

        private static BoxCollider2D Blocker()
        {
            return Find<Door>().transform.Find("Blocker").GetComponent<BoxCollider2D>();
        }

        // Plays the script's events after the current frame up to the given one, and runs until that frame.
        private static void PlayUntil(List<GameWorld.InputEvent> script, int frame)
        {
            List<GameWorld.InputEvent> part = script.Where(e => e.Frame > Engine.Frame && e.Frame <= frame).ToList();
            GameWorld.Play(part, frame - (part.Count > 0 ? part[part.Count - 1].Frame : 0));
        }
    }
}
