// Stand-in for UnityEngine.Splines: a spline is a list of knots; positions are evaluated along a Catmull-Rom
// curve through the knots, with t spread over the curve's length (measured by sampling).
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    /// <summary>
    /// This knot carries only a position; the Splines package's BezierKnot also has TangentIn,
    /// TangentOut and Rotation, which shape its Bézier segments.
    /// </summary>
    public struct BezierKnot
    {
        public float3 Position;

        public BezierKnot(float3 position)
        {
            Position = position;
        }
    }

    public class Spline
    {
        private const int Steps = 16;
        private readonly List<BezierKnot> knots = new List<BezierKnot>();

        public void Add(BezierKnot knot)
        {
            knots.Add(knot);
        }

        public float GetLength()
        {
            float length = 0f;
            for (int s = 0; s < Segments; s++)
            {
                length += SegmentLength(s);
            }
            return length;
        }

        private int Segments => Mathf.Max(0, knots.Count - 1);

        private Vector3 Knot(int i)
        {
            float3 p = knots[Mathf.Clamp(i, 0, knots.Count - 1)].Position;
            return new Vector3(p.x, p.y, p.z);
        }

        private Vector3 SegmentPoint(int s, float u)
        {
            Vector3 p0 = Knot(s - 1), p1 = Knot(s), p2 = Knot(s + 1), p3 = Knot(s + 2);
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }

        private float SegmentLength(int s)
        {
            float length = 0f;
            Vector3 prev = SegmentPoint(s, 0f);
            for (int k = 1; k <= Steps; k++)
            {
                Vector3 next = SegmentPoint(s, (float)k / Steps);
                length += Vector3.Distance(prev, next);
                prev = next;
            }
            return length;
        }

        internal Vector3 Evaluate(float t)
        {
            if (knots.Count == 0)
            {
                return Vector3.zero;
            }
            if (Segments == 0)
            {
                return Knot(0);
            }
            float target = Mathf.Clamp01(t) * GetLength();
            for (int s = 0; s < Segments; s++)
            {
                float len = SegmentLength(s);
                if (target <= len || s == Segments - 1)
                {
                    return SegmentPoint(s, len > 0f ? Mathf.Clamp01(target / len) : 0f);
                }
                target -= len;
            }
            return Knot(knots.Count - 1);
        }
    }

    public class SplineContainer : MonoBehaviour
    {
        [SerializeField] private Spline spline = new Spline();

        public Spline Spline
        {
            get { return spline; }
            set { spline = value; }
        }
    }

    public static class SplineUtility
    {
        public static float3 EvaluatePosition(Spline spline, float t)
        {
            Vector3 p = spline.Evaluate(t);
            return new float3(p.x, p.y, p.z);
        }
    }
}
