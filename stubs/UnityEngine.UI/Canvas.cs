// Stand-in for UnityEngine.Canvas, CanvasGroup and RectTransformUtility: a root screen-space canvas drives its
// RectTransform to cover the screen (pixels as world units for overlay, in front of its camera otherwise); groups hold
// their alpha and raycast flag; screen points are mapped onto rects. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [System.Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private RenderMode mode;

        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        public RenderMode renderMode
        {
            get { return isRootCanvas ? mode : rootCanvas.renderMode; }
            set
            {
                mode = value;
                Drive();
            }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }

        // Lays out every fitter after placing the root canvases.
        public static void ForceUpdateCanvases()
        {
            DriveAll();
            LayoutRebuilder.RebuildAll();
        }

        [LoopHook(LoopPhase.EarlyUpdate)]
        private static void DriveAll()
        {
            foreach (Canvas canvas in World.ActiveComponents<Canvas>())
            {
                canvas.Drive();
            }
        }

        private void Awake()
        {
            Drive();
        }

        private void Drive()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || !isRootCanvas || mode == RenderMode.WorldSpace)
            {
                return;
            }
            float w = Screen.width;
            float h = Screen.height;
            Vector3 center = new Vector3(w * 0.5f, h * 0.5f, 0f);
            float scale = scaleFactor;
            Quaternion rotation = Quaternion.identity;
            if (mode == RenderMode.ScreenSpaceCamera && worldCamera != null)
            {
                Vector3 bottom = worldCamera.ScreenToWorldPoint(new Vector3(0f, 0f, planeDistance));
                Vector3 top = worldCamera.ScreenToWorldPoint(new Vector3(0f, h, planeDistance));
                center = worldCamera.ScreenToWorldPoint(new Vector3(w * 0.5f, h * 0.5f, planeDistance));
                scale = (top - bottom).magnitude / h * scaleFactor;
                rotation = worldCamera.transform.rotation;
            }
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w / scaleFactor, h / scaleFactor);
            rt.localScale = new Vector3(scale, scale, scale);
            rt.rotation = rotation;
            rt.position = center;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            // Unity casts the screen ray onto the rect's own plane and returns false when it
            // misses. This stub instead places the point at the rect's depth along the camera's
            // forward axis and always returns true. The two agree only for rects facing the camera
            // squarely.
            float distance = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
            worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance));
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
