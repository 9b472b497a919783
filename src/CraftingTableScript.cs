/*
 * Opens the crafting interface for this table's recipe type when the player interacts with the
 * cell under the table. The table stays subscribed to tile interaction events from Start until it
 * is destroyed.
 */
using UnityEngine;

public class CraftingTableScript : MonoBehaviour
{
    public RecipeType type;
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
            GameEvents.current.OpenCraftingInterface(type, true);
        }
    }
}
