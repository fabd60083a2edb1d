// Stand-in for Unity's message dispatch: finds a script's Awake, Start, Update, OnTriggerEnter2D... by name
// (private ones too, the most derived declaration winning), caches the lookup, calls it and logs what it throws.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class MagicMethods
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly Dictionary<Type, bool> hasUpdates = new Dictionary<Type, bool>();

        internal static MethodInfo Find(Type type, string name, bool allowArg = false)
        {
            if (cache.TryGetValue((type, name, allowArg), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= (allowArg ? 1 : 0) && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[(type, name, allowArg)] = found;
            return found;
        }

        internal static bool Has(Type type, string name)
        {
            return Find(type, name) != null;
        }

        internal static bool HasUpdates(Type type)
        {
            if (!hasUpdates.TryGetValue(type, out bool result))
            {
                result = Has(type, "Update") || Has(type, "FixedUpdate") || Has(type, "LateUpdate");
                hasUpdates[type] = result;
            }
            return result;
        }

        // Calls the named method with no argument (or with arg when it takes one); returns what it returns.
        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            if (m == null)
            {
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (!ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    return null;
                }
                args = new[] { arg };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Sends a message (OnTriggerEnter2D, OnCollisionExit2D...) to each script on the object; disabled
        // scripts get it too when includeDisabled, as Unity does for physics messages.
        internal static void Send(GameObject go, string name, object arg = null, bool includeDisabled = false)
        {
            if (!Object.IsAlive(go) || go.isAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!c.isDestroyed && (includeDisabled || c.EnabledSelf) && Find(c.GetType(), name, arg != null) != null)
                {
                    Call(c, name, arg);
                }
            }
        }
    }
}
