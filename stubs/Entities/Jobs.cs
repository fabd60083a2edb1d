// Stand-in for IJobEntity scheduling: ScheduleParallel executes the job at once on every entity
// that has the components its Execute method takes (by ref, in or by value), writing back the ref ones;
// disabled entities too when the job asks for them with [WithOptions].
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Unity.Jobs;

namespace Unity.Entities
{
    public interface IJobEntity
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ChunkIndexInQueryAttribute : Attribute
    {
    }

    [Flags]
    public enum EntityQueryOptions
    {
        Default = 0,
        IncludeDisabledEntities = 2
    }

    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class WithOptionsAttribute : Attribute
    {
        public WithOptionsAttribute(EntityQueryOptions options)
        {
            Options = options;
        }

        public EntityQueryOptions Options { get; }
    }

    public static class IJobEntityExtensions
    {
        /// <summary>
        /// dependsOn is ignored, and the job has run to its end on the calling thread before this
        /// returns, while the package schedules it on worker threads after its dependency.
        /// </summary>
        public static JobHandle ScheduleParallel<T>(this T job, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobEntity
        {
            JobEntityRunner.Run(job);
            return default(JobHandle);
        }
    }

    internal static class JobEntityRunner
    {
        private sealed class Plan
        {
            public MethodInfo Execute;
            public ParameterInfo[] Parameters;
            public ComponentType[] Query;
            public bool IncludeDisabled;
        }

        private static readonly Dictionary<Type, Plan> plans = new Dictionary<Type, Plan>();

        private static Plan PlanFor(Type jobType)
        {
            if (plans.TryGetValue(jobType, out Plan plan))
            {
                return plan;
            }
            MethodInfo execute = jobType.GetMethod("Execute", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            List<ComponentType> query = new List<ComponentType>();
            foreach (ParameterInfo p in execute.GetParameters())
            {
                Type t = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                if (typeof(IComponentData).IsAssignableFrom(t))
                {
                    query.Add(new ComponentType(t, p.IsIn ? ComponentType.AccessMode.ReadOnly : ComponentType.AccessMode.ReadWrite));
                }
            }
            EntityQueryOptions options = jobType.GetCustomAttribute<WithOptionsAttribute>()?.Options ?? EntityQueryOptions.Default;
            plan = new Plan
            {
                Execute = execute, Parameters = execute.GetParameters(), Query = query.ToArray(),
                IncludeDisabled = (options & EntityQueryOptions.IncludeDisabledEntities) != 0
            };
            plans[jobType] = plan;
            return plan;
        }

        internal static void Run(IJobEntity job)
        {
            Plan plan = PlanFor(job.GetType());
            EntityStore store = (World.updating ?? World.DefaultGameObjectInjectionWorld).store;
            List<Entity> entities = store.Query(plan.Query, plan.IncludeDisabled);
            object[] args = new object[plan.Parameters.Length];
            for (int n = 0; n < entities.Count; n++)
            {
                Entity e = entities[n];
                for (int i = 0; i < args.Length; i++)
                {
                    ParameterInfo p = plan.Parameters[i];
                    Type t = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                    // Every int parameter gets the entity's position in this query's result, such
                    // as 0, 1 and 2 for three matches, not the chunk index the package passes for
                    // [ChunkIndexInQuery].
                    args[i] = t == typeof(Entity) ? e : t == typeof(int) ? (object)n : store.Box(e, t);
                }
                try
                {
                    plan.Execute.Invoke(job, args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
                }
                for (int i = 0; i < args.Length; i++)
                {
                    ParameterInfo p = plan.Parameters[i];
                    if (p.ParameterType.IsByRef && !p.IsIn && args[i] is IComponentData)
                    {
                        store.Set(e, p.ParameterType.GetElementType(), args[i]);
                    }
                }
            }
        }
    }
}
