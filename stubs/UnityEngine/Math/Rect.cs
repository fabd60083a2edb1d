// Stand-in for UnityEngine.Rect: an axis-aligned 2D rectangle (position and size) with containment tests.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float xPos;
        private float yPos;
        private float w;
        private float h;

        public Rect(float x, float y, float width, float height)
        {
            xPos = x;
            yPos = y;
            w = width;
            h = height;
        }

        public float x { get => xPos; set => xPos = value; }
        public float y { get => yPos; set => yPos = value; }
        public float width { get => w; set => w = value; }
        public float height { get => h; set => h = value; }
        public Vector2 size { get => new Vector2(w, h); set { w = value.x; h = value.y; } }
        /// <summary>
        /// Edges use Math.Min and Math.Max, so with a negative width or height xMin stays below
        /// xMax and Contains still matches; in Unity xMin is x and xMax is x plus width.
        /// </summary>
        public float xMin { get => Math.Min(xPos, xPos + w); set { float old = xMax; xPos = value; w = old - xPos; } }
        public float yMin { get => Math.Min(yPos, yPos + h); set { float old = yMax; yPos = value; h = old - yPos; } }
        public float xMax { get => Math.Max(xPos, xPos + w); set => w = value - xPos; }
        public float yMax { get => Math.Max(yPos, yPos + h); set => h = value - yPos; }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);

        public bool Equals(Rect other) => xPos.Equals(other.xPos) && yPos.Equals(other.yPos) && w.Equals(other.w) && h.Equals(other.h);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(xPos, yPos, w, h);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + xPos.ToString("F2", c) + ", y:" + yPos.ToString("F2", c) + ", width:" + w.ToString("F2", c) + ", height:" + h.ToString("F2", c) + ")";
        }
    }
}
