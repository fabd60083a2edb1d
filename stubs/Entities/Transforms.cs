// Stand-in for Unity.Transforms and Unity.Entities baking: LocalTransform/LocalToWorld with the system that
// builds one from the other, and the baker base (Baker<T>) that the game's bakers derive from.
using System;
using System.Collections.Generic;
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

        public Entity GetEntity(TransformUsageFlags flags) => context.EntityFor(current, flags);

        public void AddComponent<T>(Entity entity, in T component) where T : struct, IComponentData => context.World.EntityManager.AddComponentData(entity, component);
    }

    public abstract class Baker<TAuthoringType> : IBaker where TAuthoringType : Component
    {
        public abstract void Bake(TAuthoringType authoring);
    }

    // The context a baker works in: one entity per GameObject (Disabled if the GameObject is inactive).
    public static class BakingStandIn
    {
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
    }
}
