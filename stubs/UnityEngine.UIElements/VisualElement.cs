// Stand-in for UI Toolkit elements (UnityEngine.UIElements): a tree of elements holding their names, styles and
// children; Button holds its clicked handlers, Toggle raises its change callbacks when its value changes,
// the UXML factories and traits exist for the game's custom elements; Q finds an element of a type in a tree.
// Elements are laid out plainly in a column for clicks to find them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public class ChangeEvent<T>
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            return new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
        }
    }

    public interface INotifyValueChanged<T>
    {
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is VisualElement element)
            {
                element.AddChangeCallback(callback);
                return true;
            }
            return false;
        }
    }

    public class VisualElement
    {
        private readonly List<VisualElement> children = new List<VisualElement>();
        private readonly List<Delegate> changeCallbacks = new List<Delegate>();
        private readonly InlineStyle inlineStyle = new InlineStyle();

        public string name { get; set; }
        public PickingMode pickingMode { get; set; }
        public VisualElement parent { get; private set; }
        public IStyle style
        {
            get { return inlineStyle; }
        }

        public virtual VisualElement contentContainer
        {
            get { return this; }
        }

        public void Add(VisualElement child)
        {
            Insert(contentContainer.children.Count, child);
        }

        public void Insert(int index, VisualElement child)
        {
            VisualElement target = contentContainer;
            child.RemoveFromHierarchy();
            target.children.Insert(index, child);
            child.parent = target;
        }

        public void RemoveFromHierarchy()
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent = null;
            }
        }

        public void Clear()
        {
            foreach (VisualElement child in contentContainer.children)
            {
                child.parent = null;
            }
            contentContainer.children.Clear();
        }

        public IEnumerable<VisualElement> Children()
        {
            return contentContainer.children.ToArray();
        }

        internal void AddChangeCallback<T>(EventCallback<ChangeEvent<T>> callback)
        {
            changeCallbacks.Add(callback);
        }

        internal void SendChange<T>(T previous, T next)
        {
            ChangeEvent<T> evt = ChangeEvent<T>.GetPooled(previous, next);
            foreach (Delegate d in changeCallbacks.ToArray())
            {
                if (d is EventCallback<ChangeEvent<T>> callback)
                {
                    callback(evt);
                }
            }
        }

        // Where the last layout put this element, in panel pixels.
        public Rect layout { get; private set; }

        // Lays this element out at (x, y) in a column of the given width, as its inline style says (width, height,
        // max height, margins, paddings; an absolute element at its top and left, out of the flow); a text with no
        // height takes one line. Returns the height it takes in its parent's column.
        internal float Layout(float x, float y, float width)
        {
            InlineStyle s = inlineStyle;
            if (s.display == DisplayStyle.None)
            {
                layout = default(Rect);
                return 0f;
            }
            if (s.position == Position.Absolute)
            {
                x += s.left.value.value;
                y += s.top.value.value;
            }
            x += s.marginLeft.value.value;
            y += s.marginTop.value.value;
            width = s.width.value.value > 0f ? s.width.value.value : width - s.marginLeft.value.value;
            float content = 0f;
            foreach (VisualElement child in Children())
            {
                content += child.Layout(x + s.paddingLeft.value.value, y + content, width - s.paddingLeft.value.value - s.paddingRight.value.value);
            }
            float height = s.height.value.value > 0f ? s.height.value.value
                : content > 0f ? content + s.paddingBottom.value.value
                : this is TextElement ? LineHeight : 0f;
            if (s.maxHeight.value.value > 0f)
            {
                height = Mathf.Min(height, s.maxHeight.value.value);
            }
            layout = new Rect(x, y, width, height);
            return s.position == Position.Absolute ? 0f : s.marginTop.value.value + height + s.marginBottom.value.value;
        }

        private const float LineHeight = 20f;

        // The deepest element under point, the last drawn first, that is displayed, not hidden and takes picking.
        internal VisualElement Pick(Vector2 point)
        {
            if (inlineStyle.display == DisplayStyle.None || inlineStyle.visibility == Visibility.Hidden)
            {
                return null;
            }
            for (int i = contentContainer.children.Count - 1; i >= 0; i--)
            {
                VisualElement hit = contentContainer.children[i].Pick(point);
                if (hit != null)
                {
                    return hit;
                }
            }
            return pickingMode == PickingMode.Position && layout.Contains(point) ? this : null;
        }

        // A click on this element reaches the button or toggle it is part of.
        internal void Click()
        {
            for (VisualElement e = this; e != null; e = e.parent)
            {
                if (e is Button button)
                {
                    button.Click();
                    return;
                }
                if (e is Toggle toggle)
                {
                    toggle.value = !toggle.value;
                    return;
                }
            }
        }

        public class UxmlTraits
        {
        }
    }

    public class UxmlFactory<TCreatedType, TTraits> where TCreatedType : VisualElement, new() where TTraits : VisualElement.UxmlTraits, new()
    {
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; }
    }

    public class Label : TextElement
    {
        public Label() : this(string.Empty)
        {
        }

        public Label(string text)
        {
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        public event Action clicked;

        public Button() : this(null)
        {
        }

        public Button(Action clickEvent)
        {
            if (clickEvent != null)
            {
                clicked += clickEvent;
            }
        }

        internal void Click()
        {
            clicked?.Invoke();
        }
    }

    public class Toggle : VisualElement, INotifyValueChanged<bool>
    {
        private bool toggleValue;

        public string label { get; set; }

        public Toggle() : this(null)
        {
        }

        public Toggle(string label)
        {
            this.label = label;
        }

        public bool value
        {
            get { return toggleValue; }
            set
            {
                if (toggleValue == value)
                {
                    return;
                }
                bool previous = toggleValue;
                toggleValue = value;
                SendChange(previous, value);
            }
        }
    }

    public enum ScrollViewMode
    {
        Vertical,
        Horizontal,
        VerticalAndHorizontal
    }

    public class ScrollView : VisualElement
    {
        private readonly VisualElement content = new VisualElement { name = "unity-content-container" };

        public ScrollView() : this(ScrollViewMode.Vertical)
        {
        }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
        }

        public override VisualElement contentContainer
        {
            get { return content; }
        }
    }

    public class TwoPaneSplitView : VisualElement
    {
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
        }
    }

    public static class UQueryExtensions
    {
        // The first element of type T (with the name, when one is given) in e and its descendants, depth first.
        public static T Q<T>(this VisualElement e, string name = null) where T : VisualElement
        {
            if (e is T match && (name == null || match.name == name))
            {
                return match;
            }
            foreach (VisualElement child in e.Children())
            {
                T found = child.Q<T>(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
