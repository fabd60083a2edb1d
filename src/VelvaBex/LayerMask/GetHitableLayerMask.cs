namespace VelvaBex.LayerMask
{
    /// <summary>
    /// What a player attack can hit.
    /// </summary>
    public static class GetHitableLayerMask
    {
        public static readonly int Hitable = GetLayerMasks.Enemy | GetLayerMasks.Boss | GetLayerMasks.InteractiveWall
                                             | GetLayerMasks.InteractiveObject;
    }
}
