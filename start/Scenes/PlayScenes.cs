// Stands in for the stage scenes made in Unity's editor. SkyLand_01 (the first play scene): GameMode, ground
// and a wall, the spawn point, a save point, a SceneMoveTrigger on the left edge to SkyLand_02, a tutorial hub
// and a sword man to the right (x = 13 to 25), and a far section (from x = 41), its own sequence (a second
// SceneRoot and GameSequenceManager) that streams in and out. SkyLand_02: ground, its spawn point, a trigger
// whose MoveSceneObserver leads back to SkyLand_01 (left) and a dead zone (right) where the player dies and the
// scene restarts.
using System.Collections.Generic;
using Enemy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

namespace Start
{
    public static class PlayScenes
    {
        public const string FarSection = "SkyLand_01_Far";
        public const string SwordManId = "SkyLand_01_SwordMan";
        public const string MarkId = "SkyLand_01_TutorialMark";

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
            // The stretch to the right: the tutorial starts at x = 13, its mark at x = 17, the sword man at x = 25.
            TutorialTrigger mark = Tutorial(root);
            EnemySwordMan swordMan = Stage.SwordMan(root, SwordManId, 25f, 0f);
            Wiring.Set(sequence, "triggers", new List<Trigger> { save, move, mark });
            Wiring.Set(sequence, "enemyStateMachines", new List<EnemyInGameEntity> { swordMan.Entity });

            GameSequenceManager far = Stage.Root(FarSection, PlayMode.GameMode, new Vector2(60f, 0.05f), out Tilemap farGround);
            Stage.Block(farGround, 41, -3, 200, -1);
            Stage.Block(farGround, 201, -3, 202, 12);
        }

        // The tutorial hub, off until the player enters its ActiveTrigger. Step 0 waits for the player to reach the
        // TutorialTrigger mark (which poses as a shuriken hit on its own ID), step 1 for a swing (CommonAttack) that
        // lands on the sword man; each step's action sets the player's estus (0, then 1). Finished, it turns off.
        private static TutorialTrigger Tutorial(Transform root)
        {
            GameObject hubObject = Wiring.Make("TutorialHub", root, 13f, 0f);
            hubObject.SetActive(false);
            TutorialHub hub = hubObject.AddComponent<TutorialHub>();
            Wiring.Set(hub, "steps", new List<StepAsset>
            {
                Step("{\"DataKey\":\"Estus\",\"DataValue\":\"0\"}", MarkId, AttackType.ShurikenHit),
                Step("{\"DataKey\":\"Estus\",\"DataValue\":\"1\"}", SwordManId, AttackType.CommonAttack)
            });
            Wiring.Set(hub, "tutorialHubUI", UnityEngine.StandIn.Engine.BuildAsset(() =>
            {
                GameObject ui = new GameObject("TutorialHubUI", typeof(RectTransform));
                TutorialHubUI hubUI = ui.AddComponent<TutorialHubUI>();
                Wiring.Set(hubUI, "canvasGroup", ui.AddComponent<CanvasGroup>());
                return hubUI;
            }));
            UnityEvent finished = new UnityEvent();
            finished.AddListener(() => hubObject.SetActive(false));
            Wiring.Set(hub, "onTutorialFinished", finished);

            GameObject start = Wiring.Make("TutorialStart", root, 13f, 1f);
            BoxCollider2D box = start.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 4f);
            Wiring.Set(start.AddComponent<ActiveTrigger>(), "activeObj", hubObject);
            TutorialTrigger mark = Stage.Trigger<TutorialTrigger>(root, "TutorialMark", 17f, 1f, 2f, 4f);
            Wiring.Set(mark, "conditionType", ConditionType.HitTarget);
            return mark;
        }

        private static StepAsset Step(string playerData, string targetId, AttackType attackType)
        {
            ConditionAsset hit = new ConditionAsset
            {
                ID = targetId + "_Hit", ConditionType = ConditionType.HitTarget,
                JsonArgs = "{\"TargetID\":\"" + targetId + "\",\"AttackType\":" + (int)attackType + "}"
            };
            ActionAsset action = new ActionAsset { Type = ActionType.PlayerDataInject, JsonArgs = playerData };
            action.Conditions.Add(hit);
            StepAsset step = new StepAsset();
            step.Actions.Add(action);
            return step;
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
            Wiring.Set(sequence, "triggers", new List<Trigger> { back });
        }
    }
}
