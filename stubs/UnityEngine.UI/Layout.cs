// Stand-in for uGUI's auto layout (ILayoutElement, LayoutElement, LayoutUtility, ContentSizeFitter, LayoutRebuilder):
// sizes are asked of the elements on demand and fitters size their rect; all of it width first, then height. Every
// layout root is rebuilt after LateUpdate and on Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's interface also has flexibleWidth, flexibleHeight and the CalculateLayoutInput
    /// methods. Here there is no input pass, and these properties are read directly each time a
    /// size is asked for.
    /// </summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        int layoutPriority { get; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetMinWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minWidth, 0f);
        }

        public static float GetMinHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minHeight, 0f);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
        }

        // The value of the highest-priority enabled element that sets one (>= 0); the largest among equals.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
            {
                return 0f;
            }
            float result = defaultValue;
            int bestPriority = int.MinValue;
            foreach (ILayoutElement element in rect.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                float value = property(element);
                if (value < 0f)
                {
                    continue;
                }
                if (element.layoutPriority > bestPriority)
                {
                    bestPriority = element.layoutPriority;
                    result = value;
                }
                else if (element.layoutPriority == bestPriority && value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField] protected FitMode m_HorizontalFit;
        [SerializeField] protected FitMode m_VerticalFit;

        public virtual void SetLayoutHorizontal()
        {
            Fit(0);
        }

        public virtual void SetLayoutVertical()
        {
            Fit(1);
        }

        private void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            RectTransform rt = transform as RectTransform;
            if (mode == FitMode.Unconstrained || rt == null)
            {
                return;
            }
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            SetLayout(layoutRoot, 0);
            SetLayout(layoutRoot, 1);
        }

        // Sets fitters, parents before children, along one axis.
        private static void SetLayout(RectTransform rect, int axis)
        {
            // Unity first computes layout input with children before parents, then drives every
            // ILayoutController, layout groups included. This stub skips the input pass and sets
            // only ContentSizeFitters, parents first.
            if (!rect.gameObject.activeInHierarchy)
            {
                return;
            }
            ContentSizeFitter fitter = rect.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled)
            {
                if (axis == 0)
                {
                    fitter.SetLayoutHorizontal();
                }
                else
                {
                    fitter.SetLayoutVertical();
                }
            }
            foreach (Transform child in rect.children.ToArray())
            {
                if (child is RectTransform rt)
                {
                    SetLayout(rt, axis);
                }
            }
        }

        // Rebuilds every layout root: the rect of each active fitter.
        [LoopHook(LoopPhase.LateUpdate, Order = 1000)]
        internal static void RebuildAll()
        {
            List<RectTransform> roots = new List<RectTransform>();
            foreach (UIBehaviour controller in World.ActiveComponents<UIBehaviour>())
            {
                if (!(controller is ContentSizeFitter))
                {
                    continue;
                }
                Transform root = controller.transform;
                if (root is RectTransform rt && !roots.Contains(rt))
                {
                    roots.Add(rt);
                }
            }
            foreach (RectTransform root in roots)
            {
                if (root != null)
                {
                    ForceRebuildLayoutImmediate(root);
                }
            }
        }
    }
}
