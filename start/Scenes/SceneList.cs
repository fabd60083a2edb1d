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
        public const string TutorialPlay = "SkyLand_09";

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
            Add(TutorialPlay, "Assets/Scenes/Stage/SkyLand_09.unity", 10, new Rect(-22f, -10f, 165f, 40f), TutorialStage.Build);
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
