// Stand-in for UI Toolkit styles (UnityEngine.UIElements): an element's inline style holding the values set on it,
// the Style* value wrappers with their implicit conversions, Length and the style enums. Nothing is drawn.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Each Style* value is a bare wrapper built from its raw value by implicit conversion, and
    /// InlineStyle simply keeps what is assigned through IStyle for VisualElement's Layout and Pick
    /// to read.
    /// </summary>
    public enum LengthUnit
    {
        Pixel,
        Percent
    }

    public enum DisplayStyle
    {
        Flex,
        None
    }

    public enum Visibility
    {
        Visible,
        Hidden
    }

    public enum Position
    {
        Relative,
        Absolute
    }

    public enum FlexDirection
    {
        Column,
        ColumnReverse,
        Row,
        RowReverse
    }

    public enum WhiteSpace
    {
        Normal,
        NoWrap
    }

    public enum PickingMode
    {
        Position,
        Ignore
    }

    public struct Length
    {
        public float value;
        public LengthUnit unit;

        public Length(float value) : this(value, LengthUnit.Pixel)
        {
        }

        public Length(float value, LengthUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }
    }

    /// <summary>
    /// Unlike Unity's style values, which also carry a StyleKeyword, these wrappers hold only a
    /// value, so an unset StyleLength reads as 0 pixels and equality ignores any keyword;
    /// VisualElement.Layout takes a 0 width, height or max height as unset.
    /// </summary>
    public struct StyleLength
    {
        public Length value;

        public StyleLength(Length value)
        {
            this.value = value;
        }

        public static implicit operator StyleLength(Length value)
        {
            return new StyleLength(value);
        }

        public static implicit operator StyleLength(float value)
        {
            return new StyleLength(new Length(value));
        }
    }

    public struct StyleFloat
    {
        public float value;

        public StyleFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator StyleFloat(float value)
        {
            return new StyleFloat(value);
        }
    }

    public struct StyleColor
    {
        public Color value;

        public StyleColor(Color value)
        {
            this.value = value;
        }

        public static implicit operator StyleColor(Color value)
        {
            return new StyleColor(value);
        }
    }

    public struct StyleFont
    {
        public Font value;

        public StyleFont(Font value)
        {
            this.value = value;
        }

        public static implicit operator StyleFont(Font value)
        {
            return new StyleFont(value);
        }
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value;

        public StyleEnum(T value)
        {
            this.value = value;
        }

        public static implicit operator StyleEnum<T>(T value)
        {
            return new StyleEnum<T>(value);
        }

        public static bool operator ==(StyleEnum<T> lhs, StyleEnum<T> rhs)
        {
            return lhs.value.Equals(rhs.value);
        }

        public static bool operator !=(StyleEnum<T> lhs, StyleEnum<T> rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(StyleEnum<T> other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is StyleEnum<T> other && this == other;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    /// <summary>
    /// Only these properties exist here; Unity's IStyle also has others, such as marginRight and
    /// paddingTop.
    /// </summary>
    public interface IStyle
    {
        StyleEnum<Visibility> visibility { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleEnum<WhiteSpace> whiteSpace { get; set; }
        StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
        StyleFont unityFont { get; set; }
        StyleColor color { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleFloat borderTopWidth { get; set; }
        StyleFloat borderBottomWidth { get; set; }
        StyleFloat borderLeftWidth { get; set; }
        StyleFloat borderRightWidth { get; set; }
        StyleLength top { get; set; }
        StyleLength left { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength maxHeight { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength paddingBottom { get; set; }
        StyleLength paddingLeft { get; set; }
        StyleLength paddingRight { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleLength borderBottomLeftRadius { get; set; }
        StyleLength borderBottomRightRadius { get; set; }
    }

    internal sealed class InlineStyle : IStyle
    {
        public StyleEnum<Visibility> visibility { get; set; }
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleEnum<Position> position { get; set; }
        public StyleEnum<FlexDirection> flexDirection { get; set; }
        public StyleEnum<WhiteSpace> whiteSpace { get; set; }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        public StyleEnum<TextAnchor> unityTextAlign { get; set; }
        public StyleFont unityFont { get; set; }
        public StyleColor color { get; set; }
        public StyleColor backgroundColor { get; set; }
        public StyleFloat flexGrow { get; set; }
        public StyleFloat borderTopWidth { get; set; }
        public StyleFloat borderBottomWidth { get; set; }
        public StyleFloat borderLeftWidth { get; set; }
        public StyleFloat borderRightWidth { get; set; }
        public StyleLength top { get; set; }
        public StyleLength left { get; set; }
        public StyleLength width { get; set; }
        public StyleLength height { get; set; }
        public StyleLength maxHeight { get; set; }
        public StyleLength marginTop { get; set; }
        public StyleLength marginBottom { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength paddingBottom { get; set; }
        public StyleLength paddingLeft { get; set; }
        public StyleLength paddingRight { get; set; }
        public StyleLength borderTopLeftRadius { get; set; }
        public StyleLength borderTopRightRadius { get; set; }
        public StyleLength borderBottomLeftRadius { get; set; }
        public StyleLength borderBottomRightRadius { get; set; }
    }
}
