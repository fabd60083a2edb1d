// Stand-in for Unity's player loop: the driver the start and the tests call. Reset starts a fresh world,
// Step runs one frame at 60 frames a second in Unity's order (fixed steps, Update, coroutines, LateUpdate,
// end of frame, destroys), calling the stand-in packages' [LoopHook] methods at their phases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private static Dictionary<LoopPhase, List<MethodInfo>> hooks;
        private static bool quitHandled;
        private static MainThreadContext context;

        // Set by Application.Quit; Run stops at the end of that frame.
        public static bool QuitRequested { get; internal set; }

        // Errors and exceptions logged since the last Reset.
        public static int ErrorCount { get; internal set; }

        public static int Frame
        {
            get { return Time.frameCount; }
        }

        public static void Reset()
        {
            World.Reset();
            Coroutines.Reset();
            Time.Reset();
            Application.Reset();
            Screen.Reset();
            Cursor.Reset();
            QualitySettings.Reset();
            QuitRequested = false;
            quitHandled = false;
            ErrorCount = 0;
            RunHooks(LoopPhase.Reset);
            SceneManager.Reset();
            context = new MainThreadContext();
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        // Runs frames until the condition holds (checked after each frame) or maxFrames pass; tells which.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                Step();
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        // Objects made inside build are assets (prefabs and their components, ScriptableObjects): in no scene,
        // never updated, and their Awake/OnEnable (ScriptableObjects only) wait until build returns.
        public static T BuildAsset<T>(Func<T> build)
        {
            World.assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                World.assetDepth--;
                World.ActivateAll();
            }
        }

        public static void Step()
        {
            // Each frame advances by the fixed Time.FrameSeconds, capped at maximumDeltaTime,
            // however much wall-clock time passed. Unity measures the real time between frames
            // instead.
            float unscaled = Math.Min(Time.FrameSeconds, Time.maximumDeltaTime);
            Time.frameCount++;
            Time.unscaledDeltaTime = unscaled;
            Time.unscaledTimeValue += unscaled;
            Time.frameDelta = unscaled * Time.timeScale;
            Time.frameTime += Time.frameDelta;

            RunHooks(LoopPhase.EarlyUpdate);
            SceneManager.Tick();
            World.RunPendingStarts();

            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.frameTime + 1e-6)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    World.RunPendingStarts();
                    World.CallScripts("FixedUpdate");
                    RunHooks(LoopPhase.FixedUpdate);
                    Coroutines.ResumeFixed();
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            World.RunPendingStarts();
            World.CallScripts("Update");
            Coroutines.ResumeFrame();
            context?.Run();
            RunHooks(LoopPhase.Update);
            RunHooks(LoopPhase.PreLateUpdate);
            World.RunPendingStarts();
            World.CallScripts("LateUpdate");
            RunHooks(LoopPhase.LateUpdate);
            Coroutines.ResumeEndOfFrame();
            RunHooks(LoopPhase.EndOfFrame);
            World.ProcessDestroys();

            if (QuitRequested && !quitHandled)
            {
                quitHandled = true;
                World.CallOnAll("OnApplicationQuit");
            }
        }

        private static void RunHooks(LoopPhase phase)
        {
            if (hooks == null)
            {
                FindHooks();
            }
            foreach (MethodInfo m in hooks[phase])
            {
                try
                {
                    m.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static void FindHooks()
        {
            List<KeyValuePair<int, MethodInfo>>[] found = new List<KeyValuePair<int, MethodInfo>>[Enum.GetValues(typeof(LoopPhase)).Length];
            for (int i = 0; i < found.Length; i++)
            {
                found[i] = new List<KeyValuePair<int, MethodInfo>>();
            }
            Type[] types;
            try
            {
                types = typeof(Engine).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = Array.FindAll(e.Types, t => t != null);
            }
            foreach (Type t in types)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    foreach (LoopHookAttribute a in m.GetCustomAttributes(typeof(LoopHookAttribute), false))
                    {
                        found[(int)a.Phase].Add(new KeyValuePair<int, MethodInfo>(a.Order, m));
                    }
                }
            }
            hooks = new Dictionary<LoopPhase, List<MethodInfo>>();
            for (int i = 0; i < found.Length; i++)
            {
                hooks[(LoopPhase)i] = found[i].OrderBy(kv => kv.Key).Select(kv => kv.Value).ToList();
            }
        }
    }
}
