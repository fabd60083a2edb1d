// Stand-in for UnityEngine.ScriptableObject: data assets made with CreateInstance, which get Awake and OnEnable
// (after the start's asset block when made inside one) and OnDisable/OnDestroy when destroyed.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.FillDefaults(so);
            World.ScriptableObjectCreated(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
