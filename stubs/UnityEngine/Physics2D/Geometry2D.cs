// Stand-in for Box2D's shape maths under Unity's Physics2D: every collider is a set of convex pieces (a point,
// a segment or a polygon, rounded by a radius), tested against each other through their Minkowski difference.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    // A convex core (1, 2 or more counter-clockwise vertices) grown by a radius: circle, capsule, box, triangle.
    internal sealed class Piece2D
    {
        public Vector2[] Verts;
        public float Radius;
        public Vector2 Min;
        public Vector2 Max;

        public Piece2D(Vector2[] verts, float radius)
        {
            Verts = Geometry2D.MakeCcw(verts);
            Radius = radius;
            Min = Max = Verts[0];
            foreach (Vector2 v in Verts)
            {
                Min = Vector2.Min(Min, v);
                Max = Vector2.Max(Max, v);
            }
            Vector2 r = new Vector2(radius, radius);
            Min -= r;
            Max += r;
        }

        public bool BoundsOverlap(Vector2 min, Vector2 max, float margin)
        {
            return Min.x <= max.x + margin && Max.x >= min.x - margin && Min.y <= max.y + margin && Max.y >= min.y - margin;
        }
    }

    internal struct CastResult2D
    {
        public bool Hit;
        public bool StartedInside;
        public float Distance;
        public Vector2 Normal;
    }

    internal static class Geometry2D
    {
        // Touching within this distance counts as overlapping (as Box2D's tolerances do).
        public const float Touch = 1e-4f;

        public static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        public static Vector2[] MakeCcw(Vector2[] verts)
        {
            if (verts.Length < 3)
            {
                return verts;
            }
            float area = 0f;
            for (int i = 0; i < verts.Length; i++)
            {
                area += Cross(verts[i], verts[(i + 1) % verts.Length]);
            }
            if (area < 0f)
            {
                Vector2[] reversed = (Vector2[])verts.Clone();
                Array.Reverse(reversed);
                return reversed;
            }
            return verts;
        }

        public static Vector2 EdgeNormal(Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            return new Vector2(e.y, -e.x).normalized;
        }

        public static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float len2 = e.sqrMagnitude;
            if (len2 < 1e-12f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector2.Dot(p - a, e) / len2);
            return a + e * t;
        }

        // Where the origin lies against a core: its distance to the core's boundary, whether it is inside,
        // and the unit normal pointing out of the core at the nearest feature.
        public static void PointQuery(Vector2[] v, out bool inside, out float dist, out Vector2 outward)
        {
            int n = v.Length;
            inside = false;
            if (n >= 3)
            {
                float maxS = float.NegativeInfinity;
                Vector2 maxN = Vector2.up;
                for (int i = 0; i < n; i++)
                {
                    Vector2 en = EdgeNormal(v[i], v[(i + 1) % n]);
                    float s = -Vector2.Dot(en, v[i]);
                    if (s > maxS)
                    {
                        maxS = s;
                        maxN = en;
                    }
                }
                if (maxS <= 0f)
                {
                    inside = true;
                    dist = -maxS;
                    outward = maxN;
                    return;
                }
            }
            float best = float.PositiveInfinity;
            Vector2 bestQ = v[0];
            int bestEdge = 0;
            int edges = n == 1 ? 1 : n;
            for (int i = 0; i < edges; i++)
            {
                Vector2 q = ClosestOnSegment(Vector2.zero, v[i], v[(i + 1) % n]);
                float d = q.sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    bestQ = q;
                    bestEdge = i;
                }
            }
            dist = (float)Math.Sqrt(best);
            if (dist > 1e-7f)
            {
                outward = -bestQ / dist;
            }
            else if (n >= 2)
            {
                outward = EdgeNormal(v[bestEdge], v[(bestEdge + 1) % n]);
            }
            else
            {
                outward = Vector2.up;
            }
        }

        // Minkowski difference b - a of two cores (convex hull of all vertex differences).
        public static Vector2[] Difference(Vector2[] b, Vector2[] a)
        {
            if (a.Length == 1)
            {
                Vector2[] moved = new Vector2[b.Length];
                for (int i = 0; i < b.Length; i++)
                {
                    moved[i] = b[i] - a[0];
                }
                return moved;
            }
            List<Vector2> points = new List<Vector2>(a.Length * b.Length);
            foreach (Vector2 pb in b)
            {
                foreach (Vector2 pa in a)
                {
                    points.Add(pb - pa);
                }
            }
            return Hull(points);
        }

        // Convex hull, counter-clockwise, collinear points dropped (monotone chain).
        public static Vector2[] Hull(List<Vector2> points)
        {
            points.Sort((p, q) => p.x != q.x ? p.x.CompareTo(q.x) : p.y.CompareTo(q.y));
            int n = points.Count;
            Vector2[] h = new Vector2[2 * n];
            int k = 0;
            for (int i = 0; i < n; i++)
            {
                while (k >= 2 && Cross(h[k - 1] - h[k - 2], points[i] - h[k - 2]) <= 1e-9f) k--;
                h[k++] = points[i];
            }
            for (int i = n - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && Cross(h[k - 1] - h[k - 2], points[i] - h[k - 2]) <= 1e-9f) k--;
                h[k++] = points[i];
            }
            int count = Math.Max(1, k - 1);
            if (count == 2 && (h[0] - h[1]).sqrMagnitude < 1e-14f)
            {
                count = 1;
            }
            Vector2[] result = new Vector2[count];
            Array.Copy(h, result, count);
            return result;
        }

        // Separation of two pieces (negative when they overlap) and the unit normal pointing from a towards b.
        public static float Separation(Piece2D a, Piece2D b, out Vector2 normal)
        {
            Vector2[] m = Difference(b.Verts, a.Verts);
            PointQuery(m, out bool inside, out float dist, out Vector2 outward);
            normal = -outward;
            return (inside ? -dist : dist) - a.Radius - b.Radius;
        }

        // A point (or piece a) moving along unit dir from where it is, for up to maxDistance, against piece b.
        public static CastResult2D Cast(Piece2D a, Vector2 dir, float maxDistance, Piece2D b)
        {
            Vector2[] m = Difference(b.Verts, a.Verts);
            float r = a.Radius + b.Radius;
            CastResult2D result = new CastResult2D();
            PointQuery(m, out bool inside, out float dist, out Vector2 outward);
            float sep = (inside ? -dist : dist) - r;
            if (sep < 1e-5f)
            {
                result.Hit = true;
                result.StartedInside = true;
                result.Normal = outward;
                return result;
            }
            if (dir.sqrMagnitude < 1e-12f)
            {
                return result;
            }
            float best = float.PositiveInfinity;
            Vector2 bestNormal = Vector2.zero;
            int n = m.Length;
            if (r <= 0f)
            {
                if (n < 3)
                {
                    return result;
                }
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                for (int i = 0; i < n; i++)
                {
                    Vector2 en = EdgeNormal(m[i], m[(i + 1) % n]);
                    float num = Vector2.Dot(en, m[i]);
                    float den = Vector2.Dot(en, dir);
                    if (Math.Abs(den) < 1e-12f)
                    {
                        if (num < -1e-7f) return result;
                        continue;
                    }
                    float t = num / den;
                    if (den < 0f)
                    {
                        if (t > tEnter)
                        {
                            tEnter = t;
                            bestNormal = en;
                        }
                    }
                    else if (t < tExit)
                    {
                        tExit = t;
                    }
                }
                if (tEnter > tExit || tEnter < 0f)
                {
                    return result;
                }
                best = tEnter;
            }
            else
            {
                foreach (Vector2 c in m)
                {
                    // |t*dir - c| = r, entering root.
                    float bq = Vector2.Dot(dir, c);
                    float disc = bq * bq - (c.sqrMagnitude - r * r);
                    if (disc < 0f) continue;
                    float t = bq - (float)Math.Sqrt(disc);
                    if (t >= 0f && t < best)
                    {
                        best = t;
                        bestNormal = (dir * t - c) / r;
                    }
                }
                int edges = n >= 2 ? n : 0;
                for (int i = 0; i < edges; i++)
                {
                    Vector2 p0 = m[i], p1 = m[(i + 1) % n];
                    Vector2 en = EdgeNormal(p0, p1);
                    float den = Vector2.Dot(en, dir);
                    if (den >= -1e-12f) continue;
                    float t = (Vector2.Dot(en, p0) + r) / den;
                    if (t < 0f || t >= best) continue;
                    Vector2 e = p1 - p0;
                    float along = Vector2.Dot(dir * t - en * r - p0, e);
                    if (along < 0f || along > e.sqrMagnitude) continue;
                    best = t;
                    bestNormal = en;
                }
            }
            if (best <= maxDistance)
            {
                result.Hit = true;
                result.Distance = best;
                result.Normal = bestNormal.normalized;
            }
            return result;
        }

        // The point of piece a furthest along dir (the middle of a flat side), grown by its radius.
        public static Vector2 Support(Piece2D a, Vector2 dir)
        {
            float best = float.NegativeInfinity;
            foreach (Vector2 v in a.Verts) best = Math.Max(best, Vector2.Dot(v, dir));
            Vector2 sum = Vector2.zero;
            int count = 0;
            foreach (Vector2 v in a.Verts)
            {
                if (Vector2.Dot(v, dir) >= best - 1e-4f)
                {
                    sum += v;
                    count++;
                }
            }
            return sum / count + dir * a.Radius;
        }

        public static Piece2D Box(Vector2 center, Vector2 size, float angleDegrees, float radius = 0f)
        {
            Quaternion q = Quaternion.Euler(0f, 0f, angleDegrees);
            Vector2 h = size * 0.5f;
            return new Piece2D(new Vector2[]
            {
                center + (Vector2)(q * new Vector3(-h.x, -h.y)),
                center + (Vector2)(q * new Vector3(h.x, -h.y)),
                center + (Vector2)(q * new Vector3(h.x, h.y)),
                center + (Vector2)(q * new Vector3(-h.x, h.y))
            }, radius);
        }

        public static Piece2D Circle(Vector2 center, float radius)
        {
            return new Piece2D(new[] { center }, radius);
        }

        // Splits a simple polygon into triangles (ear clipping); a convex one stays whole.
        public static void Decompose(Vector2[] polygon, float radius, List<Piece2D> pieces)
        {
            if (polygon.Length < 3)
            {
                if (polygon.Length > 0) pieces.Add(new Piece2D(polygon, radius));
                return;
            }
            List<Vector2> poly = new List<Vector2>(MakeCcw(polygon));
            bool convex = true;
            for (int i = 0; i < poly.Count && convex; i++)
            {
                convex = Cross(poly[(i + 1) % poly.Count] - poly[i], poly[(i + 2) % poly.Count] - poly[(i + 1) % poly.Count]) >= -1e-9f;
            }
            // A convex polygon stays one piece here however many vertices it has, whereas a Box2D
            // polygon holds at most 8 vertices.
            if (convex)
            {
                pieces.Add(new Piece2D(poly.ToArray(), radius));
                return;
            }
            int guard = poly.Count * poly.Count;
            while (poly.Count > 3 && guard-- > 0)
            {
                for (int i = 0; i < poly.Count; i++)
                {
                    Vector2 a = poly[(i + poly.Count - 1) % poly.Count], b = poly[i], c = poly[(i + 1) % poly.Count];
                    if (Cross(b - a, c - b) <= 1e-9f) continue;
                    bool ear = true;
                    foreach (Vector2 p in poly)
                    {
                        if (p == a || p == b || p == c) continue;
                        if (Cross(b - a, p - a) >= 0f && Cross(c - b, p - b) >= 0f && Cross(a - c, p - c) >= 0f)
                        {
                            ear = false;
                            break;
                        }
                    }
                    if (!ear) continue;
                    pieces.Add(new Piece2D(new[] { a, b, c }, radius));
                    poly.RemoveAt(i);
                    break;
                }
            }
            pieces.Add(new Piece2D(poly.ToArray(), radius));
        }
    }
}
