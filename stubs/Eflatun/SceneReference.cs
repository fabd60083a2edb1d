// Stand-in for Eflatun.SceneReference: a scene named by its asset path; the build index comes from the
// stand-in's scene registry (the start's build settings) and the name from the path's file name.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Eflatun.SceneReference
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] private string path;

        public SceneReference()
        {
        }

        public static SceneReference FromScenePath(string scenePath)
        {
            return new SceneReference { path = scenePath };
        }

        public string Name
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(path); }
        }

        public int BuildIndex
        {
            get { return SceneRegistry.Find(path)?.buildIndex ?? -1; }
        }

        public override string ToString()
        {
            return path;
        }
    }
}
