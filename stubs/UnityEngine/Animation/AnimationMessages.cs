// Stand-in for Unity's messages to scripts by method name (OnParticleSystemStopped): calls the named method,
// public or not, on every MonoBehaviour of the GameObject, with a default argument if it takes one.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// For each MonoBehaviour, Send invokes only the first method of that name with at most one
    /// parameter, searching from the behaviour's own type up through its bases below MonoBehaviour.
    /// </summary>
    internal static class AnimationMessages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Send(GameObject go, string method)
        {
            if (go == null || string.IsNullOrEmpty(method))
            {
                return;
            }
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = Find(t, method);
                    if (m == null)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = ps.Length == 0 ? null : new[] { Argument(ps[0].ParameterType) };
                    m.Invoke(mb, args);
                    break;
                }
            }
        }

        private static MethodInfo Find(Type t, string method)
        {
            foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
            {
                if (m.Name == method && m.GetParameters().Length <= 1)
                {
                    return m;
                }
            }
            return null;
        }

        private static object Argument(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
