// Stands in for SkyLand_07, a stage laid out in Unity's editor for the world objects: from the spawn point
// (x = 0) to the right a machine door (x = 8, open) with the DoorContactTrigger behind it (x = 11, closes it
// once), a lever (x = 12) that opens and closes it, and a save point (x = 14).
using System.Collections.Generic;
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
        public static readonly string[] ObjectSounds = { "DoorGearOpen", "DoorGearClose", "Lever" };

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

            Wiring.Set(sequence, "triggers", new List<Trigger> { contact, save });
            Wiring.Set(sequence, "doors", new List<Door> { door });
            Wiring.Set(sequence, "entities", new List<InGameEntity> { lever });
        }

        // A machine door: the invisible blocker across the way (HardWall, so it is not climbed) and the machine
        // above it, whose hit collider turns HardWall while the door moves.
        private static Door Door(Transform root, float x, bool open)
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
