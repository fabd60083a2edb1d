// Stand-in for UnityEngine.GameObject: a list of components led by its Transform, active state with
// Awake/OnEnable/OnDisable cascading through the hierarchy, layer, tag, scene, and the find by tag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isAsset;
        private bool active = true;
        private Transform cachedTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            World.Register(this);
            Type transformType = typeof(Transform);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (typeof(Transform).IsAssignableFrom(t))
                    {
                        transformType = t;
                    }
                }
            }
            cachedTransform = (Transform)World.CreateComponent(this, transformType);
            this.components.Add(cachedTransform);
            World.ComponentsChanged(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return cachedTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here; Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here; setting a tag that is not defined throws in Unity.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return active; }
        }

        // Assets (prefabs) are in no hierarchy: never active there, though searches inside them follow activeSelf.
        public bool activeInHierarchy
        {
            get { return !isAsset && ActiveChain; }
        }

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = cachedTransform; t != null; t = t.parentTransform)
                {
                    if (!t.owner.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Scene scene
        {
            get { return sceneData != null ? new Scene(sceneData.handle) : default(Scene); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive && !activeInHierarchy)
            {
                World.DeactivateTree(this);
            }
            else if (!wasActive && activeInHierarchy)
            {
                World.ActivateTree(this);
            }
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        public bool CompareTag(string tag)
        {
            // Plain string comparison; Unity logs an error for a tag that is not defined.
            return this.tag == tag;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = cachedTransform;
            replacement.CopyHierarchyFrom(old);
            components[0] = replacement;
            cachedTransform = replacement;
            old.isDestroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsInstanceOfType(cachedTransform))
            {
                return cachedTransform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component c = World.CreateComponent(this, componentType);
            if (c is Transform tr)
            {
                ReplaceTransform(tr);
                World.ComponentsChanged(this);
                return tr;
            }
            components.Add(c);
            World.ComponentsChanged(this);
            World.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || ActiveChain)
            {
                T own = GetComponent<T>();
                if (own != null)
                {
                    return own;
                }
            }
            foreach (Transform child in cachedTransform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(includeInactive, list);
            return list.ToArray();
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (includeInactive || ActiveChain)
            {
                foreach (Component c in components)
                {
                    if (c is T t)
                    {
                        results.Add(t);
                    }
                }
            }
            foreach (Transform child in cachedTransform.children)
            {
                child.gameObject.CollectInChildren(includeInactive, results);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = cachedTransform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.ActiveChain)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in World.LiveObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
