/*
 * Picks a tree sprite by the temperature biome of the cell under the tree. sprites and biomeName
 * are parallel lists, and every biome name reported for a tree's cell must appear in biomeName. A
 * null biome leaves the default sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeScript : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    public List<string> biomeName = new List<string>();

    private void Start() {
        Vector2Int pos = new Vector2Int((int)(transform.position.x - 0.5f), (int)(transform.position.y - 0.5f));
        if(GameObject.Find("Main Camera").GetComponent<TerrainScript>().GetTemperatureBiome(pos) != null){
            string currentBiome = GameObject.Find("Main Camera").GetComponent<TerrainScript>().GetTemperatureBiome(pos);
            GetComponent<SpriteRenderer>().sprite = sprites[biomeName.IndexOf(currentBiome)];
        }
    }
}
