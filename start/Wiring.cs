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
