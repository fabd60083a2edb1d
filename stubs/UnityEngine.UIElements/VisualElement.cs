// Stand-in for UI Toolkit elements (UnityEngine.UIElements): a tree of elements holding their names, styles and
// children; Button holds its clicked handlers, Toggle raises its change callbacks when its value changes,
// the UXML factories and traits exist for the game's custom elements; Q finds an element of a type in a tree.
// Nothing is laid out or drawn.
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
