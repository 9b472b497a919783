/*
 * A dropped item lying in the world. Start shows the item's icon and turns on the spotlight for
 * light-emitting tiles. Update pulls the item toward a nearby player whose inventory can take it,
 * and adds it to that inventory on contact.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;

public class GroundItemScript : MonoBehaviour
{
    public float radius;
    public float moveSpeed;
    public ItemObject item;
    public int durability;
    public InventoryObject inventory;
    public Light2D spotlight;
    GameObject player;
    public bool flag;
    private void Start() {
        player = GameObject.Find("Player");
        GetComponentInChildren<SpriteRenderer>().sprite = item.icon;
        if(item.type == ItemType.Tile)
        {
            if(((TileObject)item).emitsLight == true)
            {
                spotlight.enabled = true;
            }
        }
    }
    void Update()
    {
        if(Vector3.Distance(gameObject.transform.position, player.transform.position) < radius && inventory.CheckIfItemCanBeAdded(item) == true)
        {
            flag = true;
            // The step is moveSpeed divided by distance and is not scaled by frame time, so it
            // grows as the item closes in. With moveSpeed 0.5 it is 0.25 at distance 2 and 1 at
            // distance 0.5, which lands exactly on the player.
            transform.position = Vector3.MoveTowards(transform.position, player.transform.position, moveSpeed * ((1f / (Vector3.Distance(gameObject.transform.position, player.transform.position)))));
            if(transform.position == player.transform.position)
            {
                inventory.AddItem(item, 1, durability);
                Destroy(gameObject);
            }
        }
    }
}
