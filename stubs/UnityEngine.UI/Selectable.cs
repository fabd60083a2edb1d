// Stand-in for uGUI's controls (Selectable, Slider, ScrollRect): selection through the EventSystem, a Slider value
// clamped to its range (whole numbers if set) with onValueChanged on a change, and a ScrollRect whose normalized
// position is read from and moves its content.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected bool isPointerInside { get; private set; }
        protected bool hasSelection { get; private set; }

        public virtual void Select()
        {
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            // When min is above max, this clamps into the span between them, unlike Unity's
            // Mathf.Clamp(input, min, max). For example, 0.5 with min 1 and max 0 stays 0.5 here
            // but becomes 1 in Unity.
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        private RectTransform ViewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        // The content's rect in the view's space: min and size along the axis.
        private void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect view = ViewRect.rect;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 a = ViewRect.InverseTransformPoint(corners[0]);
            Vector3 b = ViewRect.InverseTransformPoint(corners[2]);
            viewMin = view.min[axis];
            viewSize = view.size[axis];
            contentMin = Mathf.Min(a[axis], b[axis]);
            contentSize = Mathf.Abs(b[axis] - a[axis]);
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            float offset = viewMin - value * hidden - contentMin;
            if (Mathf.Abs(offset) < 0.001f)
            {
                return;
            }
            Vector3 shift = Vector3.zero;
            shift[axis] = offset;
            m_Content.position = m_Content.position + ViewRect.TransformVector(shift);
            // Unity raises onValueChanged later, from LateUpdate, at most once a frame, when it
            // sees the content or bounds have moved. This stub raises it straight away inside the
            // setter. So setting normalizedPosition can raise it twice, once for each axis that
            // moves.
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
