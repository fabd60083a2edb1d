using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Easing curves over t from 0 to 1.
    /// </summary>
    public static class Graph
    {
        /// <summary>
        /// Fast start, slow finish: 1 - (1 - t)^power.
        /// </summary>
        public static float EaseOutQuart(float t, float power)
        {
            return 1f - Mathf.Pow(1f - Mathf.Clamp01(t), power);
        }

        /// <summary>
        /// Slow start, fast finish: t^3.
        /// </summary>
        public static float EaseInCubic(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * t;
        }
    }
}
