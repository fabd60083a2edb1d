using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Tests on rects, edges included.
    /// </summary>
    public static class RectExtensions
    {
        public static bool IsOverlapping(this Rect rect, Rect other)
        {
            return rect.xMin <= other.xMax && other.xMin <= rect.xMax
                && rect.yMin <= other.yMax && other.yMin <= rect.yMax;
        }

        /// <summary>
        /// Whether the point's x and y lie in the rect; z is ignored.
        /// </summary>
        public static bool IsPointInside(this Rect rect, Vector3 point)
        {
            return point.x >= rect.xMin && point.x <= rect.xMax
                && point.y >= rect.yMin && point.y <= rect.yMax;
        }
    }
}
