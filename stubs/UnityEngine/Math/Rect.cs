// Stand-in for UnityEngine.Rect and RectInt: axis-aligned 2D rectangles (position and size) with containment and overlap tests.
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

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public float x { get => xPos; set => xPos = value; }
        public float y { get => yPos; set => yPos = value; }
        public float width { get => w; set => w = value; }
        public float height { get => h; set => h = value; }
        public Vector2 position { get => new Vector2(xPos, yPos); set { xPos = value.x; yPos = value.y; } }
        public Vector2 size { get => new Vector2(w, h); set { w = value.x; h = value.y; } }
        public Vector2 center { get => new Vector2(xPos + w * 0.5f, yPos + h * 0.5f); set { xPos = value.x - w * 0.5f; yPos = value.y - h * 0.5f; } }
        public float xMin { get => Math.Min(xPos, xPos + w); set { float old = xMax; xPos = value; w = old - xPos; } }
        public float yMin { get => Math.Min(yPos, yPos + h); set { float old = yMax; yPos = value; h = old - yPos; } }
        public float xMax { get => Math.Max(xPos, xPos + w); set => w = value - xPos; }
        public float yMax { get => Math.Max(yPos, yPos + h); set => h = value - yPos; }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);
        public bool Overlaps(Rect other) => other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public bool Equals(Rect other) => xPos.Equals(other.xPos) && yPos.Equals(other.yPos) && w.Equals(other.w) && h.Equals(other.h);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(xPos, yPos, w, h);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + xPos.ToString("F2", c) + ", y:" + yPos.ToString("F2", c) + ", width:" + w.ToString("F2", c) + ", height:" + h.ToString("F2", c) + ")";
        }
    }

    [Serializable]
    public struct RectInt : IEquatable<RectInt>
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public RectInt(Vector2Int position, Vector2Int size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public int xMin => Math.Min(x, x + width);
        public int yMin => Math.Min(y, y + height);
        public int xMax => Math.Max(x, x + width);
        public int yMax => Math.Max(y, y + height);
        public Vector2Int position => new Vector2Int(x, y);
        public Vector2Int size => new Vector2Int(width, height);
        public Vector2Int min => new Vector2Int(xMin, yMin);
        public Vector2Int max => new Vector2Int(xMax, yMax);
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

        public bool Contains(Vector2Int p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Overlaps(RectInt other) => other.xMin < xMax && other.xMax > xMin && other.yMin < yMax && other.yMax > yMin;

        public bool Equals(RectInt other) => x == other.x && y == other.y && width == other.width && height == other.height;
        public override bool Equals(object other) => other is RectInt r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
    }
}
