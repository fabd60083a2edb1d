// Stand-in for UnityEngine's text-rendering types that the UI uses: Font (an asset that holds its name),
// FontStyle and TextAnchor. No glyphs exist.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }
}
