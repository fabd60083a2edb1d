// Stand-in for UnityEngine.Tilemaps: tiles are ScriptableObjects; a Tilemap keeps the tiles the start sets per
// cell and answers GetTile; cell maths comes from GridLayout.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Tile is empty in this stub, unlike Unity's Tile, which carries a sprite, a color and a
    /// collider type.
    /// </summary>
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
    }

    public class Tilemap : GridLayout
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public Color color { get; set; } = Color.white;

        public override Vector3 cellSize
        {
            get
            {
                Grid grid = transform != null && transform.parent != null ? transform.parent.GetComponentInParent<Grid>() : null;
                return grid != null ? grid.cellSize : base.cellSize;
            }
            set { base.cellSize = value; }
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                tiles.Remove(position);
            }
            else
            {
                tiles[position] = tile;
            }
        }

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.TryGetValue(position, out TileBase tile) && tile != null ? tile : null;
        }
    }
}
