/*
 * Turns the spotlight on only while the item in hand is a tile item that emits light, and off for
 * anything else or an empty hand.
 */
using UnityEngine;

public class SpotlightScript : MonoBehaviour
{
    public UnityEngine.Experimental.Rendering.LWRP.Light2D spotlight;
    public InventoryObject inventory;
    /// <summary>
    /// The last seen item, so the spotlight is updated only when the held item changes.
    /// </summary>
    private ItemObject lastItemInHand;

    void Update()
    {
        var item = inventory.itemInHand;
        if (lastItemInHand != item)
        {
            UpdateSpotlight(item);
        }
        lastItemInHand = item;
    }

    private void UpdateSpotlight(ItemObject item)
    {
        if(item != null)
        {
            if(item.type == ItemType.Tile)
            {
                // Tile items are TileObjects, so the cast is safe.
                TileObject tile = (TileObject)item;
                if (tile.emitsLight)
                {
                    spotlight.enabled = true;
                    return;
                }
            }
        }
        spotlight.enabled = false;
    }
}
