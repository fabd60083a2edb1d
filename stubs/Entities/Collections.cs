// Stand-in for Unity.Collections, Unity.Jobs and Unity.Burst: NativeArray over a managed array, the
// allocator labels, the [ReadOnly] and [BurstCompile] markers, and job handles for jobs that run at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid,
        None,
        Temp,
        TempJob,
        Persistent
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] items;

        public NativeArray(int length, Allocator allocator)
        {
            items = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            items = (T[])array.Clone();
        }

        public int Length => items != null ? items.Length : 0;

        public bool IsCreated => items != null;

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public T[] ToArray()
        {
            return (T[])items.Clone();
        }

        public void Dispose()
        {
            items = null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)(items ?? Array.Empty<T>())).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableUnsafePtrRestrictionAttribute : Attribute
    {
    }
}

namespace Unity.Jobs
{
    // Jobs run when scheduled, so every handle is already complete.
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
    }
}
