// Stand-in for Unity.Transforms and Unity.Entities baking: LocalTransform/LocalToWorld with the system that
// builds one from the other, and bakers (Baker<T>) that the start runs over a GameObject hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace Unity.Transforms
{
    [Serializable]
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public float Scale;
        public quaternion Rotation;

        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale) => new LocalTransform { Position = position, Scale = scale, Rotation = rotation };

        public float4x4 ToMatrix() => float4x4.TRS(Position, Rotation, new float3(Scale, Scale, Scale));
    }

    [Serializable]
    public struct LocalToWorld : IComponentData
    {
        public float4x4 Value;

        public float3 Position => Value.c3.xyz;
    }

    public class TransformSystemGroup : ComponentSystemGroup
    {
    }

    // Writes LocalToWorld from LocalTransform (no parents in the stand-in).
    [UpdateInGroup(typeof(TransformSystemGroup))]
    public partial struct LocalToWorldSystem : ISystem
    {
        public void OnUpdate(ref SystemState state)
        {
            EntityManager em = state.EntityManager;
            foreach (Entity e in em.store.Query(new ComponentType[] { typeof(LocalTransform), typeof(LocalToWorld) }))
            {
                em.SetComponentData(e, new LocalToWorld { Value = em.GetComponentData<LocalTransform>(e).ToMatrix() });
            }
        }
    }
}

namespace Unity.Entities
{
    [Flags]
    public enum TransformUsageFlags
    {
        None = 0,
        Renderable = 1,
        Dynamic = 2,
        WorldSpace = 4,
        NonUniformScale = 8,
        ManualOverride = 16
    }

    public abstract class IBaker
    {
        internal BakingStandIn.Context context;
        internal GameObject current;

        internal abstract void BakeComponent(Component authoring);

        public Entity GetEntity(TransformUsageFlags flags) => context.EntityFor(current, flags);

        public void AddComponent<T>(Entity entity, in T component) where T : struct, IComponentData => context.World.EntityManager.AddComponentData(entity, component);
    }

    public abstract class Baker<TAuthoringType> : IBaker where TAuthoringType : Component
    {
        public abstract void Bake(TAuthoringType authoring);

        internal override void BakeComponent(Component authoring) => Bake((TAuthoringType)authoring);
    }

    // What the editor's baking would do, for the start: every Baker<T> in the loaded assemblies runs on each
    // T found in a hierarchy, making one entity per GameObject (Disabled if the GameObject is inactive).
    public static class BakingStandIn
    {
        private static Dictionary<Type, List<Type>> bakers;
        private static int assembliesSeen;

        internal sealed class Context
        {
            public World World;
            public readonly Dictionary<GameObject, Entity> Entities = new Dictionary<GameObject, Entity>();

            public Entity EntityFor(GameObject go, TransformUsageFlags flags)
            {
                EntityManager em = World.EntityManager;
                if (!Entities.TryGetValue(go, out Entity e))
                {
                    e = em.CreateEntity();
                    Entities[go] = e;
                    if (!go.activeInHierarchy)
                    {
                        em.AddComponent<Disabled>(e);
                    }
                }
                // Any flag other than None gives both LocalTransform and LocalToWorld, with a
                // uniform scale taken from lossyScale.x. Unity's baking picks the transform
                // components from the flags and adds LocalTransform only for dynamic entities.
                if (flags != TransformUsageFlags.None && !em.HasComponent<Unity.Transforms.LocalTransform>(e))
                {
                    Transform t = go.transform;
                    Unity.Transforms.LocalTransform local = Unity.Transforms.LocalTransform.FromPositionRotationScale(t.position, t.rotation, t.lossyScale.x);
                    em.AddComponentData(e, local);
                    em.AddComponentData(e, new Unity.Transforms.LocalToWorld { Value = local.ToMatrix() });
                }
                return e;
            }
        }

        // Bakes root and its children into world (the default world when null); returns each baked
        // GameObject's entity.
        public static IReadOnlyDictionary<GameObject, Entity> BakeHierarchy(GameObject root, World world = null)
        {
            Context context = new Context { World = world ?? World.DefaultGameObjectInjectionWorld };
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                foreach (Type bakerType in BakersFor(c.GetType()))
                {
                    IBaker baker = (IBaker)Activator.CreateInstance(bakerType, true);
                    baker.context = context;
                    baker.current = c.gameObject;
                    baker.BakeComponent(c);
                }
            }
            return context.Entities;
        }

        private static IEnumerable<Type> BakersFor(Type authoring)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (bakers == null || assemblies.Length != assembliesSeen)
            {
                assembliesSeen = assemblies.Length;
                bakers = new Dictionary<Type, List<Type>>();
                string standIn = typeof(IBaker).Assembly.GetName().Name;
                foreach (Assembly a in assemblies.Where(a => a.GetReferencedAssemblies().Any(n => n.Name == standIn)))
                {
                    foreach (Type t in a.GetTypes().Where(t => !t.IsAbstract && typeof(IBaker).IsAssignableFrom(t)))
                    {
                        Type b = t.BaseType;
                        while (!(b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Baker<>)))
                        {
                            b = b.BaseType;
                        }
                        Type target = b.GetGenericArguments()[0];
                        if (!bakers.TryGetValue(target, out List<Type> list))
                        {
                            bakers[target] = list = new List<Type>();
                        }
                        list.Add(t);
                    }
                }
            }
            // Base types are walked, so a Baker<T> here also runs on components derived from T. In
            // Unity that needs BakeDerivedTypes on the baker.
            for (Type t = authoring; t != null; t = t.BaseType)
            {
                if (bakers.TryGetValue(t, out List<Type> list))
                {
                    foreach (Type b in list)
                    {
                        yield return b;
                    }
                }
            }
        }
    }
}
