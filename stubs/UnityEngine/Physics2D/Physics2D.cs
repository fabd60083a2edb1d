// Stand-in for UnityEngine.Physics2D: world settings (gravity, query flags, simulation mode) and the ray, line
// and box casts and the point, circle, box and collider overlaps, over the live colliders.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SimulationMode2D
    {
        FixedUpdate = 0,
        Update = 1,
        Script = 2
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private const float NegInf = float.NegativeInfinity;
        private const float PosInf = float.PositiveInfinity;

        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;
        public static SimulationMode2D simulationMode = SimulationMode2D.FixedUpdate;

        // The layer collision matrix: the pairs of layers whose colliders neither collide nor trigger each other
        // (queries still see them).
        private static readonly HashSet<(int, int)> ignoredLayerPairs = new HashSet<(int, int)>();

        [LoopHook(LoopPhase.Reset)]
        private static void ResetSettings()
        {
            gravity = new Vector2(0f, -9.81f);
            queriesHitTriggers = true;
            queriesStartInColliders = true;
            simulationMode = SimulationMode2D.FixedUpdate;
            ignoredLayerPairs.Clear();
        }

        /// <summary>
        /// Any two ints are stored here, with no check that they lie in 0 to 31, the only layers
        /// Unity has.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            (int, int) pair = layer1 < layer2 ? (layer1, layer2) : (layer2, layer1);
            if (ignore)
            {
                ignoredLayerPairs.Add(pair);
            }
            else
            {
                ignoredLayerPairs.Remove(pair);
            }
        }

        internal static bool IgnoresLayers(int layer1, int layer2)
        {
            return ignoredLayerPairs.Contains(layer1 < layer2 ? (layer1, layer2) : (layer2, layer1));
        }

        // ---- Casts ----

        private static List<RaycastHit2D> CastAll(Piece2D shape, Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            PhysicsWorld2D.Cast(shape, origin, direction, distance, layerMask, minDepth, maxDepth, hits);
            return hits;
        }

        private static RaycastHit2D First(List<RaycastHit2D> hits) => hits.Count > 0 ? hits[0] : new RaycastHit2D();

        private static int Fill<T>(List<T> found, T[] results)
        {
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        private static List<RaycastHit2D> Ray(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            return CastAll(Geometry2D.Circle(origin, 0f), origin, direction, distance, layerMask, minDepth, maxDepth);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = PosInf, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return First(Ray(origin, direction, distance, layerMask, minDepth, maxDepth));
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = PosInf, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Fill(Ray(origin, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return First(Ray(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth));
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Ray(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth).ToArray();
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Fill(Ray(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth), results);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = PosInf, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return CastAll(Geometry2D.Box(origin, size, angle), origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = PosInf, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Fill(CastAll(Geometry2D.Box(origin, size, angle), origin, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        // ---- Overlaps ----

        private static List<Collider2D> OverlapAll(Piece2D shape, int layerMask, float minDepth, float maxDepth)
        {
            List<Collider2D> found = new List<Collider2D>();
            PhysicsWorld2D.Overlap(shape, layerMask, minDepth, maxDepth, found);
            return found;
        }

        private static Collider2D FirstCollider(List<Collider2D> found) => found.Count > 0 ? found[0] : null;

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return FirstCollider(OverlapAll(Geometry2D.Circle(point, 0f), layerMask, minDepth, maxDepth));
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return FirstCollider(OverlapAll(Geometry2D.Circle(point, radius), layerMask, minDepth, maxDepth));
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Fill(OverlapAll(Geometry2D.Circle(point, radius), layerMask, minDepth, maxDepth), results);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return FirstCollider(OverlapAll(Geometry2D.Box(point, size, angle), layerMask, minDepth, maxDepth));
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return OverlapAll(Geometry2D.Box(point, size, angle), layerMask, minDepth, maxDepth).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = NegInf, float maxDepth = PosInf)
        {
            return Fill(OverlapAll(Geometry2D.Box(point, size, angle), layerMask, minDepth, maxDepth), results);
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            return collider.OverlapCollider(contactFilter, results);
        }
    }
}
