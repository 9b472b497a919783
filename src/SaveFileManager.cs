/*
 * Persists one save world as plain text files under the game's data folder: the seed, player
 * stats, spawn point, inventories, container contents, and per-chunk tile layers and entities.
 * Chunk loads and saves are queued in chunksToLoadOrSave and run one per frame from Update. A load
 * reads a chunk's files back into the tilemaps, or generates the chunk if it has no folder. A save
 * writes the tiles and entities out and clears them from the world. Containers are read from their
 * file when opened, written back on close, and dropped as items and deleted when destroyed;
 * itemList positions serve as the item ids in every inventory file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Globalization;
using Unity.Burst;

[BurstCompile]
public class SaveFileManager : MonoBehaviour
{
    public string SaveFileName;
    public string dimension;
    public TerrainScript terrainScript;

    /// <summary>
    /// Set by OpenContainer and read by CloseContainer, so the same inventory and cell are carried
    /// from opening a container to closing it.
    /// </summary>
    public InventoryObject currentContainerOpen;
    public Vector3Int openContainerCell;

    public MinimapScript miniMapScript;

    public GameObject player;
    public Vector3Int playerCoordinates;
    public List<Tilemap> Tilemaps;
    /// <summary>
    /// Filled from Resources in Awake; LoadChunk matches saved tile names against this list.
    /// </summary>
    public List<TileBase> Tiles = new List<TileBase>();
    public Tilemap Background;
    public TileBase Bedrock;
    public InventoryObject inventory;
    /// <summary>
    /// Filled in Awake; inventory and container files store an item as its position in this list,
    /// with -1 for an empty slot.
    /// </summary>
    public List<ItemObject> itemList;
    public GameObject entityParent;
    public List<GameObject> entityPrefabs;

    /// <summary>
    /// Worked front to back, one request per frame in Update, and drained completely by SaveWorld.
    /// </summary>
    public List<chunkToLoadOrSaveItem> chunksToLoadOrSave = new List<chunkToLoadOrSaveItem>();
    /// <summary>
    /// One queued chunk request: isLoad true loads or generates the chunk at the given origin,
    /// false saves it and clears it from the world.
    /// </summary>
    public struct chunkToLoadOrSaveItem
    {
        public Vector2Int coordinates;
        public bool isLoad;

        public chunkToLoadOrSaveItem(Vector2Int _coordinates, bool _isLoad)
        {
            coordinates = _coordinates;
            isLoad = _isLoad;
        }
    }

    public void Update()
    {
        if(chunksToLoadOrSave.Count > 0)
        {
            var chunk = chunksToLoadOrSave[0];
            if (chunk.isLoad)
            {
                LoadChunk(chunk.coordinates);
            }
            else
            {
                SaveChunk(chunk.coordinates);
            }
            // The request is removed only after it has run, so if LoadChunk or SaveChunk throws,
            // the same request stays at the front and is tried again next frame.
            chunksToLoadOrSave.RemoveAt(0);
        }
    }

    // called when the user closes the container inventory.
    public void CloseContainer()
    {
        // The container panel is found by the name Unity gives an instantiated clone.
        Destroy(GameObject.Find("ContainerPanel(Clone)"));
        var pos = openContainerCell;
        // The file name ends with the cell's Vector3Int text, for example "(3, -2, 0)", so each
        // container cell has its own file.
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/Containers/" + pos;

        InventoryObject inventory = currentContainerOpen;

        string containerDirectory = Directory.GetParent(path).ToString();
        if (!Directory.Exists(containerDirectory))
            Directory.CreateDirectory(containerDirectory);

        string contents = "";
        
        for (int i = 0; i < inventory.Container.Length; i++)
        {
            // IndexOf yields -1 for an empty slot or an item not in itemList, and the readers
            // treat -1 as empty.
            contents += itemList.IndexOf(inventory.Container[i].item);
            contents += ",";
            contents += inventory.Container[i].amount;
            // Durability is written only when nonzero, so a line may have two or three fields; the
            // container readers check the token count before reading it.
            if(inventory.Container[i].durability != 0)
                contents += "," + inventory.Container[i].durability;
            contents += "\n";
        }
        
        File.WriteAllText(path, contents);
        Debug.Log("Saved Container Inventory: " + pos + "  path: " + path);
    }
    
    // called when a container is destroyed.
    public void DestroyContainer(string type, Vector3Int cell)
    {
        // A blank inventory is built so the saved lines can be read into it before its contents
        // are dropped.
        InventoryObject inventory = ScriptableObject.CreateInstance<InventoryObject>();
        inventory.name = type + "," + cell;
        for (int i = 0; i < inventory.Container.Length; i++)
        {
            inventory.Container[i] = new InventorySlot(null, 0, 0, SlotType.any);
        }

        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/Containers/" + cell;

        string containerDirectory = Directory.GetParent(path).ToString();

        // A chest that never had its file written, for example one destroyed without being opened
        // and closed, holds nothing to drop.
        if (!File.Exists(path)) return;
        // Line i fills slot i, so the file must not have more lines than the inventory has slots.
        string[] lines = File.ReadAllLines(path);
        for (int i = 0; i < lines.Length; i++)
        {
            string[] itemTokens = lines[i].Split(',');
            if (int.Parse(itemTokens[0]) == -1)
            {
                inventory.Container[i].item = null;
                inventory.Container[i].amount = 0;
            }
            else
            {
                inventory.Container[i].item = itemList[int.Parse(itemTokens[0])];
                inventory.Container[i].amount = int.Parse(itemTokens[1]);

                if(itemTokens.Length > 2)
                    inventory.Container[i].durability = int.Parse(itemTokens[2]);
            }
        }

        for (int i = 0; i < inventory.Container.Length; i++)
        {
            if (inventory.Container[i].item != null)
            {
                // One DropItem call per unit, all at the cell's centre; a slot holding 5 items
                // drops 5 separate items carrying that slot's durability.
                for (int j = 0; j < inventory.Container[i].amount; j++)
                {
                    ItemObject item = inventory.Container[i].item;
                    Vector3 position = new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);
                    player.GetComponent<BuildSystem>().DropItem(item, inventory.Container[i].durability, position);
                }
            }
        }

        // The file is removed after everything is dropped, so a new container later placed on this
        // cell starts empty.
        File.Delete(Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/Containers/" + cell);
    }


    // called when a container is right clicked.
    public void OpenContainer(string type, Vector3Int cell)
    {
        // Opening a container pauses the game and shows the inventory panel with the crafting
        // interface set to no recipe type.
        var gameEvents = GameEvents.current;
        gameEvents.menuOpen = type;
        gameEvents.inventoryPanel.SetActive(true);
        gameEvents.pauseGame = true;
        gameEvents.SetPauseInput(true);
        gameEvents.OpenCraftingInterface(RecipeType.None, false);

        InventoryObject inventory = ScriptableObject.CreateInstance<InventoryObject>();
        inventory.name = type + "," + cell;
        for (int i = 0; i < inventory.Container.Length; i++)
        {
            inventory.Container[i] = new InventorySlot(null, 0, 0, SlotType.any);
        }

        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/Containers/" + cell;

        string containerDirectory = Directory.GetParent(path).ToString();

        // create a new container inventory object if none already exists
        if (!File.Exists(path))
        {
            // Nothing is written yet; the file first appears when CloseContainer saves this
            // inventory.
            Debug.Log("No existing container inventory found. Creating new container file");
            Directory.CreateDirectory(containerDirectory);
            player.GetComponent<InventorySystem>().DisplayContainer(inventory, type);
            currentContainerOpen = inventory;
            openContainerCell = cell;
            return;
        }

        // load into this container 
        string[] lines = File.ReadAllLines(path);
        for (int i = 0; i < lines.Length; i++)
        {
            string[] itemTokens = lines[i].Split(',');
            if (int.Parse(itemTokens[0]) == -1)
            {
                // empty
                inventory.Container[i].item = null;
                inventory.Container[i].amount = 0;
            }
            else
            {
                inventory.Container[i].item = itemList[int.Parse(itemTokens[0])];
                inventory.Container[i].amount = int.Parse(itemTokens[1]);

                if (itemTokens.Length > 2)
                    inventory.Container[i].durability = int.Parse(itemTokens[2]);
            }
        }

        player.GetComponent<InventorySystem>().DisplayContainer(inventory, type);
        currentContainerOpen = inventory;
        openContainerCell = cell;
        Debug.Log("Loaded Container Inventory: " + inventory.name + "  path: " + path);
    }
    
    // load tile and item resources
    private void Awake()
    {
        // Tiles and items are gathered in Awake so the lists are ready before Start loads the
        // player's inventory.
        TileBase[] tileObjects = Resources.LoadAll<TileBase>("Tiles");
        foreach(TileBase t in tileObjects)
        {
            Tiles.Add(t);
        }

        ItemObject[] itemObjects = Resources.LoadAll<ItemObject>("Items");
        for (int i = 0; i < itemObjects.Length; i++)
        {
            itemList.Add(itemObjects[i]);
        }
    }
  
    public void SaveWorld()
    {
        // Queued chunk loads and saves are finished first, so no chunk is left unsaved or saved
        // before it has loaded.
        while (chunksToLoadOrSave.Count > 0)
            Update();

        // The file icon image is taken before the save files are written.
        GameObject.Find("Minimap Camera").GetComponent<MinimapScript>().CaptureFileIcon();

        SaveInventory(inventory, "playerdata/inventory");
        SavePlayerData();

        terrainScript.SaveActiveChunks();

        // The timestamp file has two lines: a readable month/day/year hour:minute string and the
        // same moment in ticks.
        File.WriteAllText(Application.dataPath + "/SaveFiles/" + SaveFileName + "/timestamp", DateTime.Now.ToString("MM/dd/yyyy HH:mm") + "\n" + DateTime.Now.Ticks);
    }

    // save all data
    public void OnApplicationQuit()
    {
        SaveWorld();
    }

    public void SaveAndQuit()
    {
        var gameEvents = GameEvents.current;
        gameEvents.DisplayLoadingCurtain("Saving world...");
        SaveWorld();
        // Scene 0 is loaded only after SaveWorld has returned.
        SceneManager.LoadScene(0);
    }
    
    // called to load chunks in a 2d rectangle given the chunk size
    public void ExploreChunks(Vector2Int size)
    {
        Vector2Int origin = terrainScript.nearestChunk;
        // Reduces to origin minus 8*size plus (8*size mod 16); with size 4 and origin.x 64 this
        // gives 64 - 32 + 0 = 32, so the x loop visits 32, 48, 64 and 80.
        Vector2Int start = new Vector2Int(origin.x - 8 * size.x - (origin.x - 8 * size.x % 16) + origin.x, origin.y - 8 * size.y - (origin.y - 8 * size.y % 16) + origin.y);
        for (int x = start.x; x < start.x + 16 * size.x; x += 16)
        {
            for (int y = start.y; y < start.y + 16 * size.y; y += 16)
            {
                if (!terrainScript.ActiveChunks.Contains(new Vector2Int(x, y)))
                {
                    // A load followed by a save for the same chunk writes the generated or loaded
                    // chunk to disk and then removes it from the world, so explored chunks are
                    // stored without staying active.
                    chunksToLoadOrSave.Add(new chunkToLoadOrSaveItem(new Vector2Int(x, y), true));
                    chunksToLoadOrSave.Add(new chunkToLoadOrSaveItem(new Vector2Int(x, y), false));
                }
            }
        }
    }

    private void Start()
    {
        var gameEvents = GameEvents.current;
        // The container events raised through GameEvents are routed to the handlers here.
        gameEvents.onOpenContainer += OpenContainer;
        gameEvents.onCloseContainer += CloseContainer;
        gameEvents.onDestroyContainer += DestroyContainer;

        // Every path below is built from this name, so it has to be set before any load or save
        // runs.
        SaveFileName = PlayerPrefs.GetString("saveFileName");
        Debug.Log("Starting save file: " + SaveFileName);

        // create new seed if one does not exist
        string seedPath = Application.dataPath + "/SaveFiles/" + SaveFileName + "/seed";
        if (!File.Exists(seedPath))
        {
            Directory.CreateDirectory(Directory.GetParent(seedPath).ToString());
            // Seeds Unity's generator from the current millisecond, then picks a seed from 10 to
            // 99999, since the integer Range excludes its upper bound.
            UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);
            int seed = UnityEngine.Random.Range(10, 100000);
            File.WriteAllText(seedPath, seed.ToString());
            Debug.Log("New save file generated   seed: " + seed);
            terrainScript.seed = seed;
        }

        // load existing seed
        else
        {
            terrainScript.seed = int.Parse(File.ReadAllText(seedPath));
        }

        // Player data is loaded before the inventory; it may warp to the saved dimension and start
        // the spawn search.
        LoadPlayerData();
        LoadInventory(inventory, "playerdata/inventory");
    }

    public void SavePlayerData()
    {
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/playerdata/playerstats";
        string contents = "";
        // Floats are written and read with the invariant culture, so a comma only ever separates
        // them.
        contents += player.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + player.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + player.transform.position.z.ToString(CultureInfo.InvariantCulture) + "\n";
        // The line order here (position, dimension, time, health, hunger) is the order
        // LoadPlayerData reads by line index.
        contents += dimension+ "\n";
        contents += gameObject.GetComponent<DayNightCycle>().time + "\n";
        CombatSystem player_combatsystem = player.GetComponent<CombatSystem>();
        contents += player_combatsystem.playerHealth + "\n";
        contents += player_combatsystem.playerHunger + "\n";
        File.WriteAllText(path, contents);
        Debug.Log("Saved player position.    path: " + path);
    }

    public void SetSpawnPoint(Vector3 pos)
    {
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/playerdata/spawnpoint";
        // The spawn file holds "x,y" on its first line and the dimension on its second, as
        // GetSpawnPoint reads it.
        string contents = pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture);
        contents += "\n" + dimension;
        File.WriteAllText(path, contents);
    }

    public Vector3 GetSpawnPoint(out string dimension)
    {
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/playerdata/spawnpoint";
        // Without a spawn file the spawn defaults to the origin in "overworld"; the out parameter
        // hides the dimension field within this method.
        if(!File.Exists(path))
        {
            dimension = "overworld";
            return new Vector3(0,0,0);
        }
        string[] lines = File.ReadAllLines(path);
        dimension = lines[1];
        string[] cords = lines[0].Split(',');
        return new Vector3(float.Parse(cords[0], CultureInfo.InvariantCulture), float.Parse(cords[1], CultureInfo.InvariantCulture), 0);
    }

    public void SaveObjectPosition(GameObject obj, string path)
    {
        // The given path is relative to this save's folder.
        path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + path;
        string contents = "";
        contents += obj.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + obj.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + obj.transform.position.z.ToString(CultureInfo.InvariantCulture) + "\n";
        File.WriteAllText(path, contents);
        Debug.Log("Saved game object position: " + obj.name + "  path: " + path);
    }

    public void LoadPlayerData()
    {
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/playerdata/playerstats";
        var player_combatsystem = player.GetComponent<CombatSystem>();
        if (!File.Exists(path)) // there is no save-file for this player, create it
        {
            // A new player starts at the origin with its current z kept, the clock at 540 and full
            // health and hunger, and then a spawn area is searched for.
            player.transform.position = new Vector3(0f, 0f, player.transform.position.z);

            gameObject.GetComponent<DayNightCycle>().time = 540;
            player_combatsystem.playerHealth = player_combatsystem.playerHealthMax;
            player_combatsystem.playerHunger = player_combatsystem.playerHungerMax;
            player_combatsystem.UpdatePlayerHealth();
            player_combatsystem.UpdatePlayerHunger();

            StartCoroutine(terrainScript.FindSuitableSpawnArea());
        }
        else // the file already exists, read it
        {
            // A saved player already has a position, so the spawn search is marked as done.
            terrainScript.hasFoundSuitableSpawn = true;
            string[] lines = File.ReadAllLines(path);
            string[] tokens = lines[0].Split(',');
            float x = float.Parse(tokens[0], CultureInfo.InvariantCulture);
            float y = float.Parse(tokens[1], CultureInfo.InvariantCulture);
            float z = float.Parse(tokens[2], CultureInfo.InvariantCulture);

            int time = int.Parse(lines[2]);

            player_combatsystem.playerHealth = int.Parse(lines[3]);
            player_combatsystem.playerHunger = int.Parse(lines[4]);
            player_combatsystem.UpdatePlayerHealth();
            player_combatsystem.UpdatePlayerHunger();

            player.transform.position = new Vector3(x, y, z);
            int blockSize = 16;
            // The nearest chunk is the position rounded to a multiple of 16, for example x 37.2
            // gives 32 and y -20 gives -16.
            terrainScript.nearestChunk = new Vector2Int(roundToNearestN(player.transform.position.x, blockSize), roundToNearestN(player.transform.position.y, blockSize));
            gameObject.GetComponent<DayNightCycle>().time = time;
            // The dimension switch comes after position and time are restored.
            terrainScript.WarpDimension(lines[1]);
            Debug.Log("Loaded player position: " + player.transform.position + "     path: " + path);
        }
    }

    public void LoadObjectPosition(GameObject obj, string path)
    {
        path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + path;
        if (!File.Exists(path))
        {
            obj.transform.position = new Vector3(0f, 0f, obj.transform.position.z);
            return;
        }
        else
        {
            // Only three tokens are read; the third keeps the file's trailing newline, which float
            // parsing accepts as trailing white space.
            string[] tokens = File.ReadAllText(path).Split(',');
            float x = float.Parse(tokens[0], CultureInfo.InvariantCulture);
            float y = float.Parse(tokens[1], CultureInfo.InvariantCulture);
            float z = float.Parse(tokens[2], CultureInfo.InvariantCulture);
            obj.transform.position = new Vector3(x, y, z);
        }
        Debug.Log("Loaded game object position: " + obj.name + "  path: " + path);
    }
    public void SaveInventory(InventoryObject inv, string path)
    {
        path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + path;

        string containerDirectory = Directory.GetParent(path).ToString();
        if (!Directory.Exists(containerDirectory))
            Directory.CreateDirectory(containerDirectory);

        string contents = "";
        for (int i = 0; i < inv.Container.Length; i++)
            contents += itemList.IndexOf(inv.Container[i].item) + "," + inv.Container[i].amount + "," + inv.Container[i].durability + "\n";
        File.WriteAllText(path, contents);
        Debug.Log("Saved Inventory: " + inv.name + "  path: " + path);
    }
    public void LoadInventory(InventoryObject inv, string path)
    {
        path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + path;
        string containerDirectory = Directory.GetParent(path).ToString();
        // Only the directory is created here; the inventory file itself is written by a later
        // SaveInventory.
        if (!File.Exists(path)) // there is no data saved, clear inventory 
        {
            Debug.Log("No existing inventory found. Creating new inventory file");
            Directory.CreateDirectory(containerDirectory);
            inv.Clear();
        }
        else // load into saved inventory
        {
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] itemTokens = lines[i].Split(',');
                // An id of -1 clears the slot, durability included, so no stale values remain from
                // the inventory's previous contents.
                if (int.Parse(itemTokens[0]) == -1)
                {
                    inv.Container[i].item = null;
                    inv.Container[i].amount = 0;
                    inv.Container[i].durability = 0;
                }
                else
                {
                    inv.Container[i].item = itemList[int.Parse(itemTokens[0])];
                    inv.Container[i].amount = int.Parse(itemTokens[1]);
                    inv.Container[i].durability = int.Parse(itemTokens[2]);
                }
            }
            // After the slots are filled, the display and the player's equipment are refreshed to
            // match them.
            inv.UpdateDisplay();
            player.GetComponent<CombatSystem>().UpdateEquipment();
            Debug.Log("Loaded Inventory: " + inv.name + "  path: " + path);
        }
    }

    private int roundToNearestN(float num, int n)
    {
        // Rounds to the nearest multiple of n: 37.2 with n 16 gives 16 * RoundToInt(2.325) = 32;
        // Mathf.RoundToInt sends exact halves to the even integer.
        return n * Mathf.RoundToInt(num / n); // round to n blocks
    }
    // loads a chunk's tile and entity data, or generates the chunk if it was never saved
    public void LoadChunk(Vector2Int chunkCoordinates)
    {
        // A chunk's folder is named after its origin's Vector2Int text, for example "(32, -16)",
        // inside the current dimension.
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/" + chunkCoordinates;
        if (!Directory.Exists(path))
        {
            // A chunk with no folder was never saved, so it is generated, and a minimap image is
            // captured for the folder path.
            terrainScript.GenerateChunk(dimension, chunkCoordinates);
            GameObject.Find("Minimap Camera").GetComponent<MinimapScript>().Capture(chunkCoordinates, path + "/capture.png");
            return;
        }

        // Entities are spawned before the tiles are placed.
        LoadEntitiesInChunk(chunkCoordinates, path);

        BoundsInt chunkBounds = new BoundsInt(new Vector3Int(chunkCoordinates.x, chunkCoordinates.y, 0), new Vector3Int(16, 16, 1));
        TileBase[] chunkBgArray = new TileBase[16 * 16];
        Vector3Int[] chunkBgPositionsArray = new Vector3Int[16 * 16];
        int ind = 0;
        for (int x = chunkCoordinates.x; x < chunkCoordinates.x + 16; x++)
        {
            for (int y = chunkCoordinates.y; y < chunkCoordinates.y + 16; y++)
            {
                // Every cell of the chunk gets a Bedrock background, filled x by x and then y
                // within each x.
                chunkBgArray[ind] = Bedrock;
                chunkBgPositionsArray[ind] = new Vector3Int(x, y, 0);
                ind++;
            }
        }
        Background.SetTiles(chunkBgPositionsArray, chunkBgArray);
        

        for (int tilemapIndex = 0; tilemapIndex < Tilemaps.Count; tilemapIndex++)
        {
            string layerPath = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/" + chunkCoordinates + "/" + Tilemaps[tilemapIndex].name;
            // Once the chunk folder exists, a file named after each tilemap must exist too;
            // SaveChunk writes one per layer, even when it is empty.
            string[] lines = File.ReadAllLines(layerPath);
            List<TileBase> chunkTileList = new List<TileBase>();
            List<Vector3Int> chunkPositionsList = new List<Vector3Int>();

            for (int i = 0; i < lines.Length; i++)
            {
                string[] tokens = lines[i].Split(',');
                int cx = int.Parse(tokens[0]);
                int cy = int.Parse(tokens[1]);
                Vector3Int pos = new Vector3Int(cx, cy, 0);
                string tileName = tokens[2];
                // Tile names are matched by a linear search of Tiles; a name with no match leaves
                // the tile null, and that cell is left empty.
                TileBase tile = null;
                foreach (var t in Tiles)
                {
                    if (t.name == tileName)
                    {
                        tile = t;
                        break;
                    }
                }
                chunkTileList.Add(tile);
                chunkPositionsList.Add(pos);
            }

            // The collected lists are copied into arrays of exactly their length for SetTiles.
            chunkBgArray = new TileBase[chunkTileList.Count];
            chunkBgPositionsArray = new Vector3Int[chunkBgArray.Length];
            for (int i = 0; i < chunkBgArray.Length; i++)
            {
                chunkBgPositionsArray[i] = chunkPositionsList[i];
                chunkBgArray[i] = chunkTileList[i];
            }
            Tilemaps[tilemapIndex].SetTiles(chunkBgPositionsArray, chunkBgArray);
        }
    }

    // stores a structure in a folder called the same as name
    public void StoreStructure(string name, Vector2Int coordinates)
    {
        // Structures are written to the Resources folder, not to the save folder.
        string path = Application.dataPath + "/Resources/Structures/" + name;
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        BoundsInt chunkBounds = new BoundsInt(new Vector3Int(coordinates.x, coordinates.y, 0), new Vector3Int(16, 16, 1));
        for (int tilemapIndex = 0; tilemapIndex < Tilemaps.Count; tilemapIndex++)
        {
            TileBase[] chunkTileList = Tilemaps[tilemapIndex].GetTilesBlock(chunkBounds);
            string contents = "";
            for (int x = chunkBounds.position.x; x < chunkBounds.position.x + chunkBounds.size.x; x++)
                for (int y = chunkBounds.position.y; y < chunkBounds.position.y + chunkBounds.size.y; y++)
                {
                    // GetTilesBlock returns tiles with x changing fastest, so the cell (x, y) is
                    // at (x - originX) + (y - originY) * 16.
                    TileBase tile = chunkTileList[(x - chunkBounds.position.x) + (y - chunkBounds.position.y) * chunkBounds.size.x];
                    if (tile != null)
                        contents += (x-coordinates.x) + "," + (y-coordinates.y) + "," + tile.name + "\n";
                }
            File.WriteAllText(path + "/" + Tilemaps[tilemapIndex].name, contents);
            Debug.Log("Saved Structure");
        }
    }
    public void SaveEntitiesInChunk(Vector2Int chunkCoordinates, string path)
    {
        int blockSize = 16;
        path += "/Entities";
        // With no entities at all, the chunk's entity folder is emptied and recreated without
        // scanning.
        if (entityParent.transform.childCount == 0)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return;
        }
        List<GameObject> entities = new List<GameObject>();

        // remove from entity parent and store in entities list
        foreach (Transform child in entityParent.transform)
        {
            // An entity belongs to this chunk when its position lies in [x, x+16) and [y, y+16),
            // so an entity on the shared edge goes to the chunk that starts there.
            if (child.transform.position.x >= chunkCoordinates.x && child.transform.position.x < chunkCoordinates.x+blockSize && child.transform.position.y >= chunkCoordinates.y && child.transform.position.y < chunkCoordinates.y+blockSize)
            {
                EntityScript entityScript = child.gameObject.GetComponent<EntityScript>();

                // store entity to save it later, and destroy it
                if (!entityScript.isDead && !entityScript.hasBeenSaved)
                {
                    // hasBeenSaved stops a second save from writing the same entity again.
                    entities.Add(child.gameObject);
                    entityScript.hasBeenSaved = true;
                    // Unity's Destroy takes effect after the current frame's update, so the object
                    // can still be read when its file is written below.
                    Destroy(child.gameObject);
                }
            }
        }


        // The folder is wiped and rewritten, so the files always match the entities gathered on
        // this save.
        if (Directory.Exists(path))
            Directory.Delete(path, true);
        Directory.CreateDirectory(path);
        foreach (GameObject entity in entities)
        {
            string contents = "";
            // prefab name
            EntityScript entityScript = entity.GetComponent<EntityScript>();

            // Each entity file holds the prefab name, then "x,y", then either the item name and
            // durability for a ground item or the health for a mob.
            contents += entityScript.prefabName + "\n";

            // position
            contents += entity.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + entity.transform.position.y.ToString(CultureInfo.InvariantCulture) + "\n";

            // parameters
            if (entityScript.isGroundItem)
            {
                // ground item params
                GroundItemScript groundItemScript = entity.GetComponent<GroundItemScript>();
                contents += groundItemScript.item.name + "\n";
                contents += groundItemScript.durability + "\n";
            }
            else
            {
                // enitity (mob) params
                contents += entityScript.health + "\n";
            }

            // file path
            string objPath = path + "/" + entity.name;

            // safety check for when files have the same name
            if (File.Exists(objPath))
            {
                int i = 1;
                // A repeated name gets the first free suffix, for example "Dog", then "Dog(1)",
                // then "Dog(2)".
                while (File.Exists(objPath + "(" + i + ")"))
                    i++;
                objPath += "(" + i + ")";
            }

            // save data
            File.WriteAllText(objPath, contents);
        }
    }


    public void LoadEntitiesInChunk(Vector2Int chunkCoordinates, string path)
    {
        path += "/Entities";
        if (!Directory.Exists(path)) {
            return; }

        DirectoryInfo di = new DirectoryInfo(path);
        FileInfo[] files = di.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {
            // Files ending in ".meta" are skipped, since they may sit next to files kept under the
            // data folder.
            if (!files[i].Name.EndsWith(".meta"))
            {
                // read contents
                string[] lines = File.ReadAllLines(files[i].FullName);

                // prefab name
                GameObject prefab = null;
                string prefabName = lines[0];
                foreach (var p in entityPrefabs)
                {
                    if (p.name == prefabName)
                    {
                        prefab = p;
                        break;
                    }
                }
                // An unknown prefab name is logged and that file is skipped; the rest still load.
                if (prefab == null)
                {
                    Debug.LogError("Error loading entity from file. Prefab with name \"" + prefabName + "\" was not found");
                    continue;
                }

                // position
                string[] positionTokens = lines[1].Split(',');
                // Saved positions have no z, so entities are placed at z 0.
                Vector3 position = new Vector3(float.Parse(positionTokens[0], CultureInfo.InvariantCulture), float.Parse(positionTokens[1], CultureInfo.InvariantCulture), 0);
                GameObject entityInstance = Instantiate(prefab, entityParent.transform);
                entityInstance.transform.position = position;

                // special properties
                if (prefabName == "GroundItem")
                {
                    // A ground item's file holds its item name on the third line and its
                    // durability on the fourth.
                    string itemName = lines[2];
                    int durability = int.Parse(lines[3]);
                    
                    GroundItemScript groundItemScript = entityInstance.GetComponent<GroundItemScript>();
                    groundItemScript.item = null;
                    foreach(var item in itemList)
                    {
                        if(item.name == itemName)
                        {
                            groundItemScript.item = item;
                            break;
                        }
                    }
                    if (groundItemScript.item == null)
                    {
                        Debug.LogError("Error loading ground item entity. Item named \"" + itemName + "\" was not found");
                        // The instance is already spawned at this point, so it is removed again.
                        Destroy(entityInstance);
                        continue;
                    }
                    groundItemScript.durability = durability;
                    continue;
                }
                else // attempt to load health ( for entities like Dogs, Mosquitos )
                {
                    EntityScript entityScript = entityInstance.GetComponent<EntityScript>();
                    // Any other prefab reads its health from the third line.
                    int health = int.Parse(lines[2]);
                    entityScript.SetHealth(health);
                }

            }
        }
    }

    public void SaveChunk(Vector2Int chunkCoordinates)
    {
        // The save folder is created if missing, so a chunk that was generated but never saved
        // gets its files on the first save.
        string path = Application.dataPath + "/SaveFiles/" + SaveFileName + "/" + dimension + "/" + chunkCoordinates;
        if (!Directory.Exists(path)) // create chunk save directory if it doesnt exist
        {
            Directory.CreateDirectory(path);
        }

        // Entities are written before the tiles are cleared.
        SaveEntitiesInChunk(chunkCoordinates, path);

        // The minimap image is captured before the loops below clear the chunk's tiles.
        miniMapScript.Capture(chunkCoordinates, path + "/capture.png");

        // first, empty background layer
        TileBase[] chunkBgArray = new TileBase[16 * 16];
        Vector3Int[] chunkBgPositionsArray = new Vector3Int[16 * 16];
        int ind = 0;
        for (int x = chunkCoordinates.x; x < chunkCoordinates.x + 16; x++)
        {
            for (int y = chunkCoordinates.y; y < chunkCoordinates.y + 16; y++)
            {
                chunkBgPositionsArray[ind] = new Vector3Int(x, y, 0);
                ind++;
            }
        }
        // The array holds only nulls, so this SetTiles removes the chunk's background tiles.
        Background.SetTiles(chunkBgPositionsArray, chunkBgArray);

        // get chunk data from tilemaps
        BoundsInt chunkBounds = new BoundsInt(new Vector3Int(chunkCoordinates.x, chunkCoordinates.y, 0), new Vector3Int(16, 16, 1));
        for (int tilemapIndex = 0; tilemapIndex < Tilemaps.Count; tilemapIndex++)
        {
            TileBase[] chunkTileList = Tilemaps[tilemapIndex].GetTilesBlock(chunkBounds);
            // create string for chunk data and save as text file
            string contents = "";

            chunkBgPositionsArray = new Vector3Int[16 * 16];
            ind = 0;

            // loop through BoundsInt size, 256 tiles
            for (int x = chunkBounds.position.x; x < chunkBounds.position.x + chunkBounds.size.x; x++)
            {
                for (int y = chunkBounds.position.y; y < chunkBounds.position.y + chunkBounds.size.y; y++)
                {
                    // save this layer's tile and clear it from the world
                    TileBase tile = chunkTileList[(x - chunkBounds.position.x) + (y - chunkBounds.position.y) * chunkBounds.size.x];

                    // Only nonempty cells are written, with absolute coordinates, which is the
                    // "x,y,tileName" layout LoadChunk reads back.
                    if (tile != null)
                        contents += (x) + "," + (y) + "," + tile.name + "\n";

                    chunkBgPositionsArray[ind] = new Vector3Int(x, y, 0);
                    ind++;
                    
                }
            }
            // Setting every cell of the layer to null clears it from the world after its contents
            // have been gathered.
            Tilemaps[tilemapIndex].SetTiles(chunkBgPositionsArray, chunkBgArray);
            File.WriteAllText(path + "/" + Tilemaps[tilemapIndex].name, contents);
        }
    }
    
}
