// Stand-in for the inspector-attribute packages (Odin's Sirenix.OdinInspector and Sirenix.Utilities,
// NaughtyAttributes, Rito.InspectorAttributes, EditorAttributes): the game imports these namespaces but uses
// none of their types (its [FoldoutGroup] binds to its own global attribute), so each holds only a marker.
namespace Sirenix.OdinInspector
{
    internal static class NamespaceMarker
    {
    }
}

namespace Sirenix.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace NaughtyAttributes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Rito.InspectorAttributes
{
    internal static class NamespaceMarker
    {
    }
}

namespace EditorAttributes
{
    internal static class NamespaceMarker
    {
    }
}
