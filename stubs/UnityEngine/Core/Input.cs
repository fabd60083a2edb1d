// Stand-in for Unity's legacy input manager (UnityEngine.Input): the game reads its keys through the Input
// System, so the legacy calls it still makes report nothing pressed.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        BackQuote = 96
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
