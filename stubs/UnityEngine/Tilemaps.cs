// Stand-in for Unity: tiles and tilemaps. Setting a tile whose gameObject is set puts a copy of that
// object under the tilemap at the cell centre; replacing or clearing the tile destroys the copy.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GridLayout : Behaviour
    {
        public Vector3 cellSize = Vector3.one;

        public Vector3Int WorldToCell(Vector3 world)
        {
            // Cells are one unit wide and unrotated here whatever cellSize says, and CellToWorld
            // and GetCellCenterWorld work the same way. Unity scales by cellSize.
            var p = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell) { return transform.position + new Vector3(cell.x, cell.y, cell.z); }
        public Vector3 GetCellCenterWorld(Vector3Int cell) { return CellToWorld(cell) + new Vector3(0.5f, 0.5f, 0); }
    }

    public partial class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    public partial class TileBase : ScriptableObject { }

    public partial class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
        public GameObject gameObject;
    }

    public partial class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        readonly Dictionary<Vector3Int, GameObject> instances = new Dictionary<Vector3Int, GameObject>();

        public TileBase GetTile(Vector3Int position) { return tiles.TryGetValue(position, out var t) && t != null ? t : null; }
        public T GetTile<T>(Vector3Int position) where T : TileBase { return GetTile(position) as T; }
        public bool HasTile(Vector3Int position) { return GetTile(position) != null; }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tiles.TryGetValue(position, out var old) && old == tile && old != null) return;
            if (instances.TryGetValue(position, out var obj))
            {
                Object.Destroy(obj);
                instances.Remove(position);
            }
            if (tile == null) { tiles.Remove(position); return; }
            tiles[position] = tile;
            if (tile is Tile t && t.gameObject != null)
            {
                var copy = Object.Instantiate(t.gameObject, transform);
                copy.transform.position = GetCellCenterWorld(position);
                instances[position] = copy;
            }
        }

        public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray)
        {
            for (int i = 0; i < positionArray.Length; i++) SetTile(positionArray[i], tileArray[i]);
        }

        /// <summary> The tiles of the block, x fastest, then y, then z. </summary>
        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            var result = new TileBase[bounds.size.x * bounds.size.y * bounds.size.z];
            int i = 0;
            for (int z = 0; z < bounds.size.z; z++)
                for (int y = 0; y < bounds.size.y; y++)
                    for (int x = 0; x < bounds.size.x; x++)
                        result[i++] = GetTile(new Vector3Int(bounds.position.x + x, bounds.position.y + y, bounds.position.z + z));
            return result;
        }

        public void ClearAllTiles()
        {
            foreach (var p in new List<Vector3Int>(tiles.Keys)) SetTile(p, null);
        }
    }
}
