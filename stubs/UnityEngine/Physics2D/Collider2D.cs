// Stand-in for UnityEngine.Collider2D and its shapes (box, circle, capsule, polygon) and PhysicsMaterial2D:
// shapes placed in the world from their transform (position, rotation, lossy scale, scaled offset), bounds,
// collider overlaps, and the touching state worked out by the physics step.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;

        public PhysicsMaterial2D()
        {
        }
    }

    public abstract class Collider2D : Behaviour
    {
        private bool trigger;
        private Vector2 shapeOffset;
        public PhysicsMaterial2D sharedMaterial;

        [NonSerialized] private List<Piece2D> pieces;
        [NonSerialized] private Transform[] chain;
        [NonSerialized] private Vector3[] chainPosition;
        [NonSerialized] private Quaternion[] chainRotation;
        [NonSerialized] private Vector3[] chainScale;
        [NonSerialized] private int cachedVersion = -1;
        [NonSerialized] private int shapeVersion;

        public bool isTrigger
        {
            get => trigger;
            set => trigger = value;
        }

        public Vector2 offset
        {
            get => shapeOffset;
            set
            {
                shapeOffset = value;
                ShapeChanged();
            }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return new Bounds();
                }
                List<Piece2D> list = Pieces;
                if (list.Count == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector2 min = list[0].Min, max = list[0].Max;
                foreach (Piece2D p in list)
                {
                    min = Vector2.Min(min, p.Min);
                    max = Vector2.Max(max, p.Max);
                }
                Bounds b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
                return b;
            }
        }

        internal bool Active
        {
            get
            {
                GameObject go = gameObject;
                return enabled && !isDestroyed && !ReferenceEquals(go, null) && go.activeInHierarchy;
            }
        }

        protected void ShapeChanged()
        {
            shapeVersion++;
        }

        // The world-space pieces, rebuilt when the shape or a local transform up the hierarchy changed
        // (comparing local values is much cheaper than working out the world transform at each query).
        internal List<Piece2D> Pieces
        {
            get
            {
                if (pieces == null || cachedVersion != shapeVersion || ChainChanged())
                {
                    Transform t = transform;
                    pieces = pieces ?? new List<Piece2D>();
                    pieces.Clear();
                    BuildPieces(pieces, t.position, t.rotation, t.lossyScale);
                    CaptureChain();
                    cachedVersion = shapeVersion;
                }
                return pieces;
            }
        }

        private bool ChainChanged()
        {
            if (chain == null)
            {
                return true;
            }
            for (int i = 0; i < chain.Length; i++)
            {
                Transform t = chain[i];
                if (!ReferenceEquals(t.parent, i + 1 < chain.Length ? chain[i + 1] : null) || !t.localPosition.Equals(chainPosition[i])
                    || !t.localRotation.Equals(chainRotation[i]) || !t.localScale.Equals(chainScale[i]))
                {
                    return true;
                }
            }
            return false;
        }

        private void CaptureChain()
        {
            int depth = 0;
            for (Transform t = transform; t != null; t = t.parent) depth++;
            if (chain == null || chain.Length != depth)
            {
                chain = new Transform[depth];
                chainPosition = new Vector3[depth];
                chainRotation = new Quaternion[depth];
                chainScale = new Vector3[depth];
            }
            int i = 0;
            for (Transform t = transform; t != null; t = t.parent, i++)
            {
                chain[i] = t;
                chainPosition[i] = t.localPosition;
                chainRotation[i] = t.localRotation;
                chainScale[i] = t.localScale;
            }
        }

        internal abstract void BuildPieces(List<Piece2D> into, Vector3 position, Quaternion rotation, Vector3 scale);

        internal static Vector2 ToWorld(Vector2 local, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return (Vector2)(position + rotation * new Vector3(local.x * scale.x, local.y * scale.y, 0f));
        }

        internal static float MaxScale(Vector3 scale)
        {
            return Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            List<Collider2D> found = new List<Collider2D>();
            PhysicsWorld2D.OverlapCollider(this, contactFilter, found);
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            PhysicsWorld2D.OverlapCollider(this, contactFilter, results);
            return results.Count;
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            return PhysicsWorld2D.IsTouching(this, c => c != null && ((1 << c.gameObject.layer) & layerMask) != 0);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 boxSize = Vector2.one;
        /// <summary>
        /// Nothing sets this radius, so a box here is never rounded; Unity's BoxCollider2D rounds
        /// its corners by a settable edgeRadius, which is also zero by default.
        /// </summary>
        private float radius;

        public Vector2 size
        {
            get => boxSize;
            set
            {
                boxSize = value;
                ShapeChanged();
            }
        }

        internal override void BuildPieces(List<Piece2D> into, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector2 h = boxSize * 0.5f, o = offset;
            into.Add(new Piece2D(new[]
            {
                ToWorld(o + new Vector2(-h.x, -h.y), position, rotation, scale),
                ToWorld(o + new Vector2(h.x, -h.y), position, rotation, scale),
                ToWorld(o + new Vector2(h.x, h.y), position, rotation, scale),
                ToWorld(o + new Vector2(-h.x, h.y), position, rotation, scale)
            }, radius * MaxScale(scale)));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        private float circleRadius = 0.5f;

        public float radius
        {
            get => circleRadius;
            set
            {
                circleRadius = value;
                ShapeChanged();
            }
        }

        internal override void BuildPieces(List<Piece2D> into, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            into.Add(Geometry2D.Circle(ToWorld(offset, position, rotation, scale), circleRadius * MaxScale(scale)));
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        /// <summary>
        /// Size and direction have no setters in this stub, so every capsule stays vertical with
        /// this size, while Unity's CapsuleCollider2D exposes both as public properties.
        /// </summary>
        private Vector2 capsuleSize = new Vector2(0.5f, 1f);
        private CapsuleDirection2D capsuleDirection;

        internal override void BuildPieces(List<Piece2D> into, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // In scaled local space: a segment along the capsule's direction, rounded by half its width.
            Vector2 s = new Vector2(Math.Abs(capsuleSize.x * scale.x), Math.Abs(capsuleSize.y * scale.y));
            bool vertical = capsuleDirection == CapsuleDirection2D.Vertical;
            float r = (vertical ? s.x : s.y) * 0.5f;
            float half = Math.Max(0f, (vertical ? s.y : s.x) * 0.5f - r);
            Vector3 axis = vertical ? new Vector3(0f, half, 0f) : new Vector3(half, 0f, 0f);
            Vector3 centre = new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            Vector2 a = (Vector2)(position + rotation * (centre - axis));
            Vector2 b = (Vector2)(position + rotation * (centre + axis));
            into.Add(new Piece2D(half > 0f ? new[] { a, b } : new[] { a }, r));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public Vector2[] points
        {
            get => paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0];
            set => SetPath(0, value);
        }

        public int pathCount
        {
            get => paths.Count;
            set
            {
                while (paths.Count < value) paths.Add(new Vector2[0]);
                if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
                ShapeChanged();
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= paths.Count) pathCount = index + 1;
            paths[index] = (Vector2[])points.Clone();
            ShapeChanged();
        }

        internal override void BuildPieces(List<Piece2D> into, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            foreach (Vector2[] path in paths)
            {
                if (path.Length == 0) continue;
                Vector2[] world = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                {
                    world[i] = ToWorld(path[i] + offset, position, rotation, scale);
                }
                Geometry2D.Decompose(world, 0f, into);
            }
        }
    }
}
