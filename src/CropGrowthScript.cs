/*
 * Grows a crop at random: each physics step has a growthSpeed-in-99999 chance of setting the tile
 * under this object to growthStageTiles[growthStage + 1]. For example, growthSpeed 100 gives about
 * 0.1% per step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class CropGrowthScript : MonoBehaviour
{
    [Tooltip("Growth Speed between 1 and 1000(exclusive)")]
    public int growthSpeed;
    public int growthStage = 0;
    public List<TileBase> growthStageTiles = new List<TileBase>();
    void FixedUpdate()
    {
        if (Random.Range(1, 100000) <= growthSpeed)
        {
            gameObject.GetComponentInParent<Tilemap>().SetTile(new Vector3Int((int)(transform.position.x - 0.5f), (int)(transform.position.y - 0.5f), 0), growthStageTiles[growthStage + 1]);
        }
    }
}
