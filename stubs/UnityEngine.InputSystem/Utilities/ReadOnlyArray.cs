// Stand-in for the Input System's ReadOnlyArray: a read-only snapshot of devices, controls, actions or bindings.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] items;

        public ReadOnlyArray(TValue[] array)
        {
            items = array;
        }

        public int Count => items == null ? 0 : items.Length;

        /// <summary>
        /// Unchecked: a bad index throws IndexOutOfRangeException, where the Input System throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TValue this[int index] => items[index];

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);
    }
}
