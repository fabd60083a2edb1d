// Stands in for SkyLand_04, a training stage made in Unity's editor for the player's combat. Ground from x = -20
// to 80; the spawn point at x = 0, with a zone that unlocks the throw just left of it (x = -2 to -1); a sword man
// posing as a training dummy (CCTV: it stands and takes hits) at x = 1.8, with the weak-point range that its
// shuriken stacks open, and a shuriken balloon just behind it. To the left a zone where shurikens fly 6 farther
// (x = -5 to -3), then a low wall (x = -9 to -7, up to y = 5) for them to stick in; up to the right a hard wall
// (x = 6 to 7, y = 3 to 8) that they bounce off, and beyond it a straw dummy (x = 10) that dies at the first hit;
// then a save point, a pit and a spike (below).
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start.Assets;
using UnityEngine;
using UnityEngine.Tilemaps;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class CombatStage
    {
        public const string Name = "SkyLand_04";
        public const string DummyId = "SkyLand_04_Dummy";
        public const string StrawId = "SkyLand_04_Straw";

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(Name, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 17, -1);
            Stage.Block(ground, 22, -3, 80, -1);
            Stage.Block(ground, -22, -3, -21, 12);
            Stage.Block(root.Find("Grid/Wall").GetComponent<Tilemap>(), -9, 0, -8, 4);
            GameObject hardWall = Wiring.Make("HardWall", root, 6.5f, 5.5f, GameLayer.HardWall);
            hardWall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 5f);

            Trigger unlock = Stage.Trigger<Trigger>(root, "UnlockThrow", -1.5f, 1f, 1f, 4f);
            unlock.enterEvent = new UnityEngine.Events.UnityEvent();
            unlock.enterEvent.AddListener(Unlock(unlock.gameObject, "CanThrowShuriken").ExecuteAction);

            ShurikenDistanceTrigger farThrow = Stage.Trigger<ShurikenDistanceTrigger>(root, "FarThrow", -4f, 1f, 2f, 4f);
            Wiring.Set(farThrow, "additiveDistance", 6f);

            EnemySwordMan dummy = Dummy(root, DummyId, 1.8f, 20f);
            // Farther right a straw dummy that one swing kills, worth a full skill gauge.
            EnemySwordMan straw = Dummy(root, StrawId, 10f, 1f);
            straw.Profile.RefundSkillPoint = 100f;
            // The way on: a save point (x = 14), a pit (x = 18 to 21) whose bottom takes a health and puts the
            // player back at x = 16, and beyond it a set spike (x = 26).
            InteractiveSaveTrigger save = Stage.Trigger<InteractiveSaveTrigger>(root, "SavePoint", 14f, 1f, 2f, 2f);
            Wiring.Set(save, "triggerName", "UI_SkyLand");
            Wiring.Set(save, "spawnPoint", Wiring.Make("SaveSpawnPoint", save.transform, 0f, -0.95f).transform);
            Wiring.Set(save, "lookRight", true);
            GameObject pit = Wiring.Make("FallArea", root, 20f, -3f);
            BoxCollider2D pitBox = pit.AddComponent<BoxCollider2D>();
            pitBox.isTrigger = true;
            pitBox.size = new Vector2(4f, 2f);
            FallArea fall = pit.AddComponent<FallArea>();
            Wiring.Set(fall, "spawnPoint", Wiring.Make("FallSpawnPoint", root, 16f, 0.05f).transform);
            Wiring.Set(fall, "FallDamage", 1);
            GameObject spike = Wiring.Make("SettedSpike", root, 26f, 0.5f, GameLayer.Spike);
            CircleCollider2D spikeCircle = spike.AddComponent<CircleCollider2D>();
            spikeCircle.isTrigger = true;
            spikeCircle.radius = 0.5f;
            spike.AddComponent<SettedSpike>();
            Wiring.Set(sequence, "triggers", new List<Trigger> { unlock, farThrow, save });
            Wiring.Set(sequence, "enemyStateMachines", new List<EnemyInGameEntity> { dummy.Entity, straw.Entity });
            Wiring.Set(sequence, "entities", new List<InGameEntity> { Balloon(root, 3.4f, 2.6f) });
        }

        // A shuriken balloon floating above head height just behind the dummy, where a dash attack through the dummy
        // reaches it: a hit gives 20 stamina and a lift to the next teleport; it pops and comes back after a second.
        private static ShurikenBalloon Balloon(Transform parent, float x, float y)
        {
            GameObject go = Wiring.Make("ShurikenBalloon", parent, x, y, GameLayer.InteractiveWall);
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 0.4f;
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = go.AddComponent<Animator>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.name = "ShurikenBalloon";
            controller.AddState("Idle", "Animation_Inari's Circle_Idle", 1f, 12f, true);
            controller.AddState("Animation_Inari's Circle_Destroy", "Animation_Inari's Circle_Destroy", 0.3f);
            controller.AddAnyStateTransition("Animation_Inari's Circle_Destroy").When("destroy");
            controller.SetDefault("Idle");
            animator.runtimeAnimatorController = controller;
            ShurikenBalloon balloon = go.AddComponent<ShurikenBalloon>();
            Wiring.Set(balloon, "id", Name + "_ShurikenBalloon");
            Wiring.Set(balloon, "spriteRenderer", sprite);
            Wiring.Set(balloon, "collider2D", circle);
            Wiring.Set(balloon, "animator", animator);
            balloon.ResetTime = 1f;
            return balloon;
        }

        // An action that sets one of the player's skill flags (PlayerDataInject), run when asked.
        internal static ActionAssetRunner Unlock(GameObject go, string flag)
        {
            ActionAssetRunner runner = go.AddComponent<ActionAssetRunner>();
            Wiring.Set(runner, "actionAsset", new ActionAsset
            {
                Type = ActionType.PlayerDataInject, JsonArgs = "{\"DataKey\":\"" + flag + "\",\"DataValue\":\"true\"}"
            });
            return runner;
        }

        // A sword man that never fights back, with the given health, and its weak-point range: a trigger on the
        // WeakRange layer two levels below it, off until a shuriken stack opens it.
        private static EnemySwordMan Dummy(Transform parent, string id, float x, float health)
        {
            EnemySwordMan enemy = Stage.SwordMan(parent, id, x, 0.05f);
            enemy.CharacterType = e_EnemyCharacterType.CCTV;
            EnemyProfile profile = Profiles.SwordMan();
            profile.f_maximumHealth = health;
            Wiring.Set(enemy, "enemyProfile", profile);
            GameObject weakPoint = Wiring.Make("WeakPoint", enemy.transform, 0f, 0.9f, GameLayer.Enemy);
            GameObject range = Wiring.Make("WeakRange", weakPoint.transform, 0f, 0f, GameLayer.WeakRange);
            CircleCollider2D circle = range.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 3f;
            range.SetActive(false);
            return enemy;
        }
    }
}
