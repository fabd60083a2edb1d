// Stands in for SkyLand_05, the enemy stage made in Unity's editor: one long ground with the spawn point at
// x = 0 and a station of enemies every 50 units, so that the enemy culling (about 41 units around the camera)
// keeps only the station the player stands at awake. Each enemy is laid out as its prefab is: the state
// machine, entity and ray collision on the root, on the enemy layer, the sprite and animator on GFX.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start.Assets;
using UnityEngine;
using UnityEngine.Tilemaps;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class EnemyStage
    {
        public const string PatrolId = "SkyLand_05_SwordMan";

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.EnemyPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -230, -3, 230, -1);
            List<EnemyInGameEntity> enemies = new List<EnemyInGameEntity>();

            // Station 1 (x = 50): a wild sword man that patrols three tiles either side of where it stands.
            EnemySwordMan patrol = Enemy<EnemySwordMan>(root, PatrolId, 50f, EnemyAssets.Profile("SwordMan", EnemyType.Melee, 3f,
                EnemyAttackType.Melee, EnemyAttackType.Melee, EnemyAttackType.Melee), e_EnemyCharacterType.Wild,
                EnemyStateType.Idle, EnemyStateType.Check, EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm,
                EnemyStateType.Attack, EnemyStateType.AttackPost, EnemyStateType.BackStep, EnemyStateType.LeashBack);
            Wiring.Set(patrol, "isScout", true);
            Wiring.Set(patrol, "scoutDistance", 3);
            enemies.Add(patrol.Entity);

            Wiring.Set(sequence, "enemyStateMachines", enemies);
        }

        // A common enemy of type T as its prefab is laid out, with a controller of its own name.
        private static T Enemy<T>(Transform parent, string id, float x, EnemyProfile profile, e_EnemyCharacterType character,
            params EnemyStateType[] states) where T : EnemyStateMachine
        {
            GameObject go = Wiring.Make(typeof(T).Name, parent, x, 0.05f, GameLayer.Enemy);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 1.8f);
            box.offset = new Vector2(0f, 0.9f);
            EnemyCollision collision = go.AddComponent<EnemyCollision>();
            EnemyInGameEntity entity = go.AddComponent<EnemyInGameEntity>();
            Wiring.Set(entity, "id", id);
            T enemy = go.AddComponent<T>();

            GameObject gfx = Wiring.Make("GFX", go.transform, 0f, 0f, GameLayer.Enemy);
            SpriteRenderer sprite = gfx.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = gfx.AddComponent<Animator>();
            animator.runtimeAnimatorController = EnemyAssets.Controller(typeof(T).Name.Replace("Enemy", ""));

            enemy.Entity = entity;
            enemy.Collision2D = collision;
            enemy.Animator = animator;
            enemy.GFXObject = gfx;
            enemy.GFX = sprite;
            enemy.CharacterType = character;
            Wiring.Set(enemy, "enemyProfile", profile);
            enemy.commonEnemyProfile = Profiles.CommonEnemy();
            Wiring.Set(enemy, "List_e_States", new List<EnemyStateType>(states));
            return enemy;
        }
    }
}
