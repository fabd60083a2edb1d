// Stands in for SkyLand_04, a training stage made in Unity's editor for the player's combat: ground, the spawn
// point at x = 0, a wall on the left, and a sword man posing as a training dummy (CCTV: it stands and takes
// hits) at x = 1.8, with the weak-point range that its shuriken stacks open.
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

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(Name, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 80, -1);
            Stage.Block(ground, -22, -3, -21, 12);

            EnemySwordMan dummy = Dummy(root, DummyId, 1.8f, 20f);
            Wiring.Set(sequence, "enemyStateMachines", new System.Collections.Generic.List<EnemyInGameEntity> { dummy.Entity });
        }

        // A sword man that never fights back, with the given health, and its weak-point range: a trigger on the
        // WeakRange layer two levels below it, off until a shuriken stack opens it.
        private static EnemySwordMan Dummy(Transform parent, string id, float x, float health)
        {
            EnemySwordMan enemy = Stage.SwordMan(parent, id, x, 0f);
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
