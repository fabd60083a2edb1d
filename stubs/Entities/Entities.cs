// Stand-in for Unity.Entities: entities holding boxed component structs, queries over them (entities with
// Disabled left out unless asked for), the entity manager, component lookups and RefRO views.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Unity.Entities
{
    public interface IComponentData
    {
    }

    // Tag that takes an entity out of every query that does not ask for it.
    public struct Disabled : IComponentData
    {
    }

    [Serializable]
    public struct Entity : IEquatable<Entity>
    {
        public int Index;
        public int Version;

        public static Entity Null => default(Entity);

        public static bool operator ==(Entity a, Entity b) => a.Index == b.Index && a.Version == b.Version;
        public static bool operator !=(Entity a, Entity b) => !(a == b);
        public bool Equals(Entity other) => this == other;
        public override bool Equals(object o) => o is Entity other && this == other;
        public override int GetHashCode() => Index * 397 ^ Version;
        public override string ToString() => Index == 0 ? "Entity.Null" : $"Entity({Index}:{Version})";
    }

    public struct ComponentType
    {
        public enum AccessMode
        {
            ReadWrite,
            ReadOnly,
            Exclude
        }

        internal Type type;
        public AccessMode AccessModeType;

        public ComponentType(Type type, AccessMode accessMode = AccessMode.ReadWrite)
        {
            this.type = type;
            AccessModeType = accessMode;
        }

        public static ComponentType ReadOnly<T>() => new ComponentType(typeof(T), AccessMode.ReadOnly);

        public static implicit operator ComponentType(Type type) => new ComponentType(type);

        public override string ToString() => type.Name + (AccessModeType == AccessMode.ReadWrite ? "" : " [" + AccessModeType + "]");
    }

    // The entities of one world and their components, each component a boxed struct keyed by its type.
    internal sealed class EntityStore
    {
        // Shared by every world, so an Entity kept from an earlier world never names one of a later world.
        private static int nextIndex;
        private readonly Dictionary<int, Dictionary<Type, object>> entities = new Dictionary<int, Dictionary<Type, object>>();
        private readonly List<int> order = new List<int>();

        internal Entity Create()
        {
            // Indices only grow and Version stays 1, so a destroyed entity's index is never used
            // again; the package reuses indices and raises the version on each reuse.
            Entity e = new Entity { Index = ++nextIndex, Version = 1 };
            entities[e.Index] = new Dictionary<Type, object>();
            order.Add(e.Index);
            return e;
        }

        internal bool Exists(Entity e)
        {
            return e.Version == 1 && entities.ContainsKey(e.Index);
        }

        internal void Destroy(Entity e)
        {
            if (entities.Remove(e.Index))
            {
                order.Remove(e.Index);
            }
        }

        internal Dictionary<Type, object> Components(Entity e)
        {
            if (!Exists(e))
            {
                throw new ArgumentException($"{e} does not exist.");
            }
            return entities[e.Index];
        }

        internal bool Has(Entity e, Type type)
        {
            return Exists(e) && entities[e.Index].ContainsKey(type);
        }

        internal object Box(Entity e, Type type)
        {
            if (!Components(e).TryGetValue(type, out object box))
            {
                throw new ArgumentException($"{e} has no component {type.Name}.");
            }
            return box;
        }

        internal bool Add(Entity e, Type type, object value)
        {
            Dictionary<Type, object> components = Components(e);
            if (components.ContainsKey(type))
            {
                return false;
            }
            components[type] = value ?? Activator.CreateInstance(type);
            return true;
        }

        internal void Set(Entity e, Type type, object value)
        {
            Box(e, type);
            entities[e.Index][type] = value;
        }

        internal bool Remove(Entity e, Type type)
        {
            return Components(e).Remove(type);
        }

        internal List<Entity> Query(ComponentType[] types, bool includeDisabled = false)
        {
            bool withDisabled = includeDisabled;
            foreach (ComponentType t in types)
            {
                withDisabled |= t.type == typeof(Disabled) && t.AccessModeType != ComponentType.AccessMode.Exclude;
            }
            List<Entity> result = new List<Entity>();
            // Matches come in the order the entities were created, while the package's queries go
            // chunk by chunk, which groups entities by archetype.
            foreach (int index in order)
            {
                Dictionary<Type, object> components = entities[index];
                bool match = withDisabled || !components.ContainsKey(typeof(Disabled));
                for (int i = 0; match && i < types.Length; i++)
                {
                    bool has = components.ContainsKey(types[i].type);
                    match = types[i].AccessModeType == ComponentType.AccessMode.Exclude ? !has : has;
                }
                if (match)
                {
                    result.Add(new Entity { Index = index, Version = 1 });
                }
            }
            return result;
        }
    }

    public struct EntityManager
    {
        internal EntityStore store;
        internal World world;

        internal EntityManager(World world, EntityStore store)
        {
            this.world = world;
            this.store = store;
        }

        public Entity CreateEntity(params ComponentType[] types)
        {
            Entity e = store.Create();
            foreach (ComponentType t in types)
            {
                store.Add(e, t.type, null);
            }
            return e;
        }

        public bool Exists(Entity entity) => store.Exists(entity);

        public void DestroyEntity(Entity entity) => store.Destroy(entity);

        public bool AddComponent<T>(Entity entity) where T : struct => store.Add(entity, typeof(T), null);

        public bool AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            bool added = store.Add(entity, typeof(T), componentData);
            if (!added)
            {
                SetComponentData(entity, componentData);
            }
            return added;
        }

        public bool RemoveComponent<T>(Entity entity) => store.Remove(entity, typeof(T));

        public bool HasComponent<T>(Entity entity) => store.Has(entity, typeof(T));

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData => (T)store.Box(entity, typeof(T));

        // Written into the stored box, so RefRO views handed out earlier see the new value.
        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            Unsafe.Unbox<T>(store.Box(entity, typeof(T))) = componentData;
        }

        public EntityQuery CreateEntityQuery(params ComponentType[] types) => new EntityQuery(store, types);
    }

    public sealed class EntityQuery
    {
        private readonly EntityStore store;
        private readonly ComponentType[] types;

        internal EntityQuery(EntityStore store, ComponentType[] types)
        {
            this.store = store;
            this.types = (ComponentType[])types.Clone();
        }

        public bool IsEmpty => store.Query(types).Count == 0;

        /// <summary>
        /// The package's version skips change and shared-component filters, but this stub has no
        /// filters, so it gives the same answer as IsEmpty.
        /// </summary>
        public bool IsEmptyIgnoreFilter => IsEmpty;

        public Entity GetSingletonEntity()
        {
            List<Entity> found = store.Query(types);
            if (found.Count != 1)
            {
                throw new InvalidOperationException($"GetSingleton() requires exactly one entity to match the query, but there are {found.Count}.");
            }
            return found[0];
        }

        public T GetSingleton<T>() where T : struct, IComponentData => (T)store.Box(GetSingletonEntity(), typeof(T));
    }

    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        private readonly EntityStore store;

        internal ComponentLookup(EntityStore store)
        {
            this.store = store;
        }

        public bool HasComponent(Entity entity) => store.Has(entity, typeof(T));
    }

    public readonly struct RefRO<T> where T : struct, IComponentData
    {
        private readonly object box;

        internal RefRO(object box)
        {
            this.box = box;
        }

        public ref readonly T ValueRO => ref Unsafe.Unbox<T>(box);
    }
}
