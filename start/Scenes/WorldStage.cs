// Stands in for SkyLand_07, a stage laid out in Unity's editor for the world objects. From the spawn point
// (x = 0) to the right: a machine door (x = 8, open) with the DoorContactTrigger behind it (x = 11, closes it
// once), a lever (x = 12) that opens and closes it, a save point (x = 14), a reward taken with the interact key
// (x = 18), an elevator's call point (x = 22) whose lift (x = 26) rises 6 once its door has closed, a shrine
// (x = 29) whose InputableTrigger notifies a RewardObserver once, a SceneTrigger (x = 32) whose interact moves to SkyLand_01 at x = -10; then the breakables: a door across the way (x = 36),
// a stamina box (x = 40) with a crate beside it (x = 41) that a hit knocks away, the fox's cage hanging at x = 44, an explosive barrel (x = 50.5), a fire extinguisher
// (x = 56), an ice machine (x = 62.5) with a sword man in its room (x = 66), and a second save point (x = 70).
// A gate (x = 68) opens once the sword man is dead. Near the spawn, an EventTrigger (x = -1.5) starts the
// waterfall's distance emitter (x = -6) and a steam vent (x = -2) puffs in time with its animation.
// To the left, the zones: music (x = -3), ambience (x = -5), reverb (x = -7), volume profile (x = -9), map
// name (x = -11), a shop stand (x = -13), a hidden wall (x = -15 to -17), the wind (x = -20), then a pit
// (x = -28 to -25) whose FallArea puts the player back at x = -23, and beyond it a second pit (x = -38 to -35)
// whose RePositionTrigger puts the player back on the ground it last stood on.
using System;
using System.Collections.Generic;
using System.Reflection;
using Start.Assets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using UnityEngine.Timeline;
using UnityEngine.Video;
using VelvaBex.SerializableDictionary;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class WorldStage
    {
        public const string Name = "SkyLand_07";
        public const string DoorId = "SkyLand_07_Door";

        public const string SwordManId = "SkyLand_07_SwordMan";
        public const string StageBgm = "event:/BGM/SkyLand";

        // The stage's sounds in the profile's Object table: half a second each, the machine's hum looping.
        public static void AddSounds(SFXSoundProfile profile)
        {
            foreach (string name in new[] { "DoorGearOpen", "DoorGearClose", "Lever", "ImugiGet", "Elevator", "DoorBreak",
                         "MetalDoorBreak", "MetalDoorHit", "IceMachineStart", "SoulParticle" })
            {
                profile.Object[name] = Sound.Event("event:/Object/" + name, 0.5f, "Distance_Volume");
            }
            profile.Object["IceMachineLoop"] = Sound.Event("event:/Object/IceMachineLoop", 0f, "Distance_Volume");
            profile.Object["WindBuffTrigger"] = Sound.Event("event:/Object/WindBuffTrigger", 0.5f, "Distance_Volume");
            profile.UI["ShowMapName"] = Sound.Event("event:/UI/ShowMapName", 0.5f);
        }

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(Name, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -60, -3, -39, -1);
            Stage.Block(ground, -35, -3, -29, -1);
            Stage.Block(ground, -25, -3, 120, -1);
            Stage.Block(ground, -38, -10, -26, -9);
            Stage.Block(ground, -62, -3, -61, 12);
            Stage.Block(ground, 121, -3, 122, 12);

            Door door = Door(root, 8f, true);
            DoorContactTrigger contact = Stage.Trigger<DoorContactTrigger>(root, "DoorContact", 11f, 1f, 1f, 4f);
            Wiring.Set(contact, "door", door);
            Wiring.Set(contact, "isOnce", true);
            Wiring.Set(contact, "collider", contact.GetComponent<BoxCollider2D>());
            InteractableTrigger lever = Lever(root, 12f, door);
            InteractiveSaveTrigger save = Stage.Trigger<InteractiveSaveTrigger>(root, "SavePoint", 14f, 1f, 1f, 2f);
            Wiring.Set(save, "spawnPoint", Wiring.Make("SaveSpawnPoint", save.transform, 0f, -0.95f).transform);
            Wiring.Set(save, "lookRight", true);

            InteractableObjectTrigger reward = Interaction(root, "Reward", 18f, 0);
            InteractableObjectTrigger elevator = Elevator(root, 22f, 26f);
            InputableTrigger shrine = Stage.Trigger<InputableTrigger>(root, "Shrine", 29f, 1f, 1f, 4f);
            Wiring.Set(shrine, "once", true);
            Wiring.Set(shrine, "ownerObject", shrine.gameObject);
            Wiring.Set(shrine, "spriteRenderer", shrine.gameObject.AddComponent<SpriteRenderer>());
            Wiring.Set(shrine, "interactiveInGameUI", Prompt(shrine.transform));
            Wiring.Set(shrine, "observers", new List<Observer> { shrine.gameObject.AddComponent<RewardObserver>() });
            SceneTrigger exit = Stage.Trigger<SceneTrigger>(root, "SceneTrigger", 32f, 1f, 2f, 4f);
            Wiring.Set(exit, "sceneReferenceData", SceneList.Data(SceneList.FirstPlay));
            Wiring.Set(exit, "spawnPoint", Wiring.Make("SkyLand_01_SpawnPoint", root, -10f, 0.05f).transform);
            Wiring.Set(exit, "interactiveInGameUI", Prompt(exit.transform));

            InteractiveDoor breakable = BreakableDoor(root, 36f);
            StaminaAddObjectInGame stamina = Hittable<StaminaAddObjectInGame>(root, "StaminaBox", 40f, 0.5f);
            stamina.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
            stamina.gameObject.SetActive(true);
            InteractiveObject crate = Wiring.Make("Crate", root, 41f, 0.05f, GameLayer.InteractiveObject).AddComponent<InteractiveObject>();
            Wiring.Set(crate, "interactableType", InteractableType.AffectedByAttack);
            crate.gameObject.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
            crate.gameObject.AddComponent<SimpleRigidbody2D>().Drag = 3f;
            FoxPrison fox = FoxPrison(root, 44f);
            ExplosiveBarrel barrel = Barrel(root, 50.5f);
            FireExtinguisher extinguisher = Extinguisher(root, 56f);
            ElectroBox box = Hittable<ElectroBox>(root, "ElectroBox", 62.5f, 0.5f);
            box.gameObject.AddComponent<BoxCollider2D>();
            Wiring.Set(box, "range", 6f);
            Wiring.Set(box, "waitingTime", 0.5f);
            Wiring.Set(box, "stunTime", 2f);
            Wiring.Set(box, "blinkIntervalMax", 0.2f);
            Wiring.Set(box, "blinkIntervalMin", 0.05f);
            Wiring.Set(box, "ani", Animated(box.gameObject, "ElectroBox", (null, "aircon_idle"), (null, "aircon_boom")));
            box.gameObject.SetActive(true);
            Enemy.EnemySwordMan swordMan = Stage.SwordMan(root, SwordManId, 66f, 0f);
            swordMan.DeadParticleName = PoolAssets.Debris;
            Gate(root, 68f, swordMan);
            InteractiveSaveTrigger lastSave = Stage.Trigger<InteractiveSaveTrigger>(root, "LastSavePoint", 70f, 1f, 1f, 2f);
            Wiring.Set(lastSave, "spawnPoint", Wiring.Make("SaveSpawnPoint", lastSave.transform, 0f, -0.95f).transform);

            List<Trigger> triggers = Zones(root);
            triggers.AddRange(new Trigger[] { contact, save, reward, elevator, shrine, exit, lastSave });

            Wiring.Set(sequence, "triggers", triggers);
            Wiring.Set(sequence, "doors", new List<Door> { door });
            Wiring.Set(sequence, "entities", new List<InGameEntity> { lever, breakable, stamina, crate, fox, barrel, extinguisher, box });
            Wiring.Set(sequence, "enemyStateMachines", new List<EnemyInGameEntity> { swordMan.Entity });
        }

        // A machine door: the invisible blocker across the way (HardWall, so it is not climbed) and the machine
        // above it, whose hit collider turns HardWall while the door moves.
        internal static Door Door(Transform root, float x, bool open)
        {
            GameObject go = Wiring.Make("Door", root, x, 0f, GameLayer.Wall);
            Animator animator = Animated(go, "DoorMachine",
                ("Close", "Animation_DoorMachineClose"), ("Open", "Animation_DoorMachineOpen"));
            BoxCollider2D machine = Wiring.Make("Machine", go.transform, 0f, 5f).AddComponent<BoxCollider2D>();
            BoxCollider2D blocker = Wiring.Make("Blocker", go.transform, 0f, 0f, GameLayer.HardWall).AddComponent<BoxCollider2D>();
            blocker.size = new Vector2(1f, 5f);
            blocker.offset = new Vector2(0f, 2.5f);
            Door door = go.AddComponent<Door>();
            Wiring.Set(door, "id", DoorId);
            Wiring.Set(door, "isOpening", open);
            Wiring.Set(door, "animator", animator);
            Wiring.Set(door, "doorColliders", new List<Collider2D> { machine });
            Wiring.Set(door, "invisibleCollider", blocker);
            return door;
        }

        // A lever that every swing flips, notifying the door.
        private static InteractableTrigger Lever(Transform root, float x, Door door)
        {
            GameObject go = Wiring.Make("Lever", root, x, 0f, GameLayer.InteractiveObject);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.6f, 1.5f);
            box.offset = new Vector2(0f, 0.75f);
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = Animated(go, "Lever", (null, "OFF"), (null, "OFF->ON"), (null, "On->OFF"));
            InteractableTrigger lever = go.AddComponent<InteractableTrigger>();
            Wiring.Set(lever, "id", "SkyLand_07_Lever");
            Wiring.Set(lever, "interactableType", InteractableType.AffectedByAttack);
            Wiring.Set(lever, "observers", new List<Observer> { door });
            Wiring.Set(lever, "isOnce", false);
            Wiring.Set(lever, "coll", box);
            Wiring.Set(lever, "spriteRenderer", sprite);
            Wiring.Set(lever, "ani", animator);
            return lever;
        }

        // An interaction point of the given TriggerType (0 reward, 1 elevator): its circle animator, its prompt and
        // the item shown above it.
        private static InteractableObjectTrigger Interaction(Transform root, string name, float x, int type)
        {
            InteractableObjectTrigger point = Stage.Trigger<InteractableObjectTrigger>(root, name, x, 1f, 2f, 4f);
            Animator circle = Animated(point.gameObject, "InteractCircle", ("InteractUiOff", "Idle"), ("Interact", "Interact"), ("InteractUiOn", "On"));
            SpriteRenderer item = Wiring.Make("Item", point.transform, 0f, 1f).AddComponent<SpriteRenderer>();
            item.sprite = Profiles.Blank();
            Type triggerType = typeof(InteractableObjectTrigger).GetNestedType("TriggerType", BindingFlags.NonPublic);
            Wiring.Set(point, "triggerType", Enum.ToObject(triggerType, type));
            Wiring.Set(point, "interactiveInGameUI", Prompt(point.transform));
            Wiring.Set(point, "coll", point.GetComponent<BoxCollider2D>());
            Wiring.Set(point, "animator", circle);
            Wiring.Set(point, "defaultMaterial", new Material(Shader.Find("Sprites/Default")));
            point.objects = new List<SpriteRenderer> { item };
            return point;
        }

        // The interact prompt over a point, off until the player enters.
        private static InteractiveInGameUI Prompt(Transform point)
        {
            GameObject go = Wiring.Make("InteractUI", point, 0f, 3f);
            go.SetActive(false);
            Animator animator = Animated(go, "InteractUI", ("InteractUiOff", "Off"), ("InteractUiOn", "On"));
            InteractiveInGameUI prompt = go.AddComponent<InteractiveInGameUI>();
            Wiring.Set(prompt, "animator", animator);
            return prompt;
        }

        // An elevator's call point and its lift: a platform that rises 6 when notified, behind a door whose
        // blocker is on while it moves.
        private static InteractableObjectTrigger Elevator(Transform root, float x, float liftX)
        {
            InteractableObjectTrigger point = Interaction(root, "Elevator", x, 1);
            GameObject lift = Wiring.Make("Lift", root, liftX, 0.5f, GameLayer.Platform);
            lift.SetActive(false);
            BoxCollider2D floor = lift.AddComponent<BoxCollider2D>();
            floor.size = new Vector2(3f, 0.5f);
            ElevatorPlatform platform = lift.AddComponent<ElevatorPlatform>();
            Wiring.Set(platform, "collider2D", floor);
            platform.LocalWaypoints = new[] { Vector3.zero, new Vector3(0f, 6f, 0f) };
            platform.Speed = 4f;
            platform.IsStopped = true;
            platform.WaitTime = 0.5f;
            platform.PassengerMask = 1 << GameLayer.Player;
            lift.AddComponent<PlatformControllerObserver>().platformController = platform;
            lift.SetActive(true);

            GameObject door = Wiring.Make("LiftDoor", root, liftX - 2f, 0f, GameLayer.HardWall);
            BoxCollider2D blocker = door.AddComponent<BoxCollider2D>();
            blocker.size = new Vector2(0.5f, 4f);
            blocker.offset = new Vector2(0f, 2f);
            blocker.enabled = false;
            Animator doorAnimator = Animated(door, "LiftDoor", ("Open", "Open"), ("Close", "Close"));
            Wiring.Set(point, "elevators", new List<Observer> { lift.GetComponent<PlatformControllerObserver>() });
            Wiring.Set(point, "doorColliders", new List<BoxCollider2D> { blocker });
            Wiring.Set(point, "doorAnimator", doorAnimator);
            return point;
        }

        // A hittable stage object of type T on the InteractiveObject layer with its sprite, built off so that its
        // fields are set before it wakes; the caller adds its collider and turns it on.
        private static T Hittable<T>(Transform root, string name, float x, float y) where T : InteractiveObjectInGame
        {
            GameObject go = Wiring.Make(name, root, x, y, GameLayer.InteractiveObject);
            go.SetActive(false);
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            T entity = go.AddComponent<T>();
            Wiring.Set(entity, "id", root.name + "_" + name);
            Wiring.Set(entity, "interactableType", InteractableType.AffectedByAttack);
            if (typeof(T).GetField("spriteRenderer", BindingFlags.Instance | BindingFlags.NonPublic) != null)
            {
                Wiring.Set(entity, "spriteRenderer", sprite);
            }
            return entity;
        }

        // A door of two pieces on the InteractiveWall layer across the way, broken by one swing; its pieces fly.
        private static InteractiveDoor BreakableDoor(Transform root, float x)
        {
            InteractiveDoor door = Hittable<InteractiveDoor>(root, "BreakableDoor", x, 0f);
            InteractiveDoorParticle[] pieces = new InteractiveDoorParticle[2];
            for (int i = 0; i < pieces.Length; i++)
            {
                GameObject piece = Wiring.Make("Piece" + i, door.transform, 0f, 1f + 2f * i, GameLayer.InteractiveWall);
                piece.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 2f);
                Rigidbody2D body = piece.AddComponent<Rigidbody2D>();
                body.bodyType = RigidbodyType2D.Kinematic;
                SpriteRenderer sprite = piece.AddComponent<SpriteRenderer>();
                sprite.sprite = Profiles.Blank();
                pieces[i] = new InteractiveDoorParticle { rigidbody = body, spriteRenderer = sprite, gameObject = piece };
            }
            Wiring.Set(door, "MaxHealth", 10f);
            Wiring.Set(door, "interactiveDoorParticles", pieces);
            door.gameObject.SetActive(true);
            return door;
        }

        // The fox's cage hanging by two hinges (cage to chain, chain to the ceiling), its 300 health as the class
        // says; the fox and the falling prison are drawn apart, pinned to the cage.
        private static FoxPrison FoxPrison(Transform root, float x)
        {
            Rigidbody2D ceiling = Wiring.Make("FoxCeiling", root, x, 7f).AddComponent<Rigidbody2D>();
            ceiling.bodyType = RigidbodyType2D.Static;
            GameObject chain = Wiring.Make("FoxChain", root, x, 5f);
            Rigidbody2D chainBody = chain.AddComponent<Rigidbody2D>();
            chainBody.drag = 0.5f;
            chain.AddComponent<HingeJoint2D>().connectedBody = ceiling;

            FoxPrison prison = Hittable<FoxPrison>(root, "FoxPrison", x, 2f);
            BoxCollider2D box = prison.gameObject.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1.2f, 1.6f);
            prison.gameObject.AddComponent<Rigidbody2D>();
            GameObject fox = Wiring.Make("Fox", root, x, 2f);
            SpriteRenderer foxSprite = fox.AddComponent<SpriteRenderer>();
            foxSprite.sprite = Profiles.Blank();
            GameObject cage = Wiring.Make("Prison", root, x, 2f);
            SpriteRenderer cageSprite = cage.AddComponent<SpriteRenderer>();
            cageSprite.sprite = Profiles.Blank();
            Rigidbody2D cageBody = cage.AddComponent<Rigidbody2D>();
            cageBody.bodyType = RigidbodyType2D.Kinematic;
            Wiring.Set(prison, "velocityAmount", 4f);
            Wiring.Set(prison, "fox", fox);
            Wiring.Set(prison, "foxSpriteRenderer", foxSprite);
            Wiring.Set(prison, "prison", cage);
            Wiring.Set(prison, "prisonSpriteRenderer", cageSprite);
            Wiring.Set(prison, "prisonRigidbody", cageBody);
            Wiring.Set(prison, "hinge", prison.gameObject.AddComponent<HingeJoint2D>());
            Wiring.Set(prison, "rigi", chainBody);
            prison.gameObject.SetActive(true);
            return prison;
        }

        // A barrel on the floor: a second after the first hit it bursts, hurting in its box and lighting a fire on
        // each free floor cell within 3 for 3 seconds; fire burns whoever stays in it.
        private static ExplosiveBarrel Barrel(Transform root, float x)
        {
            ExplosiveBarrel barrel = Hittable<ExplosiveBarrel>(root, "ExplosiveBarrel", x, 0.5f);
            barrel.gameObject.AddComponent<BoxCollider2D>();
            BoxCollider2D area = Burning(Wiring.Make("DamageArea", barrel.transform));
            Wiring.Set(barrel, "range", 3);
            Wiring.Set(barrel, "waitingTime", 1f);
            Wiring.Set(barrel, "fireTime", 3f);
            Wiring.Set(barrel, "blinkIntervalMax", 0.2f);
            Wiring.Set(barrel, "blinkIntervalMin", 0.05f);
            Wiring.Set(barrel, "damageArea", area);
            Wiring.Set(barrel, "effect", Engine.BuildAsset(() => Burning(new GameObject("Fire")).gameObject));
            barrel.gameObject.SetActive(true);
            return barrel;
        }

        // A cell-sized trigger whose Fire burns the player by 1 and an enemy by 1 every half second.
        private static BoxCollider2D Burning(GameObject go)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            Fire fire = go.AddComponent<Fire>();
            Wiring.Set(fire, "damageTime", 0.5f);
            Wiring.Set(fire, "enemyDamage", 1f);
            Wiring.Set(fire, "playerDamage", 1);
            return box;
        }

        // A fire extinguisher: half a second after the first hit its fog (radius 3) hides the player for 3 seconds.
        private static FireExtinguisher Extinguisher(Transform root, float x)
        {
            FireExtinguisher extinguisher = Hittable<FireExtinguisher>(root, "FireExtinguisher", x, 0.75f);
            CapsuleCollider2D body = extinguisher.gameObject.AddComponent<CapsuleCollider2D>();
            CircleCollider2D fog = extinguisher.gameObject.AddComponent<CircleCollider2D>();
            fog.isTrigger = true;
            extinguisher.radius = 3f;
            extinguisher.minDistance = 1f;
            Wiring.Set(extinguisher, "fogTime", 3f);
            Wiring.Set(extinguisher, "waitingTime", 0.5f);
            Wiring.Set(extinguisher, "blinkIntervalMax", 0.2f);
            Wiring.Set(extinguisher, "blinkIntervalMin", 0.05f);
            Wiring.Set(extinguisher, "circleCollider", fog);
            Wiring.Set(extinguisher, "capsuleCollider", body);
            Wiring.Set(extinguisher, "canHitPlayer", true);
            Wiring.Set(extinguisher, "fog", Engine.BuildAsset(() =>
            {
                GameObject cloud = new GameObject("Fog");
                cloud.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
                cloud.AddComponent<Fog>();
                return cloud;
            }));
            extinguisher.gameObject.SetActive(true);
            return extinguisher;
        }

        // The zones left of the spawn point; the triggers among them are returned for the sequence.
        private static List<Trigger> Zones(Transform root)
        {
            BGMParameterTrigger music = Stage.Trigger<BGMParameterTrigger>(root, "MusicZone", -3f, 1f, 1f, 4f);
            music.Emitter = Sound.Event(StageBgm, 0f, "Stage");
            music.parameters["Stage"] = 2f;
            AmbientParameterTrigger ambience = Stage.Trigger<AmbientParameterTrigger>(root, "AmbienceZone", -5f, 1f, 1f, 4f);
            ambience.parameters["Ambient_Wind"] = 1f;
            ReverbParameterTrigger reverb = Stage.Trigger<ReverbParameterTrigger>(root, "ReverbZone", -7f, 1f, 1f, 4f);
            Wiring.Set(reverb, "parameters", new SerializableDictionary<string, float> { { "Reverb_Cave", 1f } });
            VolumeTrigger volume = Stage.Trigger<VolumeTrigger>(root, "VolumeZone", -9f, 1f, 1f, 4f);
            volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.profile.name = "CaveProfile";
            volume.changeTime = 0.5f;
            ShowMapNameTrigger mapName = Stage.Trigger<ShowMapNameTrigger>(root, "MapNameZone", -11f, 1f, 1f, 4f);
            Wiring.Set(mapName, "mapName", "UI_SkyLand_07");
            Wiring.Set(mapName, "waitingTime", 0.5f);
            ShopStand(root, -13f);
            HiddenWall(root, -16f);
            MoveSpeedChangeTrigger wind = Stage.Trigger<MoveSpeedChangeTrigger>(root, "WindZone", -20f, 1f, 1f, 4f);
            Wiring.Set(wind, "addStaminaAmount", 30f);
            Animator windAnimator = Animated(wind.gameObject, "Wind", ("Off", "Idle"), ("On", "Ready"), (null, "Blow"));
            windAnimator.runtimeAnimatorController.AddTransition("Ready", "Blow").HasExitTime = true;
            Wiring.Set(wind, "animator", windAnimator);

            GameObject fall = Wiring.Make("FallArea", root, -26.5f, -5f);
            Trap(fall, 3f).AddComponent<FallArea>();
            Wiring.Set(fall.GetComponent<FallArea>(), "spawnPoint", Wiring.Make("FallSpawnPoint", root, -23f, 0.05f).transform);
            Wiring.Set(fall.GetComponent<FallArea>(), "FallDamage", 1);
            Trap(Wiring.Make("RePositionArea", root, -36.5f, -5f), 3f).AddComponent<RePositionTrigger>();
            EventTrigger start = Stage.Trigger<EventTrigger>(root, "WaterfallStart", -1.5f, 1f, 1f, 4f);
            DistanceSoundEmitter waterfall = Wiring.Make("Waterfall", root, -6f, 1f).AddComponent<DistanceSoundEmitter>();
            waterfall.EventReference = Sound.Event("event:/Object/Waterfall", 0f, "Distance_Volume");
            waterfall.maxDistance = 10f;
            start.OnEnterEvent = new UnityEvent();
            start.OnEnterEvent.AddListener(waterfall.Play);
            GameObject vent = Wiring.Make("SteamVent", root, -2f, 0f);
            AmbientSfxPlayer puff = vent.AddComponent<AmbientSfxPlayer>();
            Wiring.Set(puff, "animator", Animated(vent, "Vent", (null, "Puff")));
            Wiring.Set(puff, "aniName", "Vent_Puff");
            Wiring.Set(puff, "index", new List<float> { 2f });
            Wiring.Set(puff, "eventInstance", Sound.Event("event:/Object/SteamPuff", 0.2f, "Distance_Volume"));
            return new List<Trigger> { music, ambience, reverb, volume, mapName, wind, start };
        }

        // A trigger box width wide at go, returned for its component.
        private static GameObject Trap(GameObject go, float width)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, 1f);
            return go;
        }

        // A shop stand shown while the player is in front of it: the product's video, name and description.
        private static void ShopStand(Transform root, float x)
        {
            GameObject zone = Trap(Wiring.Make("ShopStandZone", root, x, 1f), 2f);
            zone.GetComponent<BoxCollider2D>().size = new Vector2(2f, 4f);
            GameObject go = Wiring.Make("ShopStand", zone.transform, 0f, 2f);
            go.SetActive(false);
            ShopStand stand = go.AddComponent<ShopStand>();
            stand.videoPlayer = go.AddComponent<VideoPlayer>();
            stand.productName = Ui.Label(go.transform, "ProductName", null);
            stand.description = Ui.Label(go.transform, "Description", null);
            ShopStandProfile profile = ScriptableObject.CreateInstance<ShopStandProfile>();
            profile.productInfo = new SerializableDictionary<ProductInfo.Product, ProductInfo>
            {
                { ProductInfo.Product.A, new ProductInfo { name = "Wind Charm", description = "Runs faster in the wind.", videoClip = new VideoClip() } }
            };
            Wiring.Set(stand, "profile", profile);
            zone.AddComponent<ShopStandTrigger>().ShopStand = go;
        }

        // A wall of tiles the player walks through, faded out while the player is in it.
        private static void HiddenWall(Transform root, float x)
        {
            GameObject go = Trap(Wiring.Make("HiddenWall", root, x, 2f), 3f);
            go.GetComponent<BoxCollider2D>().size = new Vector2(3f, 4f);
            go.AddComponent<Tilemap>();
            go.AddComponent<HiddenWallTileMap>();
        }

        // A gate across the way, played open (a timeline) once every enemy it waits for is dead.
        private static void Gate(Transform root, float x, Enemy.EnemySwordMan enemy)
        {
            GameObject go = Wiring.Make("Gate", root, x, 0f);
            go.SetActive(false);
            Gate gate = go.AddComponent<Gate>();
            gate.enemies = new Enemy.StateMachine.EnemyStateMachine[] { enemy };
            gate.timeline = go.AddComponent<PlayableDirector>();
            gate.OpenTimeline = ScriptableObject.CreateInstance<TimelineAsset>();
            gate.OpenTimeline.name = "GateOpen";
            gate.CloseTImeline = ScriptableObject.CreateInstance<TimelineAsset>();
            go.SetActive(true);
        }

        // An animator on go of half-second states, the first the default; a state with a trigger is entered from
        // any state when it is set.
        private static Animator Animated(GameObject go, string name, params (string trigger, string state)[] states)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.name = name;
            foreach ((string trigger, string state) in states)
            {
                controller.AddState(state, name + "_" + state, 0.5f);
                if (trigger != null)
                {
                    controller.AddAnyStateTransition(state).When(trigger).CanTransitionToSelf = false;
                }
            }
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }
    }
}
