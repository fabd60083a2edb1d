namespace VelvaBex.LayerMask
{
    /// <summary>
    /// Masks of what bodies collide with. Default is every solid layer a body stands on or is
    /// stopped by; IgnorePlatform is the same without one-way platforms.
    /// </summary>
    public static class GetCollisionLayerMask
    {
        public static readonly int Default = GetLayerMasks.Ground | GetLayerMasks.Wall | GetLayerMasks.HardWall
                                             | GetLayerMasks.Platform | GetLayerMasks.Door | GetLayerMasks.InteractiveWall;
        public static readonly int IgnorePlatform = Default & ~GetLayerMasks.Platform;
        /// <summary>
        /// The level geometry that never moves or breaks.
        /// </summary>
        public static readonly int Static = GetLayerMasks.Ground | GetLayerMasks.Wall | GetLayerMasks.HardWall | GetLayerMasks.Platform;
        /// <summary>
        /// Solid layers a body must never overlap; being inside one means it is stuck.
        /// </summary>
        public static readonly int StuckLayer = GetLayerMasks.Ground | GetLayerMasks.Wall | GetLayerMasks.HardWall;
        /// <summary>
        /// What counts as a floor to land or stick on.
        /// </summary>
        public static readonly int Floor = GetLayerMasks.Ground | GetLayerMasks.Platform;
        /// <summary>
        /// What blocks a line of sight or a shot.
        /// </summary>
        public static readonly int RayLayerMask = GetLayerMasks.Ground | GetLayerMasks.Wall | GetLayerMasks.HardWall
                                                  | GetLayerMasks.Door | GetLayerMasks.InteractiveWall;
    }
}
