// Stand-in for UnityEngine.Bounds: an axis-aligned box (centre and extents).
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

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            half = (max - min) * 0.5f;
            centre = min + half;
        }

        public bool Equals(Bounds other) => centre.Equals(other.centre) && half.Equals(other.half);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(centre, half);
        public override string ToString() => "Center: " + centre + ", Extents: " + half;
    }
}
