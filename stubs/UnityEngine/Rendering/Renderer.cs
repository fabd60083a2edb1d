// Stand-in for UnityEngine.Renderer, SpriteRenderer and LineRenderer: they hold what they are given and draw
// nothing. SpriteRenderer.bounds follows the sprite, transform and flip; isVisible tests the bounds against
// the main camera's view. Renderer.material hands out the renderer's own copy, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared;
        [NonSerialized] private bool ownsMaterial;
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get
            {
                // With no material set, a shared Sprites/Default material is made here; Unity's
                // sharedMaterial stays null then.
                if (shared == null)
                {
                    shared = new Material(Shader.Find("Sprites/Default"));
                }
                return shared;
            }
            set
            {
                shared = value;
                ownsMaterial = false;
            }
        }

        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = new Material(sharedMaterial);
                    shared.name = sharedMaterial.name + " (Instance)";
                    ownsMaterial = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                ownsMaterial = true;
            }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public bool isVisible
        {
            get
            {
                // Only the main camera's view is tested, at call time; Unity's isVisible is true
                // when any camera, the scene view included, rendered the renderer.
                Camera cam = Camera.main;
                return enabled && gameObject.activeInHierarchy && cam != null && cam.Overlaps(bounds);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.CopyFrom(properties);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = sprite.bounds;
                Vector3 c = local.center;
                if (flipX)
                {
                    c.x = -c.x;
                }
                if (flipY)
                {
                    c.y = -c.y;
                }
                Vector3 e = local.extents;
                Vector3 min = Vector3.positiveInfinity;
                Vector3 max = Vector3.negativeInfinity;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z));
                    Vector3 w = transform.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count < value)
                {
                    positions.Add(Vector3.zero);
                }
                if (positions.Count > value)
                {
                    positions.RemoveRange(value, positions.Count - value);
                }
            }
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Count)
            {
                positions[index] = position;
            }
        }
    }
}
