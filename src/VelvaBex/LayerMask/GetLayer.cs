using System;

namespace VelvaBex.LayerMask
{
    /// <summary>
    /// The project's layer table and the layer index of each name. Names holds one entry per layer
    /// index (0 to 31, empty where unused); the start gives the same table to the engine, so
    /// UnityEngine.LayerMask.NameToLayer agrees with these values.
    /// </summary>
    public static class GetLayer
    {
        public static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "Player", "Enemy", "Boss", "Ground", "Wall", "HardWall", "Platform", "Door",
            "InteractiveWall", "InteractiveObject", "Spike", "Steam", "WeakRange", "Dead",
            "ThrowShuriken", "", "", "", "", "", "", "", "", "", "", ""
        };

        public static readonly int Default = IndexOf("Default");
        public static readonly int Player = IndexOf("Player");
        public static readonly int Enemy = IndexOf("Enemy");
        public static readonly int Boss = IndexOf("Boss");
        public static readonly int Ground = IndexOf("Ground");
        public static readonly int Wall = IndexOf("Wall");
        public static readonly int HardWall = IndexOf("HardWall");
        public static readonly int Platform = IndexOf("Platform");
        public static readonly int Door = IndexOf("Door");
        public static readonly int InteractiveWall = IndexOf("InteractiveWall");
        public static readonly int InteractiveObject = IndexOf("InteractiveObject");
        public static readonly int Spike = IndexOf("Spike");
        public static readonly int Steam = IndexOf("Steam");
        public static readonly int WeakRange = IndexOf("WeakRange");
        public static readonly int Dead = IndexOf("Dead");
        public static readonly int ThrowShuriken = IndexOf("ThrowShuriken");

        private static int IndexOf(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }
    }
}
