// Stands in for SkyLand_07, a stage laid out in Unity's editor for the world objects: from the spawn point
// (x = 0) to the right a machine door (x = 8, open) with the DoorContactTrigger behind it (x = 11, closes it
// once), a lever (x = 12) that opens and closes it, a save point (x = 14), a reward taken with the interact key
// (x = 18), an elevator's call point (x = 22) whose lift (x = 26) rises 6 once its door has closed, and a
// SceneTrigger (x = 32) whose interact moves to SkyLand_01.
using System;
using System.Collections.Generic;
using System.Reflection;
using Start.Assets;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class WorldStage
    {
        public const string Name = "SkyLand_07";
        public const string DoorId = "SkyLand_07_Door";

        // The stage's sounds in the profile's Object table.
        public static readonly string[] ObjectSounds = { "DoorGearOpen", "DoorGearClose", "Lever", "ImugiGet", "Elevator" };

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(Name, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -60, -3, 120, -1);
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
            SceneTrigger exit = Stage.Trigger<SceneTrigger>(root, "SceneTrigger", 32f, 1f, 2f, 4f);
            Wiring.Set(exit, "sceneReferenceData", SceneList.Data(SceneList.FirstPlay));
            Wiring.Set(exit, "spawnPoint", exit.transform);
            Wiring.Set(exit, "interactiveInGameUI", Prompt(exit.transform));

            Wiring.Set(sequence, "triggers", new List<Trigger> { contact, save, reward, elevator, exit });
            Wiring.Set(sequence, "doors", new List<Door> { door });
            Wiring.Set(sequence, "entities", new List<InGameEntity> { lever });
        }

        // A machine door: the invisible blocker across the way (HardWall, so it is not climbed) and the machine
        // above it, whose hit collider turns HardWall while the door moves.
        internal static Door Door(Transform root, float x, bool open)
        {
            GameObject go = Wiring.Make("Door", root, x, 0f, GameLayer.Wall);
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Machine("DoorMachine",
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
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Machine("Lever", (null, "OFF"), (null, "OFF->ON"), (null, "On->OFF"));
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
            Animator circle = point.gameObject.AddComponent<Animator>();
            circle.runtimeAnimatorController = Machine("InteractCircle", ("InteractUiOff", "Idle"), ("Interact", "Interact"), ("InteractUiOn", "On"));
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
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Machine("InteractUI", ("InteractUiOff", "Off"), ("InteractUiOn", "On"));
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
            Animator doorAnimator = door.AddComponent<Animator>();
            doorAnimator.runtimeAnimatorController = Machine("LiftDoor", ("Open", "Open"), ("Close", "Close"));
            Wiring.Set(point, "elevators", new List<Observer> { lift.GetComponent<PlatformControllerObserver>() });
            Wiring.Set(point, "doorColliders", new List<BoxCollider2D> { blocker });
            Wiring.Set(point, "doorAnimator", doorAnimator);
            return point;
        }

        // A controller of half-second states, the first the default; a state with a trigger is entered from any
        // state when it is set.
        private static RuntimeAnimatorController Machine(string name, params (string trigger, string state)[] states)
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
            return controller;
        }
    }
}
