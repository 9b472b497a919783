/*
 * Periodically spawns entities around active terrain chunks. Start loads the EntityData assets
 * under Resources/Entities into spawnList and starts a coroutine. On each interval, while the
 * entity count is below maxEntities, the coroutine picks one random cell per active chunk and
 * rejects it if it is blocked or too near the player. It then spawns every type whose cap, floor
 * tile, time of day, biomes and dimension allow it. Update trims any excess, and ClearEntities
 * destroys all entities.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class SpawningSystem : MonoBehaviour
{
    public Dictionary<string, int> entityCountTable = new Dictionary<string, int>();
    public List<EntityData> spawnList;

    public float minDistanceFromPlayer;
    public int maxEntities;

    public Tilemap collisionMap;
    public Tilemap floorMap;
    public GameObject entityParent;

    public TerrainScript terrainScript;
    public SaveFileManager sfm;
    public DayNightCycle dayNightCycle;
    public float spawningRoutineUpdateInterval;
    public GameObject player;


    /// <summary>
    /// Zeroes every spawnList name and then counts entityParent children by their EntityScript
    /// prefabName, skipping GroundItem. A prefabName that is not in the table makes the indexer
    /// throw KeyNotFoundException, and duplicate EntityData names make Add throw.
    /// </summary>
    void UpdateEntityCountTable()
    {
        
        entityCountTable.Clear();
        foreach (EntityData entity in spawnList)
        {
            entityCountTable.Add(entity.name, 0);
        }
        foreach (Transform entityTransform in entityParent.transform)
        {
            string name = entityTransform.gameObject.GetComponent<EntityScript>().prefabName;
            if (name != "GroundItem")
            {
                entityCountTable[name]++;
            }
            
        }
        foreach(string key in entityCountTable.Keys)
        {
            Debug.Log(key + " : " + entityCountTable[key]);
        }

    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the loop still visits every child and
    /// returns how many children there were.
    /// </summary>
    public int ClearEntities()
    {
        int i = 0;
        foreach (Transform entityTransform in entityParent.transform)
        {
            Destroy(entityTransform.gameObject);
            i++;
        }
        return i;
    }

    void Start()
    {
        EntityData[] allEntityData = Resources.LoadAll<EntityData>("Entities");
        spawnList.Clear();
        foreach (EntityData entity in allEntityData)
        {
            spawnList.Add(entity);
        }

        StartCoroutine(SpawningRoutine());
    }


    /// <summary>
    /// The childCount check happens once per pass, so a single pass can push the total past
    /// maxEntities, which Update then trims.
    /// </summary>
    public IEnumerator SpawningRoutine()
    {
        while (true)
        {
            UpdateEntityCountTable();

           
            if (entityParent.transform.childCount < maxEntities)
            {
                
                foreach (Vector2Int activeChunkPositions in terrainScript.ActiveChunks)
                {

                    Vector2Int spawnPosition = activeChunkPositions;
                    // Random.Range with ints excludes the max, so a chunk at (32, -16) yields x in
                    // 32..47 and y in -16..-1.
                    spawnPosition.x += Random.Range(0, 16);
                    spawnPosition.y += Random.Range(0, 16);

                    //Check collision to see if an entity should spawn or not

                    if (collisionMap.GetTile(new Vector3Int(spawnPosition.x, spawnPosition.y, 0)) != null || (Vector3.Distance(player.transform.position, new Vector3(spawnPosition.x, spawnPosition.y, 0)) < minDistanceFromPlayer))
                    {
                        continue;
                    }

                    //get temperature biome

                    string temperatureBiome = terrainScript.GetTemperatureBiome(spawnPosition);

                    //get terrain biome

                    string reliefBiome = terrainScript.GetReliefBiome(spawnPosition);


                    //get daytime

                    bool isDay = dayNightCycle.isDay();


                    //spawn

                    UpdateEntityCountTable();

                    // Every type that passes the checks spawns on the same cell, so several
                    // entities can appear on one tile in a pass.
                    foreach (EntityData type in spawnList)
                    {

                        // The table is recounted just before this loop, and spawned objects are
                        // parented immediately, so earlier spawns are included.
                        if (type.maxEntityAmount <= entityCountTable[type.name])
                        {
                            continue;
                        }


                        if (type.unspawnableTiles.Contains(floorMap.GetTile(new Vector3Int(spawnPosition.x, spawnPosition.y, 0))))
                        {
                            continue;
                        }


                        

                        // && binds tighter than ||, so this reads as (day and allowed by day) or
                        // (night and allowed by night).
                        if (type.spawnDuringDay && (isDay) || type.spawnDuringNight && (!isDay))
                        {


                            // An empty biome string matches any biome; otherwise it must equal
                            // what terrainScript reports for this cell.
                            if (type.temperatureBiome != "" && type.temperatureBiome != temperatureBiome)
                            {
                                continue;
                            }
                            if (type.reliefBiome != "" && type.reliefBiome != reliefBiome)
                            {
                                continue;
                            }


                            if (type.dimension != sfm.dimension)
                            {
                                continue;
                            }

                            if (entityCountTable.ContainsKey(type.name))
                            {
                                entityCountTable[type.name] += 1;
                            }
                            else
                            {
                                entityCountTable.Add(type.name, 1);
                            }


                            SpawnEntity(type.name, new Vector3(spawnPosition.x + 0.5f, spawnPosition.y + 0.5f, 0));
                        }

                    }

                    
                }
            }
            yield return new WaitForSeconds(spawningRoutineUpdateInterval);
        }
    }

    /// <summary>
    /// Instantiates each spawnList prefab whose name equals entityName, parents it under
    /// entityParent and moves it to pos. It returns true through GameObject's bool conversion if at
    /// least one prefab matched, and the last match decides the result.
    /// </summary>
    public bool SpawnEntity(string entityName, Vector3 pos)
    {
        GameObject prefab = null;
        foreach (EntityData entity in spawnList)
        {
            GameObject prefab_ = entity.prefab;
            if (prefab_.name == entityName)
            {
               prefab = Instantiate(prefab_);
               prefab.transform.parent = entityParent.transform;
               prefab.transform.position = pos;
            }
        }
        return prefab;
    }

        
    /// <summary>
    /// Destroys at most one surplus entity per frame, always the first child, so a large excess
    /// drains over several frames.
    /// </summary>
    private void Update()
    {
        if (entityParent.transform.childCount > maxEntities)
        {
            Destroy(entityParent.transform.GetChild(0).gameObject);
        }
    }
}
