/*
 * Fires the portal event for portaltype when the player interacts with the portal's cell while
 * standing inside its trigger. touching follows the trigger enter and exit calls.
 */
using UnityEngine;

public class PortalScript : MonoBehaviour
{
    public string portaltype;
    bool touching = false;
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
        if (this != null && touching && cell.x == this.transform.position.x - 0.5f && cell.y == this.transform.position.y - 0.5f)
        {
            GameEvents.current.PortalTrigger(portaltype);
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        // The player is recognised by the collider's object name, so that object must be named
        // Player.
        if(other.name == "Player")
        {
            touching = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.name == "Player")
        {
            touching = false;
        }
    }
}
