// Stands in for Unity's player starting the built game: a fresh world with the project's layers, scenes,
// bank, tables and keyed assets registered, build index 0 loaded, the frame loop run at 60 frames a second
// and input fed to the Input System. The program and the tests both start the game through here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FMODUnity.StandIn;
using Start.Assets;
using UnityEngine;
using UnityEngine.InputSystem.StandIn;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Start
{
    public static class GameWorld
    {
        // One line of an input script: at frame Frame, the control at Path takes Value.
        public struct InputEvent
        {
            public int Frame;
            public string Path;
            public string Value;
        }

        // A fresh world with everything registered and the first scene (build index 0) asked for; nothing has
        // run yet. A new game opens firstStage (SkyLand_01 when null).
        public static void Start(string firstStage = null)
        {
            Engine.Reset();
            SceneList.FirstStage = firstStage ?? SceneList.FirstPlay;
            for (int i = 0; i < VelvaBex.LayerMask.GetLayer.Names.Length; i++)
            {
                Layers.SetName(i, VelvaBex.LayerMask.GetLayer.Names[i]);
            }
            // The project's layer collision matrix: thrown shurikens pass through the player and one another.
            Physics2D.IgnoreLayerCollision(VelvaBex.LayerMask.GetLayer.Player, VelvaBex.LayerMask.GetLayer.ThrowShuriken);
            Physics2D.IgnoreLayerCollision(VelvaBex.LayerMask.GetLayer.ThrowShuriken, VelvaBex.LayerMask.GetLayer.ThrowShuriken);
            FmodBank.Clear();
            SceneList.Register();
            Texts.Register();
            KeyedAssets.Register();
            SceneManager.LoadScene(0);
        }

        // Start, then run until the main menu is up and takes input; false when it is not within maxFrames.
        public static bool Boot(int maxFrames = 600, string firstStage = null)
        {
            Start(firstStage);
            return RunUntil(() => MainMenuUp, maxFrames);
        }

        // The main menu scene is the current one, no scene is loading, and its menu holds the input focus.
        public static bool MainMenuUp
        {
            get
            {
                GameManager manager = GameManager.Instance;
                if (manager == null || manager.SceneTranslationManager.IsLoadingScene)
                {
                    return false;
                }
                SceneRoot root = manager.SceneTranslationManager.CurrentSceneRoot;
                MainMenuUI menu = UnityEngine.Object.FindObjectOfType<MainMenuUI>();
                return root != null && root.PlayMode == PlayMode.MenuMode && menu != null && menu.IsFocused();
            }
        }

        // Sets a control ("<Keyboard>/enter", "<Gamepad>/leftStick", "<Mouse>/position") from the next frame on.
        public static void Feed(string controlPath, string value)
        {
            InputFeed.Set(controlPath, value);
        }

        // Presses a button for holdFrames frames, releases it and runs one more frame.
        public static void Press(string controlPath, int holdFrames = 2)
        {
            Feed(controlPath, "1");
            Run(holdFrames);
            Feed(controlPath, "0");
            Run(1);
        }

        public static void Run(int frames)
        {
            Engine.Run(frames);
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            return Engine.RunUntil(condition, maxFrames);
        }

        // Reads an input script: one event a line (frame, control path, value); blank lines and '#' comments
        // are skipped. Throws on a line it cannot read.
        public static List<InputEvent> ReadScript(string file)
        {
            List<InputEvent> events = new List<InputEvent>();
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 3 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int frame))
                {
                    throw new FormatException(file + ":" + (n + 1) + ": expected 'frame control value', got '" + line + "'");
                }
                events.Add(new InputEvent { Frame = frame, Path = parts[1], Value = parts[2] });
            }
            events.Sort((a, b) => a.Frame.CompareTo(b.Frame));
            return events;
        }

        // Runs the current world with the events fed at their frames, until Application.Quit or
        // framesAfterLast frames after the last event.
        public static void Play(List<InputEvent> events, int framesAfterLast = 600)
        {
            int end = (events.Count > 0 ? events[events.Count - 1].Frame : 0) + framesAfterLast;
            int next = 0;
            while (!Engine.QuitRequested && Engine.Frame < end)
            {
                // Values fed now land at the next frame's start.
                while (next < events.Count && events[next].Frame <= Engine.Frame + 1)
                {
                    Feed(events[next].Path, events[next].Value);
                    next++;
                }
                Engine.Step();
            }
        }
    }
}
