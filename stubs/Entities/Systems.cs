// Stand-in for Unity.Entities worlds and systems: the default world, created on first use with every ISystem
// struct found in the loaded game assemblies, updated each frame in group order; SystemState, SystemAPI,
// the end-of-simulation command buffers and the system-ordering attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using Unity.Jobs;
using Unity.Transforms;
using UnityEngine.StandIn;

namespace Unity.Entities
{
    public interface ISystem
    {
        void OnCreate(ref SystemState state)
        {
        }

        void OnUpdate(ref SystemState state)
        {
        }

        void OnDestroy(ref SystemState state)
        {
        }
    }

    public struct SystemState
    {
        internal World world;
        internal List<EntityQuery> required;

        public EntityManager EntityManager => world.EntityManager;

        public WorldUnmanaged WorldUnmanaged => world.Unmanaged;

        public JobHandle Dependency { get; set; }

        public EntityQuery GetEntityQuery(params ComponentType[] types) => world.EntityManager.CreateEntityQuery(types);

        public void RequireForUpdate(EntityQuery query) => required.Add(query);

        /// <summary>
        /// isReadOnly is ignored here. In Unity, a read-only lookup rejects writes when safety
        /// checks are on.
        /// </summary>
        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData => new ComponentLookup<T>(world.store);
    }

    public struct WorldUnmanaged
    {
        internal World world;
    }

    public class World : IDisposable
    {
        private static World defaultWorld;
        private static readonly Dictionary<Assembly, Type[]> systemTypes = new Dictionary<Assembly, Type[]>();

        // The world whose systems are running, read by SystemAPI and the job scheduling.
        internal static World updating;

        internal readonly EntityStore store = new EntityStore();
        internal readonly List<EntityCommandBuffer> pendingBuffers = new List<EntityCommandBuffer>();
        private readonly List<SystemEntry> systems = new List<SystemEntry>();

        private sealed class SystemEntry
        {
            public ISystem System;
            public SystemState State;
        }

        public World(string name)
        {
            Name = name;
            IsCreated = true;
            // Every world made here gets this singleton entity, with no command buffer system
            // behind it. In Unity the singleton exists only in a world where
            // EndSimulationEntityCommandBufferSystem was created.
            EntityManager.CreateEntity(typeof(EndSimulationEntityCommandBufferSystem.Singleton));
        }

        // The stand-in has no bootstrap: the default world is made, with its systems, when first asked for.
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                // A default world that was disposed is replaced by a new one here. In Unity,
                // disposing the default world leaves this property null.
                if (defaultWorld == null || !defaultWorld.IsCreated)
                {
                    defaultWorld = new World("Default World");
                    defaultWorld.AddSystems(FindSystemTypes());
                }
                return defaultWorld;
            }
            set { defaultWorld = value; }
        }

        public string Name { get; }

        public bool IsCreated { get; private set; }

        public EntityManager EntityManager => new EntityManager(this, store);

        public WorldUnmanaged Unmanaged => new WorldUnmanaged { world = this };

        public override string ToString() => Name;

        // Every ISystem struct in the stand-in and in the assemblies that use it, in update order: the
        // groups (simulation, transforms), then UpdateAfter inside a group.
        private static List<Type> FindSystemTypes()
        {
            Assembly standIn = typeof(World).Assembly;
            List<Type> found = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!systemTypes.TryGetValue(a, out Type[] types))
                {
                    types = Array.Empty<Type>();
                    if (a == standIn || a.GetReferencedAssemblies().Any(n => n.Name == standIn.GetName().Name))
                    {
                        types = a.GetTypes().Where(t => t.IsValueType && !t.IsGenericTypeDefinition && typeof(ISystem).IsAssignableFrom(t)).ToArray();
                    }
                    systemTypes[a] = types;
                }
                found.AddRange(types);
            }
            found = found.OrderBy(GroupRank).ThenBy(t => t == typeof(LocalToWorldSystem) ? 0 : 1).ThenBy(t => t.FullName).ToList();
            for (int pass = 0; pass < found.Count; pass++)
            {
                bool moved = false;
                foreach (Type t in found.ToArray())
                {
                    foreach (UpdateAfterAttribute after in t.GetCustomAttributes<UpdateAfterAttribute>())
                    {
                        moved |= MoveAfter(found, t, after.SystemType);
                    }
                }
                if (!moved)
                {
                    break;
                }
            }
            return found;
        }

        private static int GroupRank(Type system)
        {
            Type group = system.GetCustomAttribute<UpdateInGroupAttribute>()?.GroupType;
            // Any group other than TransformSystemGroup, including none, ranks with the simulation
            // systems. So systems in InitializationSystemGroup or PresentationSystemGroup do not
            // run before or after simulation as they do in Unity.
            return group == typeof(TransformSystemGroup) ? 2 : 1;
        }

        private static bool MoveAfter(List<Type> list, Type later, Type earlier)
        {
            int i = list.IndexOf(later);
            int j = list.IndexOf(earlier);
            if (i < 0 || j < 0 || i > j || GroupRank(later) != GroupRank(earlier))
            {
                return false;
            }
            list.RemoveAt(i);
            list.Insert(list.IndexOf(earlier) + 1, later);
            return true;
        }

        private void AddSystems(List<Type> types)
        {
            foreach (Type t in types)
            {
                SystemEntry entry = new SystemEntry
                {
                    System = (ISystem)Activator.CreateInstance(t),
                    State = new SystemState { world = this, required = new List<EntityQuery>() }
                };
                systems.Add(entry);
                Run(entry, (s, e) => s.OnCreate(ref e.State));
            }
        }

        private void Run(SystemEntry entry, Action<ISystem, SystemEntry> call)
        {
            World previous = updating;
            updating = this;
            try
            {
                call(entry.System, entry);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            finally
            {
                updating = previous;
            }
        }

        // Updates each system whose required queries all match something, then plays back the command
        // buffers made for the end of the simulation.
        public void Update()
        {
            foreach (SystemEntry entry in systems.ToArray())
            {
                // Only RequireForUpdate queries are checked, so a system with none updates every
                // frame. Unity also skips a system when all the queries it got from GetEntityQuery
                // are empty.
                if (entry.State.required.All(q => !q.IsEmpty))
                {
                    Run(entry, (s, e) => s.OnUpdate(ref e.State));
                }
            }
            EntityCommandBuffer[] buffers = pendingBuffers.ToArray();
            pendingBuffers.Clear();
            foreach (EntityCommandBuffer buffer in buffers)
            {
                try
                {
                    buffer.Playback(EntityManager);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        public void Dispose()
        {
            if (!IsCreated)
            {
                return;
            }
            foreach (SystemEntry entry in systems)
            {
                Run(entry, (s, e) => s.OnDestroy(ref e.State));
            }
            systems.Clear();
            IsCreated = false;
            if (defaultWorld == this)
            {
                defaultWorld = null;
            }
        }

        [LoopHook(LoopPhase.Reset)]
        private static void ResetWorlds()
        {
            defaultWorld?.Dispose();
            defaultWorld = null;
            updating = null;
        }

        [LoopHook(LoopPhase.Update)]
        private static void UpdateDefaultWorld()
        {
            if (defaultWorld != null && defaultWorld.IsCreated)
            {
                defaultWorld.Update();
            }
        }
    }

    public struct TimeData
    {
        public float DeltaTime;
        public double ElapsedTime;
    }

    // The game's systems read the running world through these, as the package's generated code would.
    public static class SystemAPI
    {
        private static World Current => World.updating ?? World.DefaultGameObjectInjectionWorld;

        /// <summary>
        /// ElapsedTime here is UnityEngine.Time.time, not the elapsed time of the world's own clock
        /// that Unity's SystemAPI.Time gives.
        /// </summary>
        public static TimeData Time => new TimeData { DeltaTime = UnityEngine.Time.deltaTime, ElapsedTime = UnityEngine.Time.time };

        public static RefRO<T> GetComponentRO<T>(Entity entity) where T : struct, IComponentData => new RefRO<T>(Current.store.Box(entity, typeof(T)));

        public static T GetSingleton<T>() where T : struct, IComponentData => Current.EntityManager.CreateEntityQuery(ComponentType.ReadOnly<T>()).GetSingleton<T>();
    }

    public abstract class ComponentSystemGroup
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class UpdateInGroupAttribute : Attribute
    {
        public UpdateInGroupAttribute(Type groupType)
        {
            GroupType = groupType;
        }

        public Type GroupType { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateAfterAttribute : Attribute
    {
        public UpdateAfterAttribute(Type systemType)
        {
            SystemType = systemType;
        }

        public Type SystemType { get; }
    }

    // Structural changes recorded during the update and made later, in sort-key order (stable).
    public struct EntityCommandBuffer : IDisposable
    {
        private List<(int sortKey, Action<EntityManager> apply)> commands;

        public EntityCommandBuffer(Allocator allocator)
        {
            commands = new List<(int, Action<EntityManager>)>();
        }

        private void Record(int sortKey, Action<EntityManager> apply) => commands.Add((sortKey, apply));

        public void Playback(EntityManager entityManager)
        {
            foreach ((int sortKey, Action<EntityManager> apply) command in commands.OrderBy(c => c.sortKey).ToArray())
            {
                command.apply(entityManager);
            }
            // Clearing makes a second Playback do nothing. Unity's default single-playback buffer
            // throws when it is played back twice.
            commands.Clear();
        }

        public void Dispose()
        {
            commands = null;
        }

        public ParallelWriter AsParallelWriter() => new ParallelWriter { buffer = this };

        public struct ParallelWriter
        {
            internal EntityCommandBuffer buffer;

            public void AddComponent<T>(int sortKey, Entity e) where T : struct, IComponentData => buffer.Record(sortKey, em => em.AddComponent<T>(e));

            public void RemoveComponent<T>(int sortKey, Entity e) where T : struct, IComponentData => buffer.Record(sortKey, em => em.RemoveComponent<T>(e));
        }
    }

    public class EndSimulationEntityCommandBufferSystem
    {
        // The system's singleton component: buffers made from it are played back when the world's update ends.
        public struct Singleton : IComponentData
        {
            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world)
            {
                EntityCommandBuffer buffer = new EntityCommandBuffer(Allocator.TempJob);
                world.world.pendingBuffers.Add(buffer);
                return buffer;
            }
        }
    }
}
