// Stands in for SkyLand_03, the stage made in Unity's editor for the player's movement: ground from x = -30 to
// 60 (top at y = 0), a ledge on the left (x -30 to -9, top at y = 5) whose face stops a run and is climbed, a
// ceiling block over x 4 to 7 (bottom at y = 3), a one-way platform over x 10 to 14 (top at y = 3), and a
// moving platform (x 30 to 33, one high) between a pillar (x 28 to 30, top at y = 3) and a wall (from x = 39, up
// to y = 10). A trigger over its lane (x 30.4 to 39, below y = 4) notifies it through its observer: stopped at one
// end, it slides to the other (flush with the wall on the right, with the pillar on the left).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class MovementStage
    {
        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.MovementPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Tilemap walls = root.Find("Grid/Wall").GetComponent<Tilemap>();
            Stage.Block(ground, -30, -3, 60, -1);
            Stage.Block(walls, -30, 0, -10, 4);
            Stage.Block(ground, 4, 3, 6, 3);
            Stage.Block(walls, 28, 0, 29, 2);
            Stage.Block(walls, 39, 0, 40, 9);
            GameObject platformObject = Wiring.Make("Platform", root.Find("Grid"), 0f, 0f, GameLayer.Platform);
            Stage.Block(platformObject.AddComponent<Tilemap>(), 10, 2, 13, 2);

            PlatformController platform = MovingPlatform(root);
            Trigger notifier = Stage.Trigger<Trigger>(root, "MovingPlatformTrigger", 34.7f, 2.25f, 8.6f, 3.5f);
            PlatformControllerObserver observer = Wiring.Make("MovingPlatformObserver", root).AddComponent<PlatformControllerObserver>();
            observer.platformController = platform;
            observer.Subscribe(notifier);
            notifier.enterEvent = new UnityEngine.Events.UnityEvent();
            notifier.enterEvent.AddListener(() => notifier.NotifyObservers());
            Wiring.Set(sequence, "triggers", new List<Trigger> { notifier });
            Wiring.Set(sequence, "platformControllers", new List<PlatformController> { platform });
        }

        // Three wide and one high on the ground at x = 30; it waits 0.3 s after a notice, then moves at 3 a second
        // to the other waypoint and stops there until the next notice (one while it moves turns it back).
        private static PlatformController MovingPlatform(Transform root)
        {
            GameObject go = Wiring.Make("MovingPlatform", root, 31.5f, 0f, GameLayer.Ground);
            go.tag = "MovingPlatform";
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(3f, 1f);
            box.offset = new Vector2(0f, 0.5f);
            PlatformController platform = go.AddComponent<PlatformController>();
            platform.ID = SceneList.MovementPlay + "_MovingPlatform";
            platform.PassengerMask = 1 << GameLayer.Player;
            platform.LocalWaypoints = new[] { Vector3.zero, new Vector3(6f, 0f, 0f) };
            platform.Speed = 3f;
            platform.WaitTime = 0.3f;
            platform.IsStopped = true;
            return platform;
        }
    }
}
