/*
 * Asset describing a spawnable entity: the prefab plus its spawn conditions, namely dimension,
 * biomes, tiles it may not spawn on, day or night, and a maximum count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "New Entity", menuName = "Entity System/Create Entity", order = 1)]
public class EntityData : ScriptableObject
{
    public GameObject prefab;
    [Header("Spawning Conditions")]
    public string dimension;
    public string temperatureBiome;
    public List<TileBase> unspawnableTiles = new List<TileBase>();
    public string reliefBiome;
    public bool spawnDuringDay;
    public bool spawnDuringNight;
    public int maxEntityAmount;
}
