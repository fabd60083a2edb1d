// Stand-in for UnityEngine.U2D (sprite atlases, the pixel perfect camera) and UnityEngine.Sprites: they hold
// values only; the atlas manager's events are raised by no one here, as nothing late-binds atlases.
using System;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public int spriteCount { get; set; }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
        public static event Action<SpriteAtlas> atlasRegistered;
    }

    public class PixelPerfectCamera : Behaviour
    {
        public int assetsPPU { get; set; } = 100;
    }
}

namespace UnityEngine.Sprites
{
    // Only so that `using UnityEngine.Sprites;` resolves; the game calls nothing in it.
    internal static class DataUtility
    {
    }
}
