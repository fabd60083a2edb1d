// Stand-in for UnityEngine.GridLayout and Grid: a rectangular cell layout on the object's transform; converts
// world and local positions to cells and cells to world centres with the cell size (a Tilemap takes it from its
// parent Grid).
namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        [SerializeField] private Vector3 size = new Vector3(1f, 1f, 0f);

        public virtual Vector3 cellSize
        {
            get { return size; }
            set { size = value; }
        }

        public Vector3Int LocalToCell(Vector3 localPosition)
        {
            Vector3 s = cellSize;
            return new Vector3Int(
                s.x != 0f ? Mathf.FloorToInt(localPosition.x / s.x) : 0,
                s.y != 0f ? Mathf.FloorToInt(localPosition.y / s.y) : 0,
                s.z != 0f ? Mathf.FloorToInt(localPosition.z / s.z) : 0);
        }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            return LocalToCell(transform.InverseTransformPoint(worldPosition));
        }

        public Vector3 GetCellCenterWorld(Vector3Int position)
        {
            return transform.TransformPoint(Vector3.Scale(new Vector3(position.x + 0.5f, position.y + 0.5f, position.z), cellSize));
        }
    }

    public class Grid : GridLayout
    {
    }
}
