// Stand-in for UnityEngine.Collider (3D), only looked up by the game: it holds its flags, no 3D physics runs.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
