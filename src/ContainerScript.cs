/*
 * Links a placed container object to its tile cell. Interacting with that cell opens the named
 * container and breaking it destroys it, both through GameEvents calls keyed by containerName and
 * cell.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
public class ContainerScript : MonoBehaviour
{
    public Vector3Int cell;
    public string containerName;
    void Start()
    {
        GameEvents.current.onInteractWithTile += InteractWithTile;
        GameEvents.current.onBreakTile += BreakTile;
        // cell.z keeps its default 0. BreakTile compares whole vectors, so a broken cell matches
        // only with z 0, while InteractWithTile checks x and y alone.
        cell.x = (int)(transform.position.x - 0.5f);
        cell.y = (int)(transform.position.y - 0.5f);
    }

    void OnDestroy()
    {
        GameEvents.current.onInteractWithTile -= InteractWithTile;
        GameEvents.current.onBreakTile -= BreakTile;
    }

    public void InteractWithTile(Vector3Int _cell)
    {
        if(this != null)
        {
            if(_cell.x == cell.x && _cell.y == cell.y)
            {
                GameEvents.current.OpenContainer(containerName, cell);
            }
        }
    }
    public void BreakTile(Vector3Int _cell)
    {
        if(_cell == cell)
            GameEvents.current.DestroyContainer(containerName, cell);
    }
}
