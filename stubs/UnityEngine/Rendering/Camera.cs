// Stand-in for UnityEngine.Camera: holds its settings and does the real point conversions between world,
// viewport and screen space from its transform, orthographic size or field of view, and the screen size.
// Camera.main is the first enabled, active camera tagged "MainCamera". Nothing is rendered.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();
        private float? fixedAspect;

        public Camera()
        {
            cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => !IsAlive(c));
                foreach (Camera c in cameras)
                {
                    if (c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);

        public float aspect
        {
            get { return fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f); }
            set { fixedAspect = value; }
        }

        // Half the view's height at the given distance in front of the camera.
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z);
            if (halfH == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (2f * halfH * aspect) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth + rect.x * Screen.width, position.y * pixelHeight + rect.y * Screen.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // Whether world bounds overlap what the camera sees at the bounds' depth.
        internal bool Overlaps(Bounds b)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (b.center - transform.position);
            if (!orthographic && local.z <= 0f)
            {
                return false;
            }
            float halfH = HalfHeight(local.z);
            return Mathf.Abs(local.x) <= halfH * aspect + b.extents.x && Mathf.Abs(local.y) <= halfH + b.extents.y;
        }

        [LoopHook(LoopPhase.Reset)]
        internal static void ResetAll()
        {
            cameras.Clear();
        }
    }
}
