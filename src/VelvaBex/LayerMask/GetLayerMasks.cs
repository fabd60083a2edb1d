/*
 * Each mask is a single bit at its layer's index in GetLayer.Names. Ground sits at index 9, so
 * Ground is 1 << 9 = 512. Masks combine with |, as GetCollisionLayerMask does.
 */
namespace VelvaBex.LayerMask
{
    /// <summary>
    /// One bit per layer (1 &lt;&lt; layer index), ready to be ORed into a physics query mask.
    /// </summary>
    public static class GetLayerMasks
    {
        /// <summary>
        /// If a name were dropped from GetLayer.Names, IndexOf would give -1. C# keeps only the low
        /// five bits of an int shift count, so 1 &lt;&lt; -1 becomes bit 31.
        /// </summary>
        public static readonly int Default = 1 << GetLayer.Default;
        public static readonly int Player = 1 << GetLayer.Player;
        public static readonly int Enemy = 1 << GetLayer.Enemy;
        public static readonly int Boss = 1 << GetLayer.Boss;
        public static readonly int Ground = 1 << GetLayer.Ground;
        public static readonly int Wall = 1 << GetLayer.Wall;
        public static readonly int HardWall = 1 << GetLayer.HardWall;
        public static readonly int Platform = 1 << GetLayer.Platform;
        public static readonly int Door = 1 << GetLayer.Door;
        public static readonly int InteractiveWall = 1 << GetLayer.InteractiveWall;
        public static readonly int InteractiveObject = 1 << GetLayer.InteractiveObject;
        public static readonly int Spike = 1 << GetLayer.Spike;
        public static readonly int ThrowShuriken = 1 << GetLayer.ThrowShuriken;
    }
}
