// Stand-in for uGUI's auto layout (ILayoutElement, LayoutElement, LayoutUtility, Horizontal/VerticalLayoutGroup,
// ContentSizeFitter, LayoutRebuilder): sizes are asked of the elements on demand, children are stacked with padding,
// spacing, alignment and flexible space, and fitters size their rect; all of it width first, then height. Every
// layout root is rebuilt after LateUpdate and on Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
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

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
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

        public static float GetFlexibleWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleWidth, 0f);
        }

        public static float GetFlexibleHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleHeight, 0f);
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

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Active children that take part in the layout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform child in transform.children)
                {
                    if (!(child is RectTransform rt) || !child.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    LayoutElement le = child.GetComponent<LayoutElement>();
                    if (le != null && le.isActiveAndEnabled && le.ignoreLayout)
                    {
                        continue;
                    }
                    list.Add(rt);
                }
                return list;
            }
        }

        protected abstract float GetTotal(int axis, int kind);

        internal abstract void SetChildrenAlongAxis(int axis);

        public float minWidth { get { return GetTotal(0, 0); } }
        public float preferredWidth { get { return GetTotal(0, 1); } }
        public float flexibleWidth { get { return GetTotal(0, 2); } }
        public float minHeight { get { return GetTotal(1, 0); } }
        public float preferredHeight { get { return GetTotal(1, 1); } }
        public float flexibleHeight { get { return GetTotal(1, 2); } }
        public int layoutPriority { get { return 0; } }

        public virtual void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0);
        }

        public virtual void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1);
        }

        protected float PaddingOf(int axis)
        {
            return axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
        }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding - PaddingOf(axis);
            float alignment = axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * alignment;
        }

        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected abstract bool IsVertical { get; }

        // kind: 0 min, 1 preferred, 2 flexible.
        private float ChildSize(RectTransform child, int axis, int kind)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            if (kind == 2)
            {
                float flexible = control ? LayoutUtility.GetFlexibleSize(child, axis) : 0f;
                return expand ? Mathf.Max(flexible, 1f) : flexible;
            }
            if (!control)
            {
                return child.rect.size[axis];
            }
            return kind == 0 ? LayoutUtility.GetMinSize(child, axis) : LayoutUtility.GetPreferredSize(child, axis);
        }

        protected override float GetTotal(int axis, int kind)
        {
            List<RectTransform> children = rectChildren;
            bool alongOtherAxis = IsVertical ^ (axis == 1);
            float total = 0f;
            foreach (RectTransform child in children)
            {
                float size = ChildSize(child, axis, kind);
                total = alongOtherAxis ? Mathf.Max(total, size) : total + size;
            }
            if (kind == 2)
            {
                return total;
            }
            if (!alongOtherAxis && children.Count > 1)
            {
                total += m_Spacing * (children.Count - 1);
            }
            return total + PaddingOf(axis);
        }

        internal override void SetChildrenAlongAxis(int axis)
        {
            List<RectTransform> children = rectChildren;
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float alignment = axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
            if (IsVertical ^ (axis == 1))
            {
                float inner = size - PaddingOf(axis);
                foreach (RectTransform child in children)
                {
                    float min = ChildSize(child, axis, 0);
                    float preferred = ChildSize(child, axis, 1);
                    float flexible = ChildSize(child, axis, 2);
                    float required = control ? Mathf.Clamp(inner, min, flexible > 0f ? size : preferred) : child.rect.size[axis];
                    SetChildAlongAxis(child, axis, GetStartOffset(axis, required), required);
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float totalMin = GetTotal(axis, 0);
            float totalPreferred = GetTotal(axis, 1);
            float totalFlexible = GetTotal(axis, 2);
            float flexibleMultiplier = 0f;
            float minMaxLerp = 0f;
            float surplus = size - totalPreferred;
            if (surplus > 0f)
            {
                if (totalFlexible == 0f)
                {
                    pos = GetStartOffset(axis, totalPreferred - PaddingOf(axis));
                }
                else
                {
                    flexibleMultiplier = surplus / totalFlexible;
                }
            }
            else if (totalMin != totalPreferred)
            {
                minMaxLerp = Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin));
            }
            foreach (RectTransform child in children)
            {
                float childSize = Mathf.Lerp(ChildSize(child, axis, 0), ChildSize(child, axis, 1), minMaxLerp) + ChildSize(child, axis, 2) * flexibleMultiplier;
                if (control)
                {
                    SetChildAlongAxis(child, axis, pos, childSize);
                }
                else
                {
                    float actual = child.rect.size[axis];
                    SetChildAlongAxis(child, axis, pos + (childSize - actual) * alignment, actual);
                }
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical
        {
            get { return false; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical
        {
            get { return true; }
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

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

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
        private static readonly List<RectTransform> pending = new List<RectTransform>();

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            SetLayout(layoutRoot, 0);
            SetLayout(layoutRoot, 1);
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect != null && !pending.Contains(rect))
            {
                pending.Add(rect);
            }
        }

        // Sets fitters, then groups, parents before children, along one axis.
        private static void SetLayout(RectTransform rect, int axis)
        {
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
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.enabled)
            {
                group.SetChildrenAlongAxis(axis);
            }
            foreach (Transform child in rect.children.ToArray())
            {
                if (child is RectTransform rt)
                {
                    SetLayout(rt, axis);
                }
            }
        }

        // Rebuilds every layout root: the topmost rect of each chain of groups and fitters.
        [LoopHook(LoopPhase.LateUpdate, Order = 1000)]
        internal static void RebuildAll()
        {
            List<RectTransform> roots = new List<RectTransform>(pending);
            pending.Clear();
            foreach (UIBehaviour controller in World.ActiveComponents<UIBehaviour>())
            {
                if (!(controller is LayoutGroup) && !(controller is ContentSizeFitter))
                {
                    continue;
                }
                Transform root = controller.transform;
                while (root.parent != null && root.parent.GetComponent<LayoutGroup>() is LayoutGroup g && g.isActiveAndEnabled)
                {
                    root = root.parent;
                }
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

        [LoopHook(LoopPhase.Reset)]
        private static void Reset()
        {
            pending.Clear();
        }
    }
}
