/*
 * Generates and streams a chunked 2D tile world around the player. Each frame Update rounds the
 * player position to the nearest multiple of chunksize, and when that changes UpdateChunks
 * compares the new square of chunk origins with the old one and has saveFileManager save leaving
 * chunks and load arriving ones. GenerateChunk builds a chunk from seeded integer Perlin noise
 * maps on a 1..99 scale: ordered PaintMap calls write tiles where every map lies in its band,
 * later calls overwriting earlier ones, and PaintStructure stamps file-based structures where a
 * whole chunk fits a band. Biome queries reuse the same noise seeds to label the player's tile,
 * drive the text display and start or fade snow. A shared randomSeedCounter, reset in
 * LoadStartingAreaChunks, feeds every reseed of UnityEngine.Random, and portal events switch
 * between "overworld" and "caves" through WarpDimension.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using System;
using Unity.Burst;

[BurstCompile]
public class TerrainScript : MonoBehaviour
{
    /// <summary>
    /// Edge length of a square chunk in tiles; the literal 256 in GenerateChunk's CheckForTile
    /// tests is chunksize * chunksize, so the two must change together.
    /// </summary>
    private int chunksize = 16;
    public SaveFileManager saveFileManager;
    public GameObject player;
    public Text coordinatesDisplayText;
    public Vector2Int playerCoordinates;
    public int randomSeedCounter;
    /// <summary>
    /// Limit on the absolute x or y of a chunk origin, in tiles; GenerateChunk refuses chunks
    /// beyond it.
    /// </summary>
    public int maxDFromOrigin = 32000;
    
    //biome & map generation settings
    public float reliefmodifier;
    /// <summary>
    /// Each modifier is the scale divisor passed to GenerateNoiseMap, so a larger value stretches
    /// that layer's features over more tiles.
    /// </summary>
    public float temperaturemodifier;
    public float rivermodifier;
    public float cavemodifier;
    public float coalOreModifier;
    public float copperOreModifier;
    public float ironOreModifier;
    public float goldOreModifier;
    public Tilemap Layer1;
    public Tilemap Layer2;
    public Tilemap Background;

    /// <summary>
    /// Each band is read as (x, y]: a noise value v matches when x &lt; v &lt;= y on the 1..99
    /// scale. With integer values, (37, 38] matches only 38.
    /// </summary>
    public Vector2Int desertBounds;
    public Vector2Int temperateBounds;
    public Vector2Int snowBounds;
    public Vector2Int caveBounds;
    public Vector2Int coalOreBounds;
    public Vector2Int tinOreBounds;
    public Vector2Int copperOreBounds;
    public Vector2Int ironOreBounds;
    public Vector2Int goldOreBounds;
    public Vector2Int silverOreBounds;
    public Vector2Int riverBounds;
    public Vector2Int mountainBounds;
    public Vector2Int forestBounds;
    public Vector2Int plainsBounds;
    public Vector2Int beachBounds;
    public Vector2Int waterBounds;
    
    
    //Structure Generation Settings
    public float pCaveEntrance;
    /// <summary>
    /// Chance that a chunk passing its structure test gets the structure; PaintStructure skips it
    /// when this is below a draw from the structure's own seed.
    /// </summary>
    public float pVillage;
    public float pCastle;
    public float pTomb;
    public float pIgloo;
    public float pShip;
    public Vector2Int caveEntranceBounds;
    public Vector2Int villageBounds;
    public Vector2Int castleBounds;
    public Vector2Int tombBounds;
    /// <summary>
    /// Last frame's biome names; Update compares a fresh temperature biome with temperatureBiome to
    /// detect a change before overwriting both.
    /// </summary>
    public string temperatureBiome;
    public string reliefBiome;
    public ParticleSystem snowParticles;
    public Material snowMaterial;

    /// <summary>
    /// Inspector-editable name and number pair; structureDictionary uses it to give a structure
    /// name a fixed seed offset.
    /// </summary>
    [System.Serializable] public class stringAndInt
    {
        public string myString;
        public int myInt;
    }
    
    /// <summary>
    /// PaintStructure scans the whole list, so the last entry matching a name wins; a myInt of 0
    /// counts as absent.
    /// </summary>
    public List<stringAndInt> structureDictionary;
    

    /// <summary>
    /// PaintStructure reads one file per tilemap in this list, named after the tilemap, and
    /// ClearChunk empties all of them.
    /// </summary>
    public List<Tilemap> tilemaps;
    public TileBase Bedrock;
    public TileBase ice;
    public TileBase water;
    public TileBase rock;
    public TileBase grass;
    public TileBase sand;
    public TileBase tree;
    public TileBase snow;
    public TileBase dirt;
    public TileBase coarseDirt;
    public TileBase cactus;
    public TileBase caveEntrance;
    public TileBase caveExit;
    public TileBase longGrass;
    public TileBase coalOre;
    public TileBase ironOre;
    public TileBase copperOre;
    public TileBase clay;
    public TileBase tinOre;
    public TileBase goldOre;
    public TileBase silverOre;
    /// <summary>
    /// Tile that structure files use to mark a cell to be emptied; PaintStructure writes null in
    /// its place.
    /// </summary>
    public TileBase Placeholder;

    /// <summary>
    /// World seed; noise layers use fixed offsets from it (+1 relief, +2 rivers, +21 and up for
    /// ores), so each layer is independent but repeatable.
    /// </summary>
    public int seed;
    /// <summary>
    /// Half the side of the loaded square, in chunks: GetNearestChunks loads 2 * renderDistance
    /// chunks along each axis.
    /// </summary>
    public int renderDistance;

    /// <summary>
    /// Lower-left tile of each loaded chunk. GetNearestChunks replaces this list rather than
    /// clearing it.
    /// </summary>
    public List<Vector2Int> ActiveChunks;
    /// <summary>
    /// Multiple of chunksize nearest the player; it is a chunk corner, and the loaded square is
    /// centred on it.
    /// </summary>
    public Vector2Int nearestChunk;

    /// <summary>
    /// False until FindSuitableSpawnArea places the player; while false, UpdateChunks saves and
    /// loads at once instead of queueing.
    /// </summary>
    public bool hasFoundSuitableSpawn;
    /// <summary>
    /// True only strictly inside the loaded square. With nearestChunk (32, 0), renderDistance 2 and
    /// chunksize 16, x must lie in (0, 64) and y in (-32, 32); edge points count as outside.
    /// </summary>
    public bool IsPositionWithinWorldBounds(Vector3 pos)
    {
        if (pos.x < nearestChunk.x + renderDistance * chunksize && pos.x > nearestChunk.x - renderDistance * chunksize && 
            pos.y < nearestChunk.y + renderDistance * chunksize && pos.y > nearestChunk.y - renderDistance * chunksize )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Queued chunk work is finished and every active chunk is saved before dimension changes, so
    /// the saves go to the dimension that is being left.
    /// </summary>
    public void WarpDimension(string dim)
    {
        // Calls saveFileManager.Update directly instead of waiting for frames; the loop exits only
        // once that leaves chunksToLoadOrSave empty.
        while (saveFileManager.chunksToLoadOrSave.Count > 0)
            saveFileManager.Update();
        for (int i = 0; i < ActiveChunks.Count; i++)
        {
            saveFileManager.SaveChunk(ActiveChunks[i]);
        }
        // LoadStartingAreaChunks runs after the switch, so chunks around the unmoved player come
        // from the new dimension and randomSeedCounter restarts at 0.
        saveFileManager.dimension = dim;
        GameEvents.current.WarpDimension(dim);
        LoadStartingAreaChunks();
    }
    /// <summary>
    /// GameEvents.current must already exist when Start runs.
    /// </summary>
    void Start()
    {
        GameEvents.current.onPortalTrigger += PortalTrigger;
    }

    //finds suitable spawn
    public IEnumerator FindSuitableSpawnArea()
    {
        // Each pass scans rightwards along Layer1 from the player's rounded cell until it meets an
        // empty cell. It then moves the player 16 up and 16 right and waits a frame, so Update can
        // load chunks at the new spot before the next pass. Those loads are synchronous because
        // hasFoundSuitableSpawn is still false.
        for(;;){
            Vector3Int start = Vector3Int.RoundToInt(player.transform.position); //initialise start position

            while (Layer1.GetTile(start) != null) //if it is a tile
            {
                // Tiles are matched by asset name, so renaming the grass, snow or sand assets
                // stops them counting as spawnable.
                if (Layer1.GetTile(start).name == "grass" || Layer1.GetTile(start).name == "snow" || Layer1.GetTile(start).name == "sand" )
                { //if the tile can be spawned on (i.e. not water, rock, etc)
                    if (!Layer2.GetTile(start)) //if there is already nothing else on it (i.e. not a tree)
                    {
                        // CellToWorld returns the cell's corner; the 0.5 offset centres the player
                        // on the tile.
                        player.transform.position = Layer1.CellToWorld(start) + new Vector3(0.5f, 0.5f, 0); //set the player spawn to the tile
                        hasFoundSuitableSpawn = true;
                        saveFileManager.SetSpawnPoint(player.transform.position);
                        yield break;
                    }
                }
                start.x += 1; //move along in the x direction looking for suitable spawn chunks
            }

            Debug.Log("No suitable spawn area found nearby, expanding search region");
            player.transform.position += new Vector3(16, 16, 0); //move the player up to start looking elsewhere
            yield return null;
        }
    }

    //all the different portal triggers (from caves to surface, from surface to caves)
    public void PortalTrigger(string portaltype)
    {
        // A portal only warps from the dimension it leads out of, so a cave entrance touched
        // inside the caves does nothing.
        switch (portaltype)
        {
            case "CaveEntrance":
                if (saveFileManager.dimension == "overworld")
                {
                    WarpDimension("caves"); //moving from cave entrances to caves
                    break;
                }
                break;
            case "CaveExit":
                if (saveFileManager.dimension == "caves") //moving from caves to cave exits
                {
                    WarpDimension("overworld"); //moving from cave exits to surface
                    break;
                }
                break;
            default:
                Debug.Log("PortalTrigger Error:  portal type not recognised");
                break;
        }
    }

    /// <summary>
    /// routine holds the running EmitSnow; FadeSnow reads isFadeIn as its direction on every step;
    /// isFading stops a second FadeSnow from starting.
    /// </summary>
    Coroutine routine;
    bool isFadeIn, isFading;

    /// <summary>
    /// First emits particles at random points until the system holds 200, then keeps emitting one
    /// flake per yield along the top edge until Update stops it with StopCoroutine.
    /// </summary>
    IEnumerator EmitSnow()
    {
        var interval = 0f;
        snowParticles.Clear();
        while(snowParticles.particleCount < 200)
        {
            var snowEmitParams = new ParticleSystem.EmitParams();
            var rand1 = Random.Range(-18f, 30f);
            var rand2 = Random.Range(-12f, 12f);

            snowEmitParams.position = new Vector3(rand1, rand2, 0);
            // Both ends of the Lerp are 5, so the start lifetime is 5 seconds whatever the y
            // position.
            snowEmitParams.startLifetime = Mathf.Lerp(5, 5, snowEmitParams.position.y / 24);
            snowEmitParams.velocity = new Vector3(-2, -5, 0);

            snowParticles.Emit(snowEmitParams, 1);
        }

        for(;;)
        {
            var snowEmitParams = new ParticleSystem.EmitParams();
            var rand1 = Random.Range(-18f, 30f);

            // New flakes start at y = 12, the top of the first loop's -12..12 range.
            snowEmitParams.position = new Vector3(rand1, 12, 0);
            snowEmitParams.startLifetime = 5;
            snowEmitParams.velocity = new Vector3(-2, -5, 0);

            snowParticles.Emit(snowEmitParams, 1);

            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Moves snowMaterial's alpha by 0.01 per frame, up while isFadeIn is true and down otherwise,
    /// so a full fade takes about 100 frames. Update can reverse a running fade by flipping
    /// isFadeIn. The coroutine ends at 1 going up or 0 going down, clearing isFading.
    /// </summary>
    IEnumerator FadeSnow()
    {
        isFading = true;
        var increment = .01f;
        // The colour is read once; later steps work on this copy, so other writes to
        // snowMaterial.color during a fade get overwritten.
        Color color = snowMaterial.color;
        for(;;)
        {
            color.a += isFadeIn ? increment : -increment;

            if(isFadeIn && color.a >= 1 || !isFadeIn && color.a <= 0)
            {
                isFading = false;
                yield break;
            }

            snowMaterial.color = color;
            yield return null;
        }
    }
    //paints tilemaps given map coordinates and bounds of the tilemaps
    public void PaintMap(Tilemap tilemap, List<int[,]> maps, List<Vector2Int> bounds, TileBase tile, float probability, Vector2Int coordinates) //paints the input tilemap
    {
        // A cell gets tile where every map k holds a value in the band bounds[k], and the cell
        // then survives with chance probability. Reseeding from seed + randomSeedCounter gives
        // each call a fresh sequence, so draws depend on how many seeded calls ran since the last
        // reset, not on coordinates alone. A null tile erases matching cells.
        Random.InitState(seed + randomSeedCounter); //increments seed so that tiles are not placed as copies of each other
        randomSeedCounter += 1;

        var positionList = new List<Vector3Int>();
        var tileList = new List<TileBase>();

        // A GenerateNoiseMap result is chunksize + 1 long, so GetUpperBound is chunksize: i and j
        // run 0..15 and never reach the unfilled last row and column.
        for (int i = 0; i < maps[0].GetUpperBound(0); i++)
        {
            for (int j = 0; j < maps[0].GetUpperBound(1); j++)
            {
                var addTile = true; //so long as multiple conditions are satisfies
                // maps and bounds are paired by index and must have the same count; failing any
                // one band drops the cell.
                for (int k = 0; k < maps.Count; k++)
                {
                    if (!(maps[k][i, j] > bounds[k].x && maps[k][i, j] <= bounds[k].y))
                    {
                        addTile = false;
                    }
                }

                if (addTile == true)
                {
                    // A number is drawn only for cells that pass the bands, so changing a band
                    // also shifts the draws for every later cell.
                    if (Random.value < probability)
                    {
                        positionList.Add(new Vector3Int(i + coordinates.x, j + coordinates.y, 0)); //add tile position to the list
                        tileList.Add(tile);
                    }
                }
            }
        }
        TileBase[] tileArray = new TileBase[tileList.Count];
        for (int i = 0; i < tileArray.Length; i++)
        {
          tileArray[i] = tileList[i];
        }

        Vector3Int[] positionArray = new Vector3Int[positionList.Count];

        for (int i = 0; i < positionArray.Length; i++)
        {
            positionArray[i] = positionList[i];
        }
        // One batched SetTiles writes every kept cell; cells that failed stay as they were on the
        // tilemap.
        tilemap.SetTiles(positionArray, tileArray); //batch set the tiles to the position in a fast manner
    }

    /// <summary>
    /// Stamps a structure at coordinates when a draw from a seed tied to the name and chunk passes
    /// probability. Each tilemap is read from Resources/Structures/name/tilemap-name under
    /// Application.dataPath, one "x,y,tileName" line per tile with x and y relative to coordinates.
    /// File.ReadAllLines throws if a file is missing, and Int32.Parse throws on a malformed line.
    /// </summary>
    public void PaintStructure(string name, Vector2Int coordinates, float probability) //paints a premade structure
    {
        var tempSeed = 0; //get the offset paramater for specific structures
        foreach (var structure in structureDictionary)
        {
            if (structure.myString == name)
            {
                tempSeed = structure.myInt;
            }
        }

        // On fallback the seed comes from the running counter, so that structure's draw depends on
        // call order rather than being fixed per chunk.
        if (tempSeed == 0) //if not found in dictionary
        {
            tempSeed = randomSeedCounter;
            randomSeedCounter += 1;
        }

        //initialise seed unique to structure and coordinates
        Random.InitState(seed + tempSeed + ((coordinates.x + coordinates.y) * (coordinates.x + coordinates.y + 1) / 2 + coordinates.y ));

        // The seed above adds a Cantor-style pairing of the chunk origin: for (16, 32) it is 48 *
        // 49 / 2 + 32 = 1208. With a fixed offset, a chunk draws the same value every time. The
        // structure is skipped when probability is below that draw.
        if (probability < Random.value)
        {
            
            return;
        }

        foreach (var tilemap in tilemaps)
        {
            var fileContents = File.ReadAllLines(Application.dataPath + "/Resources/Structures/" + name + "/" + tilemap.name);

            for (var i = 0; i < fileContents.Length; i++)
            {
                var line = fileContents[i];

                var splitData = line.Split(',');

                var x = Int32.Parse(splitData[0]);
                var y = Int32.Parse(splitData[1]);

                var position = new Vector3Int(x + coordinates.x, y + coordinates.y, 0);

                var tileName = splitData[2];

                TileBase tile = null;
                // Tiles are found by asset name in saveFileManager.Tiles, taking the first match;
                // an unknown name leaves tile null and clears the cell.
                foreach (var t in saveFileManager.Tiles)
                {
                    if (t.name == tileName)
                    {
                        tile = t;
                        break;
                    }
                }

                // Placeholder cells are written as empty, so a structure can cut holes in terrain
                // painted earlier.
                if(tile == Placeholder)
                {
                    tilemap.SetTile(position, null);
                }
                else
                {
                    tilemap.SetTile(position, tile);
                }
            }
        }
    }

    /// <summary>
    /// Empties a chunksize by chunksize square starting at coordinates on every tilemap, one
    /// SetTile per cell.
    /// </summary>
    void ClearChunk(Vector2Int coordinates) //sets a chunk, given coordinates, to null.
    {
        for (int i = 0; i < tilemaps.Count; i++)
        {
            for (int j = 0; j < chunksize; j++)
            {
                for (int k = 0; k < chunksize; k++)
                {
                    tilemaps[i].SetTile(new Vector3Int(j + coordinates.x, k + coordinates.y, 0), null);
                }
            }
        }
    }

    /// <summary>
    /// Returns "underground" in caves. In the overworld, snow is tested first, then temperate, then
    /// desert, so overlapping bands resolve in that order. An unknown dimension, or a value in no
    /// band, logs an error and returns an empty string.
    /// </summary>
    public string GetTemperatureBiome(Vector2Int coordinates)
    {
        // GenerateNoiseMap subtracts half the width from x, so shifting by -chunksize/2 makes cell
        // [8, 8] sample the same point GenerateChunk's tempmap uses for this tile. Tile 100:
        // offset 92, centre samples 8 - 8 + 92 = 92; chunk 96, cell 4 samples 4 - 8 + 96 = 92.
        var tempcoords = new Vector2Int(coordinates.x - chunksize / 2, coordinates.y - chunksize / 2);
        var biomePoint = GenerateNoiseMap(chunksize, chunksize, seed, temperaturemodifier, 4, .5f, 2, tempcoords)[chunksize / 2, chunksize / 2];

        switch(saveFileManager.dimension)
        {
            case "caves":
                return "underground";
            case "overworld":
                if (CheckIfValueIsWithinBounds(biomePoint, snowBounds))
                {
                    return "snow";
                }
                break;
            default:
                Debug.LogError("Get temperature biome error (dimension not recognised)");
                return "";
        }
        if (CheckIfValueIsWithinBounds(biomePoint, temperateBounds))
        {
            return "temperate";
        }
        else if (CheckIfValueIsWithinBounds(biomePoint, desertBounds))
        {
            return "desert";
        }
        Debug.LogError("Get temperature biome error (overworld biome not found)");
        return "";
    }

    /// <summary>
    /// Half-open test: with bounds (30, 60), 30 fails while 31 and 60 pass. PaintMap and
    /// CheckForBandUsingBounds apply the same rule inline.
    /// </summary>
    bool CheckIfValueIsWithinBounds(int value, Vector2Int bounds)
    {
        if(value > bounds.x && value <= bounds.y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same centre-cell sampling as GetTemperatureBiome, with seed + 1 to match reliefmap.
    /// Overworld order is mountains, forest, plains, beach, ocean, and the first matching band
    /// wins. A value in no band is logged and gives an empty string.
    /// </summary>
    public string GetReliefBiome(Vector2Int coordinates)
    {
        var tempcoords = new Vector2Int(coordinates.x - chunksize / 2, coordinates.y - chunksize / 2);
        var biomePoint = GenerateNoiseMap(chunksize, chunksize, seed + 1, reliefmodifier, 4, .5f, 2, tempcoords)[chunksize / 2, chunksize / 2];
        switch(saveFileManager.dimension)
        {
            case "caves":
                return "underground";
            case "overworld":
                if (CheckIfValueIsWithinBounds(biomePoint, mountainBounds))
                {
                    return "mountains";
                }
                break;
            default:
                Debug.LogError("Get relief biome error (dimension not recognised)");
                return "";
        }
        if (CheckIfValueIsWithinBounds(biomePoint, forestBounds))
        {
            return "forest";
        }
        else if (CheckIfValueIsWithinBounds(biomePoint, plainsBounds))
        {
            return "plains";
        }
        else if (CheckIfValueIsWithinBounds(biomePoint, beachBounds))
        {
            return "beach";
        }
        else if (CheckIfValueIsWithinBounds(biomePoint, waterBounds))
        {
            return "ocean";
        }

        Debug.LogError("Get relief biome error (overworld biome not found). Relief of tile: " + biomePoint);
        return "";

    }

    /// <summary>
    /// Builds a chunk whose lower-left tile is coordinates: Bedrock on Background, then the
    /// dimension's ground, plants, ores and structures on Layer1 and Layer2. PaintMap only writes
    /// cells whose bands match, so cells no call touches keep what the layers already held.
    /// </summary>
    public void GenerateChunk(string dimension, Vector2Int coordinates)
    {
        // Only the origin is checked, so a chunk starting just inside the limit still extends
        // chunksize - 1 tiles past it.
        if(Mathf.Abs(coordinates.x) > maxDFromOrigin || Mathf.Abs(coordinates.y) > maxDFromOrigin)
        {
            Debug.LogError("Reached world limit");
            return;
        }

        // Each generated chunk advances randomSeedCounter, which shifts the seeds of every later
        // PaintMap and PaintStructure fallback.
        Random.InitState(seed + randomSeedCounter); //increments seed so that tiles are not placed as copies of each other
        randomSeedCounter += 1;

        TileBase[] tileArray = new TileBase[chunksize * chunksize];
        Vector3Int[] positionArray = new Vector3Int[chunksize * chunksize];
        var counter = 0;
        for (var i = coordinates.x; i < coordinates.x + chunksize; i++)
        {
            for (var j = coordinates.y; j < coordinates.y + chunksize; j++)
            {
                tileArray[counter] = Bedrock;
                positionArray[counter] = new Vector3Int(i, j, 0);
                counter += 1;
            }
        }
        // Background is filled before the dimension check, so even an unrecognised dimension
        // leaves the chunk floored with Bedrock.
        Background.SetTiles(positionArray, tileArray);

        //creates noise maps
        int[,] tempmap = GenerateNoiseMap(chunksize, chunksize, seed, temperaturemodifier, 4, .5f, 2, coordinates);
        // seed and seed + 1 match the seeds GetTemperatureBiome and GetReliefBiome use, so the
        // displayed biome agrees with the painted tiles. undergroundMap and caveMap share
        // cavemodifier but use different seeds.
        int[,] reliefmap = GenerateNoiseMap(chunksize, chunksize, seed + 1, reliefmodifier, 4, .5f, 2, coordinates);
        int[,] rivermap = GenerateNoiseMap(chunksize, chunksize, seed + 2, rivermodifier, 4, .5f, 2, coordinates);
        int[,] undergroundMap = GenerateNoiseMap(chunksize, chunksize, seed + 3, cavemodifier, 4, .5f, 2, coordinates);
        int[,] caveMap = GenerateNoiseMap(chunksize, chunksize, seed + 4, cavemodifier, 4, .5f, 2, coordinates);

        // Call order is precedence: each PaintMap overwrites matching cells of earlier ones. For
        // example, river water replaces any ground painted before it, mountain rock replaces
        // trees, and ice comes last on Layer1.
        switch (dimension) //paint tilemaps differently depending on  dimension
        {
            case "overworld":
                //ore noise maps
                int[,] coalOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 21, coalOreModifier, 4, .5f, 2, coordinates);
                // Ore seeds start at seed + 21, away from the terrain layers' seeds.
                int[,] ironOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 22, ironOreModifier, 4, .5f, 2, coordinates);
                int[,] copperOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 23, copperOreModifier, 4, .5f, 2, coordinates);
                int[,] tinOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 24, copperOreModifier, 4, .5f, 2, coordinates);

                //sand (1st Layer)
                PaintMap(Layer1, new List<int[,]> { reliefmap }, new List<Vector2Int> { beachBounds }, sand, 1, coordinates); //paint beach (1st layer)
                // Desert ground: sand where relief is in the forest or plains band and temperature
                // is in the desert band; sparse trees and cacti follow on Layer2.
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, desertBounds }, sand, 1, coordinates); //paint sand (1st layer)
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, desertBounds }, sand , 1, coordinates); //paint sand (1st layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, desertBounds }, tree, .005f, coordinates); //paint tree (2nd layer)

                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, snowBounds }, snow, 1, coordinates); //paint snow (1st layer)
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, snowBounds }, snow, 1, coordinates); //paint snow (1st layer)

                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, temperateBounds }, grass, 1, coordinates); //paint grass (1st layer)
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, temperateBounds }, grass, 1, coordinates); //paint grass (1st layer)

                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, temperateBounds }, tree, .4f, coordinates); //paint tree (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, snowBounds }, tree, .3f, coordinates); //paint tree (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, temperateBounds }, tree, .02f, coordinates); //paint tree (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, snowBounds }, tree, .01f, coordinates); //paint tree (2nd layer)

                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, temperateBounds }, longGrass, .05f, coordinates); //paint longGrass (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, temperateBounds }, longGrass, .05f, coordinates); //paint longGrass (2nd layer)

                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { forestBounds, desertBounds }, cactus, .01f, coordinates); //paint cactus (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { plainsBounds, desertBounds }, cactus, .01f, coordinates); //paint cactus (2nd layer)

                //riverbanks
                PaintMap(Layer1, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(37, 38) }, sand, 1, coordinates); //paint sand (1st layer)
                // Banks are river values of exactly 38 or 43. Clay then replaces about 20% of that
                // sand, and Layer2 is cleared so nothing stands on the banks.
                PaintMap(Layer1, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(42, 43) }, sand, 1, coordinates); //paint sand (1st layer)
                PaintMap(Layer1, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(37, 38) }, clay, .2f, coordinates); //paint clay (1st layer)
                PaintMap(Layer1, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(42, 43) }, clay, .2f, coordinates); //paint clay (1st layer)

                PaintMap(Layer2, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(37, 38) }, null, 1, coordinates); //clear 2nd layer over riverbanks
                PaintMap(Layer2, new List<int[,]> { rivermap }, new List<Vector2Int> { new Vector2Int(42, 43) }, null, 1, coordinates); //clear 2nd layer over riverbanks

                //water
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { waterBounds, desertBounds }, water, 1, coordinates); //paint water (1st layer)
                // Ocean water is painted only for desert and temperate temperatures; snowy ocean
                // is left to the ice call below.
                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { waterBounds, temperateBounds }, water, 1, coordinates); //paint water (1st layer)
                PaintMap(Layer1, new List<int[,]> { rivermap }, new List<Vector2Int> { riverBounds }, water, 1, coordinates); //paint river water
                PaintMap(Layer2, new List<int[,]> { rivermap }, new List<Vector2Int> { riverBounds }, null, 1, coordinates); //clear 2nd layer over rivers

                //Mountains && caves (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap }, new List<Vector2Int> { mountainBounds }, rock, 1, coordinates); //paint rock (2nd layer)
                // Mountains put rock on Layer2 over coarse dirt. Each ore replaces rock with
                // chance 0.5 where its own noise is in band, then cave and river cells inside
                // mountains are cleared back to bare ground.
                PaintMap(Layer1, new List<int[,]> { reliefmap }, new List<Vector2Int> { mountainBounds }, coarseDirt, 1, coordinates); //paint coarseDirt (1st layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, coalOreMap }, new List<Vector2Int> { mountainBounds, coalOreBounds }, coalOre, .5f, coordinates); //paint coalOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, ironOreMap }, new List<Vector2Int> { mountainBounds, ironOreBounds }, ironOre, .5f, coordinates); //paint ironOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, copperOreMap }, new List<Vector2Int> { mountainBounds, copperOreBounds }, copperOre, .5f, coordinates); //paint copperOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap, tinOreMap }, new List<Vector2Int> { mountainBounds, tinOreBounds }, tinOre, .5f, coordinates); //paint tinOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { undergroundMap, reliefmap }, new List<Vector2Int> { caveBounds, mountainBounds }, null, 1, coordinates); //clear 2nd layer over caves
                PaintMap(Layer2, new List<int[,]> { rivermap, reliefmap }, new List<Vector2Int> { riverBounds, mountainBounds }, null, 1, coordinates); //clear 2nd layer over rivers

                PaintMap(Layer1, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { waterBounds, snowBounds }, ice, 1, coordinates); //paint ice (1st layer)

                //structures (1st layer)
                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap }, new List<Vector2Int> { caveEntranceBounds }) == true)
                {
                    // Structure tests need all 256 relief cells (and temperature cells where
                    // given) in band; PaintStructure then applies its own chance.
                    PaintStructure("CaveEntrance", coordinates, pCaveEntrance); //paint caveEntrance (1st layer)
                }

                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { villageBounds, temperateBounds }) == true)
                {
                    // Every Layer1 cell must already be grass; this works because the grass calls
                    // above ran first.
                    if (CheckForTile(coordinates, grass, Layer1) == 256) //place village if it entirely falls within grass
                    {
                        // Random.Range with int arguments excludes the maximum, so this picks
                        // Village1 to Village3, drawing from the state the last seeded call left.
                        PaintStructure("Village" + Random.Range(1, 4), coordinates, pVillage); //paint village (2nd layer)
                    }
                }

                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { castleBounds, temperateBounds }) == true)
                {
                    if (CheckForTile(coordinates, grass, Layer1) == 256) //place castle if it entirely falls within grass
                    {
                        // Picks Castle1 to Castle5.
                        PaintStructure("Castle" + Random.Range(1, 6), coordinates, pCastle); //paint castle (1st layer)
                    }
                }
                // Castles can also appear in snow: same castle band, but the whole chunk must be
                // snow.
                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { castleBounds, snowBounds }) == true)
                {
                    if (CheckForTile(coordinates, snow, Layer1) == 256) //place castle if it entirely falls within snow
                    {
                        PaintStructure("Castle" + Random.Range(1, 6), coordinates, pCastle); //paint castle (1st layer)
                    }
                }

                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { tombBounds, desertBounds }) == true)
                {
                    PaintStructure("TombSurface", coordinates, pTomb); //paint tombSurface (1st layer)
                }

                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { villageBounds, snowBounds }) == true)
                {
                    if (CheckForTile(coordinates, snow, Layer1) == 256) //place igloo if it entirely falls within snow
                    {
                        // Picks Igloo1 or Igloo2.
                        PaintStructure("Igloo" + Random.Range(1, 3), coordinates, pIgloo); //paint igloo (1st layer)
                    }
                }

                // Ships need the whole chunk's relief inside the water band.
                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap }, new List<Vector2Int> { waterBounds }) == true)
                {
                    PaintStructure("Ship", coordinates, pShip); //paint ship (1st layer)
                }
                break;
            // All switch sections share one scope, so the ore variables declared in the overworld
            // section are reused here and must be assigned before use.
            case "caves":
                //you have entered the caves

                //place caves
                coalOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 21, coalOreModifier, 4, .5f, 2, coordinates);
                ironOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 22, ironOreModifier, 4, .5f, 2, coordinates);
                copperOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 23, copperOreModifier, 4, .5f, 2, coordinates);
                tinOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 24, copperOreModifier, 4, .5f, 2, coordinates);
                int[,] goldOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 25, goldOreModifier, 4, .5f, 2, coordinates);
                int[,] silverOreMap = GenerateNoiseMap(chunksize, chunksize, seed + 26, goldOreModifier, 4, .5f, 2, coordinates);

                // GenerateNoiseMap only yields 1..99, so the band (0, 100] matches every cell:
                // this call and the next cover the whole chunk.
                PaintMap(Layer1, new List<int[,]> { reliefmap }, new List<Vector2Int> { new Vector2Int(0, 100) }, coarseDirt, 1, coordinates); //paint coarsedirt (1st layer)
                PaintMap(Layer2, new List<int[,]> { reliefmap }, new List<Vector2Int> { new Vector2Int(0, 100) }, rock, 1, coordinates); //paint rock where all should be (2nd layer)
                // Ores take values 81..99 in their own noise, with chance 0.5 (0.3 for gold and
                // silver).
                PaintMap(Layer2, new List<int[,]> { coalOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, coalOre, .5f, coordinates); //paint coalOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { ironOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, ironOre, .5f, coordinates);  //paint ironOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { copperOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, copperOre, .5f, coordinates); //paint copperOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { tinOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, tinOre, .5f, coordinates); //paint tinOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { goldOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, goldOre, .3f, coordinates); //paint goldOre (2nd layer)
                PaintMap(Layer2, new List<int[,]> { silverOreMap }, new List<Vector2Int> { new Vector2Int(80, 100) }, silverOre, .3f, coordinates); //paint silverOre (2nd layer)

                // Cells with caveMap values 31..40 lose their rock or ore, forming open cave
                // floor.
                PaintMap(Layer2, new List<int[,]> { caveMap }, new List<Vector2Int> { new Vector2Int(30, 40) }, null, 1, coordinates); //clear 2nd layer to carve out caves

                // Cave exits are offered where the whole chunk's relief is in the mountain band,
                // with pCaveEntrance as their chance.
                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap }, new List<Vector2Int> { mountainBounds }) == true)
                {
                    PaintStructure("CaveExit", coordinates, pCaveEntrance); //paint caveExit (1st layer)
                }

                if (CheckForBandUsingBounds(coordinates, new List<int[,]> { reliefmap, tempmap }, new List<Vector2Int> { tombBounds, desertBounds }) == true)
                {
                    PaintStructure("TombUnderground", coordinates, pTomb); //paint tombUnderground (1st layer)
                }

                break;
            // Unknown dimensions paint nothing beyond the Bedrock background.
            default:
                Debug.Log("Error generating chunk (dimension name not recognised)");
                break;
        }
    }

    /// <summary>
    /// Stops at the first cell outside its band in any map. Like PaintMap, it reads indices
    /// 0..chunksize - 1 on each axis.
    /// </summary>
    bool CheckForBandUsingBounds(Vector2Int coordinates, List<int[,]> maps, List<Vector2Int> bounds) //see if the entire chunk is within a noisemap bounds
    {
        for (int i = 0; i < maps[0].GetUpperBound(0); i++)
        {
            for (int j = 0; j < maps[0].GetUpperBound(1); j++)
            {
                for (int k = 0; k < maps.Count; k++)
                {
                    
                    if (!(maps[k][i, j] > bounds[k].x && maps[k][i, j] <= bounds[k].y))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Result runs from 0 to 256; callers compare it with 256 to mean the whole chunk.
    /// </summary>
    int CheckForTile(Vector2Int coordinates, TileBase tile, Tilemap tilemap) //see if the entire chunk is the same tile. returns number of such tiles
    {
        int counter = 0;

        for (int i = coordinates.x; i < coordinates.x + chunksize; i++)
        {
            for (int j = coordinates.y; j < coordinates.y + chunksize; j++)
            {
                if (tilemap.GetTile(new Vector3Int(i, j, 0)) == tile)
                {
                    counter += 1;
                }
            }
        }
        return counter;
    }

    //rounds a value to the nearest multiple of b
    int roundToNearestN(float a, int b)
    {
        // Mathf.RoundToInt rounds halves to even. For b = 16: 23.7 → 1.48 → 16; 24 → 1.5 → 32; 8 →
        // 0.5 → 0; -23.7 → -16.
        return (b * Mathf.RoundToInt(a / b)); 
    }

    /// <summary>
    /// Origins step by chunksize from nearestChunk - renderDistance * chunksize. With
    /// renderDistance 2 and nearestChunk (32, 0), x is 0, 16, 32, 48 and y is -32, -16, 0, 16: 16
    /// chunks. Every caller also resets ActiveChunks to this square.
    /// </summary>
    public List<Vector2Int> GetNearestChunks()
    {
        ActiveChunks = new List<Vector2Int>();
        for (int i = 0; i < renderDistance * 2; i++)
        {
            for (int j = 0; j < renderDistance * 2; j++)
            {
                ActiveChunks.Add(new Vector2Int(chunksize * i + nearestChunk.x - renderDistance * chunksize , chunksize * j + nearestChunk.y - renderDistance * chunksize ));
            }
        }

        return ActiveChunks;
    }

    /// <summary>
    /// Chunks that dropped out are saved and new ones loaded. Before a spawn is found, both happen
    /// at once. Afterwards they are queued in chunksToLoadOrSave, flagged false for a save and true
    /// for a load.
    /// </summary>
    public void UpdateChunks(List<Vector2Int> lastActiveChunks)
    {
        ActiveChunks = new List<Vector2Int>();
        ActiveChunks = GetNearestChunks();
            
        // Departing chunks are handled first, so their saves are done or queued ahead of the
        // arriving loads.
        for (int i = 0; i < lastActiveChunks.Count; i++)
        {
            if (!ActiveChunks.Contains(lastActiveChunks[i]))
            {
                if (hasFoundSuitableSpawn == true)
                {
                    saveFileManager.chunksToLoadOrSave.Add(new SaveFileManager.chunkToLoadOrSaveItem(lastActiveChunks[i], false));
                }
                else
                {
                    saveFileManager.SaveChunk(lastActiveChunks[i]);
                }
            }
        }
        for (int i = 0; i < ActiveChunks.Count; i++)
        {
            if (!lastActiveChunks.Contains(ActiveChunks[i]))
            {
                if (hasFoundSuitableSpawn == true)
                {
                    saveFileManager.chunksToLoadOrSave.Add(new SaveFileManager.chunkToLoadOrSaveItem(ActiveChunks[i], true));
                }
                else
                {
                    saveFileManager.LoadChunk(ActiveChunks[i]);
                }
            }
        }
        // The minimap gets the new centre after every diff.
        GameEvents.current.UpdateMinimap(nearestChunk);
    }

    /// <summary>
    /// Loads the whole square around the player synchronously. Because nearestChunk is set here,
    /// the next Update sees no chunk change and does not diff again.
    /// </summary>
    public void LoadStartingAreaChunks()
    {
        nearestChunk = new Vector2Int(roundToNearestN(player.transform.position.x, chunksize), roundToNearestN(player.transform.position.y, chunksize)); //jump to the nearest chunk from the player
        GameEvents.current.UpdateMinimap(nearestChunk);
        // Generation seeds restart here, so chunks generated afterwards repeat the same sequence
        // of seeds.
        randomSeedCounter = 0;
        Debug.Log("Loading starting area chunks...");

        var nearestChunks = GetNearestChunks();

        for (int i = 0; i < nearestChunks.Count; i++)
        {
            saveFileManager.LoadChunk(nearestChunks[i]);
        }
        Debug.Log("Finished loading starting area chunks");
    }

    /// <summary>
    /// Saves every chunk around the current nearestChunk at once, rebuilding ActiveChunks along the
    /// way.
    /// </summary>
    public void SaveActiveChunks() //saves all active chunks.
    {
        Debug.Log("Saving active chunks...");
        var nearestChunks = GetNearestChunks();
        for (int i = 0; i < nearestChunks.Count; i++)
        {
            saveFileManager.SaveChunk(nearestChunks[i]);
        }
        Debug.Log("Finished saving active chunks");
    }

    private void UpdateMapInfoDisplay()
    {
        // Produces text such as "(12, -4) | Biome: temperate, forest".
        var text = playerCoordinates.ToString();
        text += " | Biome: " + temperatureBiome + ", " + reliefBiome;
        coordinatesDisplayText.text = text;
    }

    void Update()
    {
        // Each frame: find the player's chunk and tile, diff chunks if the chunk changed, react to
        // temperature biome changes with snow, then refresh the biome names and display.
        var lastNearestChunk = nearestChunk;

        nearestChunk = new Vector2Int(roundToNearestN(player.transform.position.x, chunksize), roundToNearestN(player.transform.position.y, chunksize)); //find the nearest chunk
        playerCoordinates = new Vector2Int(roundToNearestN(player.transform.position.x, 1), roundToNearestN(player.transform.position.y, 1));

        // Taken before UpdateChunks runs; GetNearestChunks assigns a new list, so this reference
        // still holds the previous set for the diff.
        var lastActiveChunks = ActiveChunks;
        if (nearestChunk != lastNearestChunk) //if is a new chunk
        {
            UpdateChunks(lastActiveChunks);
        }

        //start or stop snowing when the temperature biome changes
        var tempBiome = GetTemperatureBiome(playerCoordinates);
        // temperatureBiome still holds last frame's value, so this fires on the first frame in a
        // new biome.
        if (tempBiome != temperatureBiome)
        {
            // After any snow has run, a biome change stops emission and fades out. StartCoroutine
            // runs FadeSnow to its first yield, setting isFading at once. When entering snow in
            // the same frame, the branch below therefore only flips isFadeIn, turning that fade
            // toward fading in.
            if (routine != null)
            {
                StopCoroutine(routine);
                isFadeIn = false;
                if(!isFading)
                    StartCoroutine(FadeSnow());
            }
            // Entering snow always starts a fresh EmitSnow, which clears old particles and refills
            // to 200.
            if (tempBiome == "snow")
            {
                routine = StartCoroutine(EmitSnow());
                isFadeIn = true;
                if (!isFading)
                    StartCoroutine(FadeSnow());
            }
        }


        // Stored for next frame's comparison and for the display.
        temperatureBiome = GetTemperatureBiome(playerCoordinates);
        reliefBiome = GetReliefBiome(playerCoordinates);
        UpdateMapInfoDisplay();
    }




    /// <summary>
    /// Builds a mapWidth × mapHeight grid of fractal Perlin noise on an integer 1..99 scale for the
    /// region at offset. System.Random(seed) gives the same octave shifts on every call, so
    /// adjacent chunks, whose offsets differ by their origins, join seamlessly. Callers use 4
    /// octaves, persistence 0.5 and lacunarity 2: amplitudes 1, 0.5, 0.25, 0.125 and frequencies 1,
    /// 2, 4, 8.
    /// </summary>
    public static int[,] GenerateNoiseMap(int mapWidth, int mapHeight, int seed, float scale, int octaves, float persistance, float lacunarity, Vector2 offset)
    {
        // Only the first mapWidth × mapHeight cells are filled; the extra row and column stay 0,
        // and readers limit loops with GetUpperBound to skip them.
        float[,] perlinMap = new float[mapWidth + 1, mapHeight + 1]; //creates new perlin map the size of a chunk

        System.Random anyRandom = new System.Random(seed); //set seed
        Vector2[] octavesOffsets = new Vector2[octaves]; //creates randoms octaves

        for (int i = 0; i < octaves; i++)
        {
            // Each octave's shift is a seeded value in [-100000, 100000) plus the region offset,
            // tying samples to world position.
            float offsetX = anyRandom.Next(-100000, 100000) + offset.x; //creates random numbers for x and y
            float offsetY = anyRandom.Next(-100000, 100000) + offset.y;
            octavesOffsets[i] = new Vector2(offsetX, offsetY); //adds them as an offset
        }

        // Subtracting halfX centres samples: cell x of a region at offset o samples o + x -
        // mapWidth / 2, which the biome queries rely on.
        float halfX = mapWidth / 2f;
        float halfY = mapHeight / 2f;

        for (int y = 0; y < mapHeight; y++) //for each tile increment by 1 on the x axis, next line up for each y
        {
            for (int x = 0; x < mapWidth; x++) //for each x value till you reach this chunk's width
            {
                float amplitude = 1; //set the amplitude (how much impact a layer of octave does),
                float frequency = 1;
                float noiseHeight = 0;

                for (int z = 0; z < octaves; z++) //for each octave
                {
                    float sampleX = (x - halfX + octavesOffsets[z].x) / scale * frequency; //sample coordinates for this octave
                    float sampleY = (y - halfY + octavesOffsets[z].y) / scale * frequency;
                    // Mathf.PerlinNoise returns roughly 0..1; this stretches it to roughly -1..1.
                    float perlinValue = Mathf.PerlinNoise(sampleX, sampleY) * 2 - 1;
                    noiseHeight += perlinValue * amplitude;
                    amplitude *= persistance;
                    frequency *= lacunarity;
                }
                // Four octaves can sum to about ±1.875, so the sum is clipped to -1..1 before
                // scaling.
                if (noiseHeight > 1) { noiseHeight = 1; } //stop overflowing beyond max 1
                else if (noiseHeight < -1) { noiseHeight = -1; }

                perlinMap[x, y] = noiseHeight; //puts the coordinated height as the noise height
            }
        }

        int[,] mapArray = new int[perlinMap.GetLength(0), perlinMap.GetLength(1)]; //creates a new array with the noisemap height
        for (int y = 0; y < mapHeight; y++)
        {
            for (int x = 0; x < mapWidth; x++)
            {
                // Example: 0.3 → 0.65 → 65; -1 → 0 → clamped to 1; 1 → 100 → clamped to 99.
                perlinMap[x, y] = Mathf.InverseLerp(-1, 1, perlinMap[x, y]); //map from the -1..1 range to 0..1
                mapArray[x, y] = Mathf.RoundToInt(perlinMap[x, y] * 100); //round nearest value
                // Filled cells always end in 1..99, which is why a band of (0, 100] matches every
                // cell.
                if (mapArray[x, y] < 1 || mapArray[x, y] > 99) //clamp to 1..99
                {
                    if (mapArray[x, y] < 1) {
                        mapArray[x, y] = 1;
                    }
                    else {
                        mapArray[x, y] = 99;
                    }
                }
            }
        }

        return mapArray;
    }
}
