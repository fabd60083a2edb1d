// Stand-in for UnityEngine.SceneManagement.SceneManager: loads the scenes the start registered (their builders
// run when a load activates, two frames after LoadSceneAsync, or at the next frame for LoadScene), single or
// additive, one operation at a time; unloads destroy a scene's objects; the active scene and the scene events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class Operation
        {
            internal AsyncOperation op;
            internal SceneRegistry.Entry entry;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal bool immediate;
            internal int stage;
        }

        private static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Operation> queue = new List<Operation>();
        private static SceneData active;
        private static SceneData dontDestroy;
        private static SceneData building;
        private static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Reset()
        {
            scenes.Clear();
            loaded.Clear();
            queue.Clear();
            dontDestroy = null;
            building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            active = null;
            SceneForNewObject();
        }

        private static SceneData NewScene(string name, string path, int buildIndex)
        {
            SceneData data = new SceneData { handle = ++nextHandle, name = name, path = path, buildIndex = buildIndex };
            scenes[data.handle] = data;
            return data;
        }

        internal static SceneData DataOf(int handle)
        {
            return scenes.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static SceneData SceneForNewObject()
        {
            if (building != null)
            {
                return building;
            }
            if (active == null)
            {
                active = NewScene("Untitled", "", -1);
                active.isLoaded = true;
                loaded.Add(active);
            }
            return active;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.isAsset || root.sceneData == null)
            {
                return;
            }
            if (dontDestroy == null)
            {
                dontDestroy = NewScene("DontDestroyOnLoad", "", -1);
                dontDestroy.isLoaded = true;
            }
            root.sceneData.roots.Remove(root);
            World.SetScene(root, dontDestroy);
            dontDestroy.roots.Add(root);
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || !data.isLoaded || data == dontDestroy)
            {
                return false;
            }
            if (data != active)
            {
                Scene previous = new Scene(active.handle);
                active = data;
                activeSceneChanged?.Invoke(previous, scene);
            }
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index].handle);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(SceneRegistry.Find(sceneBuildIndex), "#" + sceneBuildIndex, mode, true);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Enqueue(SceneRegistry.Find(sceneName), sceneName, mode, false);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Enqueue(SceneRegistry.Find(sceneBuildIndex), "#" + sceneBuildIndex, mode, false);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || !data.isLoaded || data == dontDestroy)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (loaded.Count == 1)
            {
                Debug.LogError("Unloading the last loaded scene " + data.name + " is not supported.");
                return null;
            }
            Operation o = new Operation { op = new AsyncOperation(), unload = data };
            queue.Add(o);
            return o.op;
        }

        private static AsyncOperation Enqueue(SceneRegistry.Entry entry, string label, LoadSceneMode mode, bool immediate)
        {
            if (entry == null)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            Operation o = new Operation { op = new AsyncOperation(), entry = entry, mode = mode, immediate = immediate };
            queue.Add(o);
            return o.op;
        }

        // Called by the frame loop at the start of each frame: moves the head operation along.
        internal static void Tick()
        {
            while (queue.Count > 0)
            {
                Operation o = queue[0];
                if (o.unload != null)
                {
                    queue.RemoveAt(0);
                    Unload(o.unload);
                    o.op.Complete();
                    return;
                }
                if (!o.immediate && o.stage == 0)
                {
                    o.stage = 1;
                    o.op.progress = 0.9f;
                    return;
                }
                if (!o.op.allowSceneActivation && !o.immediate)
                {
                    return;
                }
                queue.RemoveAt(0);
                Load(o.entry, o.mode);
                o.op.Complete();
                if (!o.immediate)
                {
                    return;
                }
            }
        }

        private static void Load(SceneRegistry.Entry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    Unload(s);
                }
            }
            SceneData data = NewScene(entry.name, entry.path, entry.buildIndex);
            SceneData previousBuilding = building;
            building = data;
            World.deferDepth++;
            try
            {
                entry.builder?.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                World.deferDepth--;
                building = previousBuilding;
            }
            data.isLoaded = true;
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null || !active.isLoaded)
            {
                SceneData previous = active;
                active = data;
                if (mode == LoadSceneMode.Single)
                {
                    Time.levelLoadTime = Time.frameTime;
                }
                if (previous != data)
                {
                    activeSceneChanged?.Invoke(previous != null ? new Scene(previous.handle) : default(Scene), new Scene(data.handle));
                }
            }
            World.ActivateAll();
            sceneLoaded?.Invoke(new Scene(data.handle), mode);
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject root in data.roots.ToArray())
            {
                if (Object.IsAlive(root))
                {
                    World.DestroyNow(root);
                }
            }
            data.roots.Clear();
            data.isLoaded = false;
            data.valid = false;
            loaded.Remove(data);
            if (active == data)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
            sceneUnloaded?.Invoke(new Scene(data.handle));
        }
    }
}
