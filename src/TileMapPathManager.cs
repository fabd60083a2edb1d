using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The tile map object of a sequence. The first tile map is the ground that paths are worked out on.
/// </summary>
public class TileMapPathManager : MonoBehaviour
{
    public List<Tilemap> tileMap = new List<Tilemap>();
}
