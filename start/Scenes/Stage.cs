// Stands in for the parts every scene made in Unity's editor starts with: the scene root (SceneRoot and its
// GameSequenceManager, the player spawn point) and the tile map of ground and walls, with box colliders on
// the tile-map objects and the ground cells written into the scene's TileMapPathData; the common enemy as its
// prefab is laid out.
using System.Collections.Generic;
using Enemy;
using Enemy.StateMachine;
using Start.Assets;
using UnityEngine;
using UnityEngine.Tilemaps;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class Stage
    {
        // The root of a scene or of one of its sequences; the spawn point sits at spawn.
        public static GameSequenceManager Root(string name, PlayMode mode, Vector2 spawn, out Tilemap ground)
        {
            GameObject go = Wiring.Make(name);
            SceneRoot root = go.AddComponent<SceneRoot>();
            Wiring.Set(root, "sceneReferenceData", SceneList.Data(name));
            root.PlayMode = mode;
            root.PlayerSpawnPoint = Wiring.Make("PlayerSpawnPoint", go.transform, spawn.x, spawn.y).transform;

            GameObject grid = Wiring.Make("Grid", go.transform);
            grid.AddComponent<Grid>();
            GameObject groundObject = Wiring.Make("Ground", grid.transform, 0f, 0f, GameLayer.Ground);
            ground = groundObject.AddComponent<Tilemap>();
            GameObject wallObject = Wiring.Make("Wall", grid.transform, 0f, 0f, GameLayer.Wall);
            Tilemap walls = wallObject.AddComponent<Tilemap>();
            TileMapPathManager paths = grid.AddComponent<TileMapPathManager>();
            paths.tileMap = new List<Tilemap> { ground, walls };

            GameSequenceManager sequence = go.AddComponent<GameSequenceManager>();
            Wiring.Set(sequence, "currentSceneRoot", root);
            Wiring.Set(sequence, "tileMapPathManager", paths);
            return sequence;
        }

        // A block of solid tiles from cell (x0, y0) to (x1, y1) inclusive, with a box collider over it on the tile map itself;
        // the cells just above its top row are the walkable nodes of the scene's TileMapPathData.
        public static void Block(Tilemap map, int x0, int y0, int x1, int y1)
        {
            Tile tile = ScriptableObject.CreateInstance<Tile>();
            TileMapPathData data = map.GetComponentInParent<SceneRoot>().SceneReferenceData.TileMapPathData;
            for (int x = x0; x <= x1; x++)
            {
                for (int y = y0; y <= y1; y++)
                {
                    map.SetTile(new Vector3Int(x, y, 0), tile);
                }
                data.GroundTileMapArea[new Vector3Int(x, y1 + 1, 0)] = map.gameObject.layer == GameLayer.Wall ? TileMapType.Wall : TileMapType.Ground;
            }
            data.MinXPos = Mathf.Min(data.MinXPos, x0);
            data.MaxXPos = Mathf.Max(data.MaxXPos, x1);
            data.MinYPos = Mathf.Min(data.MinYPos, y0);
            data.MaxYPos = Mathf.Max(data.MaxYPos, y1);
            BoxCollider2D box = map.gameObject.AddComponent<BoxCollider2D>();
            box.size = new Vector2(x1 - x0 + 1, y1 - y0 + 1);
            box.offset = new Vector2((x0 + x1 + 1) * 0.5f, (y0 + y1 + 1) * 0.5f);
        }

        // A common sword man as its prefab is laid out. Neutral, it stands until it is hit.
        public static EnemySwordMan SwordMan(Transform parent, string id, float x, float y)
        {
            return Enemy<EnemySwordMan>(parent, id, x, y, Controllers.SwordMan(), Profiles.SwordMan(), e_EnemyCharacterType.Neutral,
                EnemyStateType.Idle, EnemyStateType.Check, EnemyStateType.Chase, EnemyStateType.AttackReady, EnemyStateType.AttackConfirm,
                EnemyStateType.Attack, EnemyStateType.AttackPost, EnemyStateType.Hit, EnemyStateType.Die, EnemyStateType.BackStep,
                EnemyStateType.LeashBack);
        }

        // A common enemy of type T as its prefab is laid out: its state machine, entity and ray collision on the root
        // (on the enemy layer, where the player's swings look for it), the sprite and animator on GFX.
        public static T Enemy<T>(Transform parent, string id, float x, float y, RuntimeAnimatorController controller, EnemyProfile profile,
            e_EnemyCharacterType character, params EnemyStateType[] states) where T : EnemyStateMachine
        {
            GameObject go = Wiring.Make(typeof(T).Name.Replace("Enemy", ""), parent, x, y, GameLayer.Enemy);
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
            animator.runtimeAnimatorController = controller;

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

        // A trigger box on the player layer.
        public static T Trigger<T>(Transform parent, string name, float x, float y, float width, float height) where T : Trigger
        {
            GameObject go = Wiring.Make(name, parent, x, y);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            T trigger = go.AddComponent<T>();
            Wiring.Set(trigger, "triggerLayer", (LayerMask)(1 << GameLayer.Player));
            Wiring.Set(trigger, "id", parent.root.name + "_" + name);
            return trigger;
        }
    }
}
