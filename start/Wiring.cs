// Stands in for Unity's inspector: sets the serialized fields (private [SerializeField] ones too) that the
// editor would have filled in on scene objects and assets, and makes the plain objects the scenes are built of.
using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static class Wiring
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Sets a serialized field by name on target, looking through its base classes (for a [field: SerializeField]
        // property, its backing field).
        public static T Set<T>(T target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
            return target;
        }

        public static object Get(object target, string name)
        {
            return Field(target, name).GetValue(target);
        }

        private static FieldInfo Field(object target, string name)
        {
            foreach (string n in new[] { name, "<" + name + ">k__BackingField" })
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(n, Flags | BindingFlags.DeclaredOnly);
                    if (f != null)
                    {
                        return f;
                    }
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // What Unity's serializer does on load: serialized lists, arrays, strings and [Serializable] plain objects
        // left null get their empty value. Runs over every component of the tree under root.
        public static void Fill(GameObject root)
        {
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                FillObject(b, 0);
            }
        }

        private static void FillObject(object target, int depth)
        {
            if (target == null || depth > 4)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        if (ft == typeof(string))
                        {
                            value = "";
                        }
                        else if (ft.IsArray)
                        {
                            value = Array.CreateInstance(ft.GetElementType(), 0);
                        }
                        else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface || typeof(Delegate).IsAssignableFrom(ft))
                        {
                            continue;
                        }
                        else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) || ft.IsDefined(typeof(SerializableAttribute), false))
                        {
                            if (ft.GetConstructor(Type.EmptyTypes) == null)
                            {
                                continue;
                            }
                            value = Activator.CreateInstance(ft);
                        }
                        else
                        {
                            continue;
                        }
                        f.SetValue(target, value);
                    }
                    if (!ft.IsValueType && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsArray && !ft.IsGenericType)
                    {
                        FillObject(value, depth + 1);
                    }
                }
            }
        }

        // A new object under parent (a root when parent is null), at a local position, on a layer.
        public static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, int layer = 0)
        {
            GameObject go = new GameObject(name);
            go.layer = layer;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        // A UI object: a RectTransform under parent.
        public static GameObject MakeUI(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.layer = 5;
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
