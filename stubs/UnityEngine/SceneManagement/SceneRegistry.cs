// Stand-in for Unity's build settings scene list: the start registers each scene by name, path and build index
// with a builder that creates the scene's objects when it loads (objects made while it runs belong to it).
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class SceneRegistry
    {
        internal sealed class Entry
        {
            internal string name;
            internal string path;
            internal int buildIndex;
            internal Action builder;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        // A scene registered again under the same name replaces the earlier one. Kept across Engine.Reset.
        public static void Register(string name, string path, int buildIndex, Action builder)
        {
            entries.RemoveAll(e => e.name == name);
            entries.Add(new Entry { name = name, path = path, buildIndex = buildIndex, builder = builder });
        }

        internal static Entry Find(string nameOrPath)
        {
            return entries.Find(e => e.name == nameOrPath || e.path == nameOrPath);
        }

        internal static Entry Find(int buildIndex)
        {
            return entries.Find(e => e.buildIndex == buildIndex);
        }
    }
}
