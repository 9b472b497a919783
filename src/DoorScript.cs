/*
 * Swaps a door tile between its open and closed versions when the player interacts with the cell
 * under it. It writes to the tilemap found above this object, and the open field decides which
 * tile is set.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class DoorScript : MonoBehaviour
{
    public bool open = false;
    public TileBase openTile;
    public TileBase closedTile;

    void Start()
    {
        GameEvents.current.onInteractWithTile += InteractWithTile;
    }

    void OnDestroy()
    {
        GameEvents.current.onInteractWithTile -= InteractWithTile;
    }

    public void InteractWithTile(Vector3Int cell)
    {
        if (this != null && cell.x == this.transform.position.x - 0.5f && cell.y == this.transform.position.y - 0.5f)
        {
            if(open == true)
            {
                // GetComponentInParent finds the tilemap this object sits under, and the tile is
                // set at the cell computed from the object's own position.
                this.gameObject.GetComponentInParent<Tilemap>().SetTile(new Vector3Int((int)(transform.position.x - 0.5f), (int)(transform.position.y - 0.5f), 0), closedTile);
            }
            else
            {
                this.gameObject.GetComponentInParent<Tilemap>().SetTile(new Vector3Int((int)(transform.position.x - 0.5f), (int)(transform.position.y - 0.5f), 0), openTile);
            }
        }
    }
}
