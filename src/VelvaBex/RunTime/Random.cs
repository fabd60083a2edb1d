using System.Collections.Generic;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Random picks on the engine's generator.
    /// </summary>
    public static class Random
    {
        public static float Range(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// One element of list chosen at random.
        /// </summary>
        public static T PickRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
