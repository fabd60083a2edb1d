// Stand-in for UnityEngine.SceneManagement.Scene: a handle to a loaded scene (name, path, build index,
// its root GameObjects), backed by the core's scene table.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal string path;
        internal int buildIndex;
        internal bool isLoaded;
        internal bool valid = true;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int sceneHandle;

        internal Scene(int handle)
        {
            sceneHandle = handle;
        }

        internal SceneData Data
        {
            get { return SceneManager.DataOf(sceneHandle); }
        }

        public string name
        {
            get { return Data?.name; }
        }

        public string path
        {
            get { return Data?.path; }
        }

        public int buildIndex
        {
            get { return Data != null ? Data.buildIndex : -1; }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.isLoaded; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return Data != null ? Data.roots.ToArray() : new GameObject[0];
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.sceneHandle == rhs.sceneHandle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.sceneHandle != rhs.sceneHandle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.sceneHandle == sceneHandle;
        }

        public override int GetHashCode()
        {
            return sceneHandle;
        }
    }
}
