using UnityEngine;

/// <summary>
/// Bed tile: interacting sets the respawn point, and at night it also skips the night.
/// </summary>
public class BedScript : MonoBehaviour
{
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
        // Tile objects sit at cell + 0.5, so subtracting 0.5 recovers the cell. The this != null
        // check skips a bed that is already destroyed.
        if (this != null && cell.x == this.transform.position.x - 0.5f && cell.y == this.transform.position.y - 0.5f)
        {
            Debug.Log("Spawn point set to :" + this.transform.position);
            GameObject.Find("Main Camera").GetComponent<SaveFileManager>().SetSpawnPoint(this.transform.position);
            if (GameObject.Find("Main Camera").GetComponent<DayNightCycle>().isDay() == false)
            {
                Debug.Log("Sleeping...");
                GameObject.Find("Main Camera").GetComponent<DayNightCycle>().SleepThroughNight();
            }
            else
            {
                Debug.Log("Can only sleep at night");
            }
        }
    }
}
