// The world: the save point (SkyLand_01), and the doors, interaction points, breakables and zones of
// SkyLand_07.
using System.Collections.Generic;
using System.Linq;
using FMODUnity.StandIn;
using Start;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using Xunit;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Game.Tests
{
    public class WorldTests : WorldTest
    {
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
        // door closes, the lift rises 6, the door opens), gives the shrine's reward once and, at the SceneTrigger,
        // moves to SkyLand_01, the player at the trigger's spawn point (x = -10), not at the save point's place.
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

            PlayUntil(script, 1010);
            Assert.Equal(2, Saved(0).Reward);
            Assert.False(Part<BoxCollider2D>("Shrine").enabled);
            PlayUntil(script, 1150);
            Assert.True(InScene(FirstPlay));
            Assert.Equal(-10f, PlayerPosition.x, 1);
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

        // breakables.txt: one swing each breaks the door (its pieces fly), takes the stamina box's gift and knocks
        // the crate beside it away (it lands on the floor again), swings the fox's cage (10 of its 300 health) and
        // drops charge points, starts the barrel, whose burst lights one fire on each of the 5 free floor cells,
        // starts the extinguisher, whose fog hides the player, and starts the ice machine, which stuns the sword
        // man in its room. Loaded after the next save point, the door is broken.
        [Fact]
        public void BreakablesBreakAndTheDoorStaysBroken()
        {
            List<GameWorld.InputEvent> script = Script("breakables");
            GameWorld.Start(World);
            PlayUntil(script, 700);
            InteractiveDoor door = Part<InteractiveDoor>("BreakableDoor");
            Assert.True(door.IsDead);
            Assert.Equal(RigidbodyType2D.Dynamic, door.GetComponentInChildren<Rigidbody2D>().bodyType);

            PlayerRunTimeData data = Game.PlayerStateMachine.PlayerRunTimeData;
            data.MaxStamina = 1000f;
            data.Stamina = 0f;
            PlayUntil(script, 860);
            Assert.InRange(data.Stamina, 100f, 150f);
            Assert.True(Part<Transform>("Crate").position.x > 42f);

            PlayUntil(script, 960);
            Assert.InRange(Part<Transform>("Crate").position.y, 0f, 0.3f);
            Assert.Equal(290f, Part<FoxPrison>("FoxPrison").Health);
            Assert.NotEqual(44f, Part<Transform>("FoxChain").position.x, 1);
            Assert.NotNull(Find<ShurikenChargePoint>());

            PlayUntil(script, 1200);
            Assert.Equal(5, Scenes.CurrentSceneRoot.gameObject.scene.GetRootGameObjects().Count(g => g.name.StartsWith("Fire")));
            PlayUntil(script, 1600);
            Assert.True(Game.PlayerStateMachine.isInFog);
            PlayUntil(script, 1860);
            Assert.True(Find<Enemy.EnemySwordMan>().AddHitTime > 0f);

            PlayUntil(script, 2400);
            Assert.Equal(70f, PlayerPosition.x, 1);
            Assert.True(Part<InteractiveDoor>("BreakableDoor").IsDead);
            Assert.False(Part<Transform>("BreakableDoor/Piece0").gameObject.activeSelf);
        }

        // zones.txt: walking left, the zones set the music, ambience and reverb parameters, switch the volume
        // profile, save the map name and show it, show the shop stand while in front of it, fade the hidden wall while inside
        // and buff the speed for the wind's 5 seconds; the FallArea hurts and puts the player back at x = -23, the
        // RePositionTrigger back on the ground last stood on (x = -35).
        [Fact]
        public void ZonesSetTheirEffects()
        {
            List<GameWorld.InputEvent> script = Script("zones");
            GameWorld.Start(World);
            PlayUntil(script, 440);
            Assert.True(Part<Transform>("ShopStandZone/ShopStand").gameObject.activeSelf);
            Assert.Equal("Wind Charm", Part<ShopStand>("ShopStandZone/ShopStand").productName.text);
            PlayUntil(script, 470);
            Assert.False(Part<Transform>("ShopStandZone/ShopStand").gameObject.activeSelf);
            Assert.True(Part<UnityEngine.Tilemaps.Tilemap>("HiddenWall").color.a < 0.5f);
            PlayUntil(script, 520);
            Assert.Equal(1f, Part<UnityEngine.Tilemaps.Tilemap>("HiddenWall").color.a);
            Assert.Equal(1, Game.PlayerStateMachine.Entity.BuffInfo.MoveSpeedLevel);
            Assert.Equal("Sky Land: Waterfall", ((TMPro.TMP_Text)Wiring.Get(Find<MapInfoItem>(), "textTMP")).text);

            PlayUntil(script, 620);
            Assert.Equal(-23f, PlayerPosition.x, 1);
            Assert.Equal(2, Game.PlayerStateMachine.PlayerRunTimeData.PlayerHp);
            PlayUntil(script, 850);
            Assert.Equal(-35f, PlayerPosition.x, 0);
            Assert.Equal(0f, PlayerPosition.y, 1);
            Assert.Equal(0, Game.PlayerStateMachine.Entity.BuffInfo.MoveSpeedLevel);

            BGMManager bgm = BGMManager.Instance;
            Assert.Equal(2f, Parameter(bgm.CurrentBGM, "Stage"));
            Assert.Equal(1f, Parameter((FMOD.Studio.EventInstance)Wiring.Get(bgm, "Ambient"), "Ambient_Wind"));
            Assert.Equal(1f, Parameter((FMOD.Studio.EventInstance)Wiring.Get(bgm, "Reverb"), "Reverb_Cave"));
            Assert.Equal("CaveProfile", VolumeManager.Instance.GlobalVolume.profile.name);
            Assert.Equal("UI_SkyLand_07", Saved(0).SaveTriggerName);
        }

        private static float Parameter(FMOD.Studio.EventInstance instance, string name)
        {
            instance.getParameterByName(name, out float value);
            return value;
        }

        // A door that a common attack only shakes: it keeps its health for a swing, breaks to a strong attack, and
        // the shuriken stuck in it goes with it.
        [Fact]
        public void BreakableDoorTakesOnlyItsHitTypesAndDropsItsShuriken()
        {
            GameWorld.Start(World);
            PlayUntil(Script("breakables"), 670);
            InteractiveDoor door = Part<InteractiveDoor>("BreakableDoor");
            Wiring.Set(door, "interactableType", InteractableType.AffectedByAttack | InteractableType.AffectedByStrongAttack);
            Game.PlayerStateMachine.PlayerRunTimeData.CanThrowShuriken = true;
            GameWorld.Press("<Mouse>/rightButton");
            Assert.True(WaitFor(() => door.shuriken != null, 30));
            ShurikenObject shuriken = door.shuriken;

            door.RequestDamage(Hit(AttackType.CommonAttack));
            Assert.False(door.IsDead);
            Assert.True(shuriken != null);
            door.RequestDamage(Hit(AttackType.StrongAttack));
            Assert.True(door.IsDead);
            Assert.True(WaitFor(() => shuriken == null, 60));
        }

        // The fox's cage opens only at 0 health: the killing hit breaks its hinge, the prison falls away from the
        // player and the fox is gone.
        [Fact]
        public void FoxPrisonOpensAtZeroHealth()
        {
            StartInWorld();
            FoxPrison prison = Part<FoxPrison>("FoxPrison");
            prison.RequestDamage(Hit(AttackType.CommonAttack, 290f));
            GameWorld.Run(2);
            Assert.Equal(RigidbodyType2D.Kinematic, Part<Rigidbody2D>("Prison").bodyType);
            prison.RequestDamage(Hit(AttackType.CommonAttack));
            GameWorld.Run(2);
            Assert.Equal(RigidbodyType2D.Dynamic, Part<Rigidbody2D>("Prison").bodyType);
            Assert.True(prison.GetComponent<HingeJoint2D>() == null);
            Assert.True(Part<Rigidbody2D>("Prison").velocity.x > 0f);
            Assert.False(Part<Transform>("Fox").gameObject.activeSelf);
        }

        // Standing in the barrel's blast burns the player; the ice machine, switched off before the player came
        // near, never starts its hum.
        [Fact]
        public void FireBurnsWhoStaysAndAnIceMachineSwitchedOffStaysSilent()
        {
            StartInWorld();
            Part<ElectroBox>("ElectroBox").enabled = false;
            List<GameWorld.InputEvent> script = Script("breakables");
            PlayUntil(script.Where(e => e.Frame < 1110).ToList(), 1400);
            Assert.True(Game.PlayerStateMachine.PlayerRunTimeData.PlayerHp < 3);
            Assert.Equal(0, FmodBank.PlayingCount("event:/Object/IceMachineLoop"));
        }

        // The gate waits for its sword man: killed, the gate plays its open timeline.
        [Fact]
        public void GateOpensWhenItsEnemyDies()
        {
            StartInWorld();
            PlayableDirector gate = Part<PlayableDirector>("Gate");
            Assert.NotEqual(PlayState.Playing, gate.state);
            Part<Enemy.EnemySwordMan>("SwordMan").Entity.Kill();
            Assert.Equal(PlayState.Playing, gate.state);
            Assert.Equal("GateOpen", gate.playableAsset.name);
        }

        private static DamageInfo Hit(AttackType type, float amount = 10f)
        {
            return new DamageInfo { Amount = amount, Source = Game.PlayerStateMachine.Entity, AttackType = type, KnockbackInfo = new KnockbackInfo { DirectionX = 1f } };
        }

        private static BoxCollider2D LiftDoor()
        {
            return Part<BoxCollider2D>("LiftDoor");
        }

        private static GameObject Machine()
        {
            return Find<Door>().transform.Find("Machine").gameObject;
        }

        private static BoxCollider2D Blocker()
        {
            return Find<Door>().transform.Find("Blocker").GetComponent<BoxCollider2D>();
        }
    }
}
