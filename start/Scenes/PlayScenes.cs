// Stands in for the stage scenes made in Unity's editor. SkyLand_01 (the first play scene): GameMode, ground
// and a wall, the spawn point, a save point, a SceneMoveTrigger on the left edge to SkyLand_02, and a far
// section to the right (from x = 41), its own sequence (a second SceneRoot and GameSequenceManager) that
// streams in and out. SkyLand_02: ground, its spawn point, a trigger whose MoveSceneObserver leads back to
// SkyLand_01 (left) and a dead zone (right) where the player dies and the scene restarts.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

namespace Start
{
    public static class PlayScenes
    {
        public const string FarSection = "SkyLand_01_Far";

        public static void First()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.FirstPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 40, -1);
            Stage.Block(ground, -22, -3, -21, 12);

            InteractiveSaveTrigger save = Stage.Trigger<InteractiveSaveTrigger>(root, "SavePoint", 8f, 1f, 2f, 2f);
            Wiring.Set(save, "triggerName", "UI_SkyLand");
            Wiring.Set(save, "spawnPoint", Wiring.Make("SaveSpawnPoint", save.transform, 0f, -0.95f).transform);
            Wiring.Set(save, "lookRight", true);
            SceneMoveTrigger move = Stage.Trigger<SceneMoveTrigger>(root, "MoveToSkyLand_02", -17f, 1f, 2f, 4f);
            Wiring.Set(move, "sceneReferenceData", SceneList.Data(SceneList.SecondPlay));
            Wiring.Fill(sequence.gameObject);
            Wiring.Set(sequence, "triggers", new List<Trigger> { save, move });

            GameSequenceManager far = Stage.Root(FarSection, PlayMode.GameMode, new Vector2(60f, 0.05f), out Tilemap farGround);
            Stage.Block(farGround, 41, -3, 200, -1);
            Stage.Block(farGround, 201, -3, 202, 12);
            Wiring.Fill(far.gameObject);
        }

        public static void Second()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.SecondPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 60, -1);
            Stage.Block(ground, -22, -3, -21, 12);

            Trigger back = Stage.Trigger<Trigger>(root, "BackToSkyLand_01", -17f, 1f, 2f, 4f);
            MoveSceneObserver observer = back.gameObject.AddComponent<MoveSceneObserver>();
            Wiring.Set(observer, "sceneReferenceData", SceneList.Data(SceneList.FirstPlay));
            back.enterEvent = new UnityEvent();
            back.enterEvent.AddListener(observer.OnEventNotify);
            GameObject deadZone = Wiring.Make("DeadZone", root, 14f, 1f);
            BoxCollider2D box = deadZone.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 4f);
            deadZone.AddComponent<DeadZone>();
            Wiring.Fill(sequence.gameObject);
            Wiring.Set(sequence, "triggers", new List<Trigger> { back });
        }
    }
}
