// Stand-in for UnityEngine.Pool.ObjectPool<T>: a stack of released items handed out again by Get, new ones made
// by createFunc, with the get/release/destroy callbacks, the double-release check and the size limit.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> inactive;
        private readonly Func<T> createFunc;
        private readonly Action<T> actionOnGet;
        private readonly Action<T> actionOnRelease;
        private readonly Action<T> actionOnDestroy;
        private readonly bool collectionCheck;
        private readonly int maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            // Only createFunc is checked here; Unity's pool also throws an ArgumentException when
            // maxSize is zero or below.
            if (createFunc == null)
            {
                throw new ArgumentNullException(nameof(createFunc));
            }
            this.createFunc = createFunc;
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
            this.actionOnDestroy = actionOnDestroy;
            this.collectionCheck = collectionCheck;
            this.maxSize = maxSize;
            inactive = new Stack<T>(defaultCapacity);
        }

        public int CountAll { get; private set; }

        public int CountInactive
        {
            get { return inactive.Count; }
        }

        public T Get()
        {
            T item;
            if (inactive.Count == 0)
            {
                item = createFunc();
                CountAll++;
            }
            else
            {
                item = inactive.Pop();
            }
            actionOnGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (collectionCheck && inactive.Count > 0 && inactive.Contains(element))
            {
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            actionOnRelease?.Invoke(element);
            if (CountInactive < maxSize)
            {
                inactive.Push(element);
            }
            else
            {
                CountAll--;
                actionOnDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            if (actionOnDestroy != null)
            {
                foreach (T item in inactive)
                {
                    actionOnDestroy(item);
                }
            }
            inactive.Clear();
            CountAll = 0;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
