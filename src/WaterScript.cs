/*
 * Spreads a tile across the floor layer one neighbour at a time. While the player is within 10
 * units and no placement is pending, Update looks at the four cells next to this object and
 * schedules PlaceTile after delay for a matching cell. pause then blocks further scheduling until
 * PlaceTile runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class WaterScript : MonoBehaviour
{
    public Transform player;
    public float delay = 0;
    public Tilemap map;
    public TileBase tile;
    public TileBase overwriteTile;
    bool pause = false;
    Vector3Int cellPos;

    void Start()
    {
        map = GameObject.Find("Grid/Layer1").GetComponent<Tilemap>();
        player = GameObject.Find("Player").GetComponent<Transform>();
    }
    void Update()
    {
        if(Vector3.Distance(player.position, transform.position) < 10 && pause == false)
        {
            List<Vector3Int> cells = GetAdjacentTile();
            for (int i = 0; i < cells.Count; i++)
            {
                // With no overwriteTile set, only empty cells match; otherwise only cells holding
                // overwriteTile match. PlaceTile checks that same field again before writing.
                if(overwriteTile == null)
                {
                    if(map.GetTile(cells[i]) == null)
                    {
                        cellPos = cells[i];
                        // Invoke looks the method up by name, so PlaceTile must keep that name.
                        Invoke("PlaceTile", delay);
                        pause = true;
                    }
                }
                else
                {
                    if(map.GetTile(cells[i]) == overwriteTile)
                    {
                        cellPos = cells[i];
                        Invoke("PlaceTile", delay);
                        pause = true;
                    }
                }
            }
        }
    }
    void PlaceTile()
    {
        // The cell is filled only if it still holds what Update found there, since a chunk load
        // may have put a tile in it meanwhile.
        if(map.GetTile(cellPos) == overwriteTile)
            map.SetTile(cellPos, tile);
        pause = false;
    }
    List<Vector3Int> GetAdjacentTile()
    {
        // Neighbours are taken around the cell this object occupies, in the order up, down, right,
        // left.
        Vector3Int pos = new Vector3Int((int)(transform.position.x - 0.5f),(int)(transform.position.y - 0.5f), 0);
        List<Vector3Int> cells = new List<Vector3Int>();
        cells.Add(new Vector3Int(pos.x, pos.y + 1, pos.z));
        cells.Add(new Vector3Int(pos.x, pos.y - 1, pos.z));
        cells.Add(new Vector3Int(pos.x + 1, pos.y, pos.z));
        cells.Add(new Vector3Int(pos.x - 1, pos.y, pos.z));
        return cells;
    }
}
