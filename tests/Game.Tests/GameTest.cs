// Shared by the boot, menu, save-slot and scene-move tests: each test gets its own data folder (GAME_DATA_DIR,
// removed after), starts a fresh world through Start.GameWorld, and presses keys as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Start;
using UnityEngine;

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        public const string FirstPlay = SceneList.FirstPlay;
        public const string SecondPlay = SceneList.SecondPlay;
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            Directory.Delete(dataDir, true);
        }

        protected static GameManager Game => GameManager.Instance;
        protected static SceneTranslationManager Scenes => Game.SceneTranslationManager;
        protected static Vector3 PlayerPosition => Game.PlayerStateMachine.transform.position;

        // One of start/inputs/*.txt, read as the start reads it.
        protected static List<GameWorld.InputEvent> Script(string name, [CallerFilePath] string here = "")
        {
            return GameWorld.ReadScript(ScriptPath(name, here));
        }

        protected static string ScriptPath(string name, [CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "start", "inputs", name + ".txt");
        }

        // Presses each key of the keyboard in turn (enter, escape, downArrow, ...), with a few frames after each.
        protected static void Keys(params string[] keys)
        {
            foreach (string key in keys)
            {
                GameWorld.Press("<Keyboard>/" + key);
                GameWorld.Run(8);
            }
        }

        // Holds a key until the condition holds; false when it does not within maxFrames.
        protected static bool Hold(string key, Func<bool> until, int maxFrames = 1200)
        {
            GameWorld.Feed("<Keyboard>/" + key, "1");
            bool reached = GameWorld.RunUntil(until, maxFrames);
            GameWorld.Feed("<Keyboard>/" + key, "0");
            GameWorld.Run(2);
            return reached;
        }

        protected static bool WaitFor(Func<bool> condition, int maxFrames = 600)
        {
            return GameWorld.RunUntil(condition, maxFrames);
        }

        // The named scene is current and its move is over.
        protected static bool InScene(string name)
        {
            return !Scenes.IsLoadingScene && Scenes.CurrentSceneRoot != null && Scenes.CurrentSceneRoot.SceneName == name;
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The confirm prompt (made through Addressables, so a frame or more later) once it takes input.
        protected static ConfirmUI Prompt()
        {
            WaitFor(() => Find<ConfirmUI>() != null && Find<ConfirmUI>().IsFocused(), 120);
            return Find<ConfirmUI>();
        }

        // From the main menu with no save yet: play, then story (enter) or normal (right, enter) mode.
        protected static void NewGame(bool story = true)
        {
            Keys("enter");
            Keys(story ? new[] { "enter" } : new[] { "rightArrow", "enter" });
        }

        // The pause menu's third row ("main menu").
        protected static void PauseMainMenu()
        {
            Keys("escape", "downArrow", "downArrow", "enter");
        }

        protected static bool HasSave(int slot)
        {
            return ES3.FileExists("GameSaveData" + slot);
        }

        protected static OutGameData Saved(int slot)
        {
            return ES3.Load<OutGameData>("OutGameData", "GameSaveData" + slot);
        }
    }
}
