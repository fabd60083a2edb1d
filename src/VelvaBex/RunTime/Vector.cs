using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Vector helpers; Add and Translate also read as extensions on Vector2.
    /// </summary>
    public static class Vector
    {
        /// <summary>
        /// a plus the x and y of b; b's z is dropped.
        /// </summary>
        public static Vector2 Add(this Vector2 a, Vector3 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        /// <summary>
        /// The same x and y as a Vector3 at depth z.
        /// </summary>
        public static Vector3 Translate(this Vector2 vector, float z = 0)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }
}
