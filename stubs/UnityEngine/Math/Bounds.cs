// Stand-in for UnityEngine.Bounds and BoundsInt: axis-aligned boxes (centre and extents) with containment, overlap and growth.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 centre;
        private Vector3 half;

        public Bounds(Vector3 center, Vector3 size)
        {
            centre = center;
            half = size * 0.5f;
        }

        public Vector3 center { get => centre; set => centre = value; }
        public Vector3 extents { get => half; set => half = value; }
        public Vector3 size { get => half * 2f; set => half = value * 0.5f; }
        public Vector3 min { get => centre - half; set => SetMinMax(value, max); }
        public Vector3 max { get => centre + half; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            half = (max - min) * 0.5f;
            centre = min + half;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public void Expand(float amount) => half += new Vector3(amount, amount, amount) * 0.5f;
        public void Expand(Vector3 amount) => half += amount * 0.5f;

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }

        public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
        public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

        public static bool operator ==(Bounds a, Bounds b) => a.centre == b.centre && a.half == b.half;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public bool Equals(Bounds other) => centre.Equals(other.centre) && half.Equals(other.half);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(centre, half);
        public override string ToString() => "Center: " + centre + ", Extents: " + half;
    }

    [Serializable]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        public Vector3Int position;
        public Vector3Int size;

        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            this.position = position;
            this.size = size;
        }

        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ)
            : this(new Vector3Int(xMin, yMin, zMin), new Vector3Int(sizeX, sizeY, sizeZ))
        {
        }

        public int x => position.x;
        public int y => position.y;
        public int z => position.z;
        public int xMin => Math.Min(position.x, position.x + size.x);
        public int yMin => Math.Min(position.y, position.y + size.y);
        public int zMin => Math.Min(position.z, position.z + size.z);
        public int xMax => Math.Max(position.x, position.x + size.x);
        public int yMax => Math.Max(position.y, position.y + size.y);
        public int zMax => Math.Max(position.z, position.z + size.z);
        public Vector3Int min => new Vector3Int(xMin, yMin, zMin);
        public Vector3Int max => new Vector3Int(xMax, yMax, zMax);
        public Vector3 center => new Vector3(position.x + size.x / 2f, position.y + size.y / 2f, position.z + size.z / 2f);

        public bool Contains(Vector3Int p) => p.x >= xMin && p.y >= yMin && p.z >= zMin && p.x < xMax && p.y < yMax && p.z < zMax;

        public bool Equals(BoundsInt other) => position == other.position && size == other.size;
        public override bool Equals(object other) => other is BoundsInt b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(position, size);
        public override string ToString() => "Position: " + position + ", Size: " + size;
    }
}
