// Stand-in for UnityEngine.Tilemaps: tiles are ScriptableObjects holding a sprite; a Tilemap keeps the tiles
// the start sets per cell and answers GetTile/HasTile and its bounds; cell maths comes from GridLayout.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None,
            Sprite,
            Grid
        }

        public Sprite sprite;
        public Color color = Color.white;
        public ColliderType colliderType = ColliderType.Sprite;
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

        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                {
                    return new BoundsInt(Vector3Int.zero, Vector3Int.zero);
                }
                Vector3Int min = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
                Vector3Int max = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
                foreach (Vector3Int p in tiles.Keys)
                {
                    min = new Vector3Int(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3Int(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new BoundsInt(min, max - min + Vector3Int.one);
            }
        }

        public Vector3Int origin => cellBounds.position;
        public Vector3Int size => cellBounds.size;

        public void CompressBounds()
        {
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

        public T GetTile<T>(Vector3Int position) where T : TileBase
        {
            return GetTile(position) as T;
        }

        public bool HasTile(Vector3Int position)
        {
            return GetTile(position) != null;
        }
    }
}
