// Stand-in for Unity's native object registry: the live GameObjects and components of the running world,
// their Awake/OnEnable/Start/OnDisable/OnDestroy calls, the scripts' update calls, and the end-of-frame destroys.
// Other stand-in packages enumerate live components through ActiveComponents<T>().
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class World
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> scripts = new List<Component>();
        private static readonly List<Component> startQueue = new List<Component>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<ScriptableObject> deferredAssets = new List<ScriptableObject>();
        private static readonly Dictionary<Type, KeyValuePair<int, List<Component>>> typeCache = new Dictionary<Type, KeyValuePair<int, List<Component>>>();
        private static int version;
        private static bool scriptsDirty;

        // While above zero, new GameObjects and their copies are assets (prefabs): in no scene, never called.
        internal static int assetDepth;

        // While above zero (a scene being built, a copy being made), Awake/OnEnable wait.
        internal static int deferDepth;

        // Drops the old world; its objects read as destroyed (== null) to whatever static still holds them.
        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                }
                go.isDestroyed = true;
            }
            objects.Clear();
            scripts.Clear();
            startQueue.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            deferredAssets.Clear();
            typeCache.Clear();
            assetDepth = 0;
            deferDepth = 0;
            version++;
        }

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            objects.Add(go);
            SceneData scene = SceneManager.SceneForNewObject();
            go.sceneData = scene;
            scene.roots.Add(go);
            version++;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            Cloner.FillDefaults(c);
            return c;
        }

        internal static void ComponentsChanged(GameObject go)
        {
            version++;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.owner.isAsset)
            {
                return;
            }
            if (MagicMethods.HasUpdates(c.GetType()))
            {
                scripts.Add(c);
            }
            if (deferDepth == 0 && c.owner.activeInHierarchy)
            {
                ActivateComponent(c);
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (go.isDestroyed || !(includeInactive || go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        // Every live component of type T (or implementing T) on an active GameObject, enabled if a Behaviour.
        internal static List<T> ActiveComponents<T>() where T : class
        {
            List<T> result = new List<T>();
            foreach (Component c in ComponentsOfType(typeof(T)))
            {
                if (!c.isDestroyed && c.EnabledSelf && c.owner.activeInHierarchy)
                {
                    result.Add(c as T);
                }
            }
            return result;
        }

        private static List<Component> ComponentsOfType(Type type)
        {
            if (typeCache.TryGetValue(type, out KeyValuePair<int, List<Component>> entry) && entry.Key == version)
            {
                return entry.Value;
            }
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                    }
                }
            }
            typeCache[type] = new KeyValuePair<int, List<Component>>(version, list);
            return list;
        }

        internal static void ActivateTree(GameObject go)
        {
            if (go.isAsset || go.isDestroyed || deferDepth > 0 || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.parentTransform == go.transform)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        private static void ActivateComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                MagicMethods.Call(c, "Awake");
            }
            if (!c.isDestroyed && c.EnabledSelf && !c.enableCalled && c.owner.activeInHierarchy)
            {
                c.enableCalled = true;
                MagicMethods.Call(c, "OnEnable");
                if (!c.started && !c.startQueued)
                {
                    c.startQueued = true;
                    startQueue.Add(c);
                }
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            if (go.isAsset || deferDepth > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                DisableComponent(c);
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DeactivateTree(child.gameObject);
            }
        }

        private static void DisableComponent(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                MagicMethods.Call(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || b.owner.isAsset || deferDepth > 0 || b.isDestroyed)
            {
                return;
            }
            if (b.enabled)
            {
                if (b.owner.activeInHierarchy)
                {
                    ActivateComponent(b);
                }
            }
            else
            {
                DisableComponent(b);
            }
        }

        // Runs Awake/OnEnable of everything that waited (after a scene build or the start's asset block).
        internal static void ActivateAll()
        {
            if (deferDepth > 0)
            {
                return;
            }
            if (assetDepth == 0)
            {
                foreach (ScriptableObject so in deferredAssets.ToArray())
                {
                    AwakeScriptable(so);
                }
                deferredAssets.Clear();
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parentTransform == null)
                {
                    ActivateTree(go);
                }
            }
        }

        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            if (assetDepth > 0 || deferDepth > 0)
            {
                deferredAssets.Add(so);
            }
            else
            {
                AwakeScriptable(so);
            }
        }

        private static void AwakeScriptable(ScriptableObject so)
        {
            if (!so.isDestroyed)
            {
                MagicMethods.Call(so, "Awake");
                MagicMethods.Call(so, "OnEnable");
            }
        }

        internal static void ParentChanged(Transform t)
        {
            GameObject go = t.owner;
            if (go.isAsset || go.sceneData == null)
            {
                return;
            }
            go.sceneData.roots.Remove(go);
            if (t.parentTransform == null)
            {
                go.sceneData.roots.Add(go);
            }
            else if (t.parentTransform.owner.sceneData != null && t.parentTransform.owner.sceneData != go.sceneData)
            {
                SetScene(go, t.parentTransform.owner.sceneData);
            }
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform.children)
            {
                SetScene(child.gameObject, scene);
            }
        }

        internal static void RunPendingStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in batch)
                {
                    c.startQueued = false;
                    if (c.started || c.isDestroyed || !c.EnabledSelf || !c.owner.activeInHierarchy)
                    {
                        continue;
                    }
                    c.started = true;
                    object result = MagicMethods.Call(c, "Start");
                    if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb && !mb.isDestroyed && mb.owner.activeInHierarchy)
                    {
                        Coroutines.Start(mb, routine);
                    }
                }
            }
        }

        // Calls Update, FixedUpdate or LateUpdate on every started, enabled component of an active object.
        internal static void CallScripts(string method)
        {
            if (scriptsDirty)
            {
                scripts.RemoveAll(c => c.isDestroyed);
                scriptsDirty = false;
            }
            foreach (Component c in scripts.ToArray())
            {
                if (c.started && !c.isDestroyed && c.EnabledSelf && c.owner.activeInHierarchy)
                {
                    MagicMethods.Call(c, method);
                }
            }
        }

        internal static void CallOnAll(string method)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed)
                    {
                        MagicMethods.Call(c, method);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.frameTime + delay));
            }
            else if (!pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Value <= Time.frameTime)
                {
                    pendingDestroys.Add(timedDestroys[i].Key);
                    timedDestroys.RemoveAt(i);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch)
                {
                    if (Object.IsAlive(o))
                    {
                        DestroyNow(o);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                Transform parent = go.transform.parentTransform;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                else if (go.sceneData != null)
                {
                    go.sceneData.roots.Remove(go);
                }
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                // Here a component on an asset is removed with no OnDisable or OnDestroy and no
                // error, unlike Unity, which refuses to destroy assets with Destroy and logs an
                // error.
                if (!c.owner.isAsset)
                {
                    DisableComponent(c);
                    if (c.awoken)
                    {
                        MagicMethods.Call(c, "OnDestroy");
                    }
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                c.owner.components.Remove(c);
                c.isDestroyed = true;
                scriptsDirty = true;
                version++;
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    MagicMethods.Call(obj, "OnDisable");
                    MagicMethods.Call(obj, "OnDestroy");
                }
                obj.isDestroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !go.isAsset)
                {
                    MagicMethods.Call(c, "OnDestroy");
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                c.isDestroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            objects.Remove(go);
            go.isDestroyed = true;
            scriptsDirty = true;
            version++;
        }

        internal static object NewUninitialized(Type type)
        {
            object o = RuntimeHelpers.GetUninitializedObject(type);
            if (o is Object uo)
            {
                uo.AssignNewId();
            }
            return o;
        }
    }
}
