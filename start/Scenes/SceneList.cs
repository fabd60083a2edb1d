// Stands in for Unity's build settings and the game's scene assets: the scenes by name, path and build index
// with the builder that lays each one out, and one SceneReferenceData asset per scene or section (its scene
// reference and tile-map bound) shared by the scene roots, the triggers and GameSettingManager.
using System;
using System.Collections.Generic;
using Eflatun.SceneReference;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
    public static class SceneList
    {
        public const string MainMenu = "MainMenu";
        public const string Persistent = "PersistableGameScene";
        public const string FirstPlay = "SkyLand_01";
        public const string SecondPlay = "SkyLand_02";
        public const string MovementPlay = "SkyLand_03";
        public const string EnemyPlay = "SkyLand_05";
        public const string BossPlay = "SkyLand_06";
        public const string CutscenePlay = "SkyLand_08";
        public const string TutorialPlay = "SkyLand_09";
        public const string SceneryPlay = "SkyLand_10";

        // The stage that a new game opens (GameSettingManager.FirstGameScene in the inspector): SkyLand_01 unless the
        // start is told another.
        public static string FirstStage = FirstPlay;

        private static readonly Dictionary<string, SceneReferenceData> data = new Dictionary<string, SceneReferenceData>();

        // Build index order: the main menu first (Unity loads index 0), then the persistent scene and the stages.
        public static void Register()
        {
            data.Clear();
            Add(MainMenu, "Assets/Scenes/OutGame/MainMenu.unity", 0, new Rect(-20f, -10f, 40f, 20f), MainMenuScene.Build);
            SceneRegistry.Register(Persistent, "Assets/Scenes/Programming/PersistableGameScene.unity", 1, PersistentScene.Build);
            Add(FirstPlay, "Assets/Scenes/Stage/SkyLand_01.unity", 2, new Rect(-22f, -10f, 63f, 40f), PlayScenes.First);
            Add(SecondPlay, "Assets/Scenes/Stage/SkyLand_02.unity", 3, new Rect(-22f, -10f, 83f, 40f), PlayScenes.Second);
            Add(MovementPlay, "Assets/Scenes/Stage/SkyLand_03.unity", 4, new Rect(-31f, -10f, 92f, 40f), MovementStage.Build);
            Add(CombatStage.Name, "Assets/Scenes/Stage/SkyLand_04.unity", 5, new Rect(-22f, -10f, 103f, 40f), CombatStage.Build);
            Add(EnemyPlay, "Assets/Scenes/Stage/SkyLand_05.unity", 6, new Rect(-232f, -10f, 464f, 40f), EnemyStage.Build);
            Add(BossPlay, "Assets/Scenes/Stage/SkyLand_06.unity", 7, new Rect(-22f, -10f, 65f, 30f), BossStage.Build);
            Add(WorldStage.Name, "Assets/Scenes/Stage/SkyLand_07.unity", 8, new Rect(-62f, -10f, 185f, 40f), WorldStage.Build);
            Add(CutscenePlay, "Assets/Scenes/Stage/SkyLand_08.unity", 9, new Rect(-22f, -10f, 85f, 40f), CutsceneStage.Build);
            Add(TutorialPlay, "Assets/Scenes/Stage/SkyLand_09.unity", 10, new Rect(-102f, -10f, 165f, 40f), TutorialStage.Build);
            Add(SceneryPlay, "Assets/Scenes/Stage/SkyLand_10.unity", 11, new Rect(-22f, -10f, 123f, 40f), SceneryStage.Build);
            // The second section of the first stage streams in beside it: its own sequence, in no build slot.
            AddData(PlayScenes.FarSection, "Assets/Scenes/Stage/SkyLand_01.unity", new Rect(41f, -10f, 163f, 40f));
        }

        public static SceneReferenceData Data(string name)
        {
            return data[name];
        }

        private static void Add(string name, string path, int buildIndex, Rect bound, Action builder)
        {
            SceneRegistry.Register(name, path, buildIndex, builder);
            AddData(name, path, bound);
        }

        private static void AddData(string name, string path, Rect bound)
        {
            data[name] = Engine.BuildAsset(() =>
            {
                TileMapPathData tiles = ScriptableObject.CreateInstance<TileMapPathData>();
                tiles.name = name + "_TileMapPathData";
                tiles.TileMapBound = bound;
                SceneReferenceData scene = ScriptableObject.CreateInstance<SceneReferenceData>();
                scene.name = name;
                scene.SceneReference = SceneReference.FromScenePath(path);
                scene.TileMapPathData = tiles;
                return scene;
            });
        }
    }
}
