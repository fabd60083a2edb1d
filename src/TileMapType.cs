/// <summary>
/// Tile kinds for the map: ground, wall, slope, and none.
/// </summary>
public enum TileMapType
{
    Ground,
    Wall,
    Slope,
    None
}
