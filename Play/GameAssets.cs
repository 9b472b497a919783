/*
 * Builds every tile, item, tool, piece of equipment, recipe, creature and tile prefab in memory,
 * and indexes each by name so other code can fetch it with Tile, Item, Recipe or Sprite, or walk
 * the public lists. Build runs the stages in a fixed order: player inventory, tiles, items,
 * prefabs inside an Engine.Prefabs scope, recipes, then registration by category. The order
 * matters because each stage looks up earlier assets through dictionary indexers, which throw
 * KeyNotFoundException for a name not yet added. Any two assets that ask for the same sprite name
 * get the same Sprite object.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.LWRP;
using System.Collections.Generic;

/// <summary>
/// The game's assets, made in code as the editor would have made them: tiles, tile objects,
/// items, recipes, entity data and the prefabs they use. Build() registers them for
/// Resources.LoadAll under "Tiles", "Items", "Recipes" and "Entities".
/// </summary>
public static class GameAssets
{
    /// <summary>
    /// Name-keyed tables behind the lookup methods below; the public lists further down hold the
    /// same objects in creation order.
    /// </summary>
    static Dictionary<string, TileBase> tiles = new Dictionary<string, TileBase>();
    static Dictionary<string, ItemObject> items = new Dictionary<string, ItemObject>();
    static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    static Dictionary<string, RecipeObject> recipes = new Dictionary<string, RecipeObject>();

    /// <summary>
    /// Created by Build and also handed to the ground item prefab, so both refer to one
    /// InventoryObject.
    /// </summary>
    public static InventoryObject Inventory;
    public static GameObject GroundItem;
    public static GameObject PlayerAttack;
    public static GameObject EnemyAttack;
    /// <summary>
    /// Filled with the ground item first and then Dog and Spider, because BuildGroundItem runs
    /// before BuildCreatures; Entities gets only Dog and Spider, since the ground item gets no
    /// EntityData.
    /// </summary>
    public static List<GameObject> EntityPrefabs = new List<GameObject>();
    public static List<ItemObject> Items = new List<ItemObject>();
    public static List<TileBase> Tiles = new List<TileBase>();
    public static List<RecipeObject> Recipes = new List<RecipeObject>();
    public static List<EntityData> Entities = new List<EntityData>();

    /// <summary>
    /// The indexers throw KeyNotFoundException for an unknown name. Item names and tile names are
    /// not always the same: the item "stone" places the tile "rock", and the item "door" covers
    /// both "doorClosed" and "doorOpen".
    /// </summary>
    public static TileBase Tile(string name) { return tiles[name]; }
    public static ItemObject Item(string name) { return items[name]; }
    public static RecipeObject Recipe(string name) { return recipes[name]; }

    /// <summary>A blank sprite named after its art; one sprite per name.</summary>
    public static Sprite Sprite(string name)
    {
        Sprite sprite;
        // Sprites are created lazily on first request; because Build replaces this table, a sprite
        // made before a rebuild is not reused after it.
        if (!sprites.TryGetValue(name, out sprite))
        {
            sprite = UnityEngine.Sprite.Blank(name);
            sprites[name] = sprite;
        }
        return sprite;
    }

    /// <summary>
    /// The order here sets the order of the Tiles list and so the order in which tiles are
    /// registered.
    /// </summary>
    static readonly string[] TileNames =
    {
        "bedrock", "ice", "water", "rock", "grass", "sand", "tree", "snow", "dirt", "coarseDirt",
        "cactus", "caveEntrance", "caveExit", "longGrass", "coalOre", "ironOre", "copperOre", "clay",
        "tinOre", "goldOre", "silverOre", "placeholder", "path", "farmland", "planks", "doorClosed",
        "doorOpen", "bed", "chest", "craftingTable", "furnace", "torch", "crop0", "crop1", "crop2",
        "gravestone"
    };

    /// <summary>
    /// Meant to run once at startup; running it again builds a fresh set of every asset.
    /// </summary>
    public static void Build()
    {
        // Every table is replaced rather than cleared, so a list a caller kept from an earlier
        // Build keeps its old contents.
        tiles = new Dictionary<string, TileBase>();
        items = new Dictionary<string, ItemObject>();
        sprites = new Dictionary<string, Sprite>();
        recipes = new Dictionary<string, RecipeObject>();
        EntityPrefabs = new List<GameObject>();
        Items = new List<ItemObject>();
        Tiles = new List<TileBase>();
        Recipes = new List<RecipeObject>();
        Entities = new List<EntityData>();

        Inventory = ScriptableObject.CreateInstance<InventoryObject>();
        Inventory.name = "PlayerInventory";
        // Only null slots are filled, each with an empty any-type slot; the number of slots comes
        // from InventoryObject's Container array.
        for (int i = 0; i < Inventory.Container.Length; i++)
        {
            if (Inventory.Container[i] == null)
                Inventory.Container[i] = new InventorySlot(null, 0, 0, SlotType.any);
        }

        // Tiles first (the tile prefabs point at tiles), then items, then prefabs that use items.
        foreach (string name in TileNames)
        {
            // The tile's sprite is looked up by the tile's name, so a tile and an item of the same
            // name, such as "grass", share one sprite.
            Tile tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = name;
            tile.sprite = Sprite(name);
            tiles[name] = tile;
            Tiles.Add(tile);
        }

        // Must follow the tile loop, because NewTileItem resolves placement and origin tiles
        // through the tiles table.
        BuildItems();

        // The using block disposes the scope returned by Engine.Prefabs once the four builders
        // finish, even if one of them throws.
        using (Engine.Prefabs())
        {
            BuildTilePrefabs();
            // BuildAttacks must come before BuildCreatures: the spider copies EnemyAttack, which
            // would still be null if the order were reversed. BuildGroundItem reads Inventory,
            // which is set earlier in Build.
            BuildAttacks();
            BuildGroundItem();
            BuildCreatures();
        }

        // Recipes come after items because Slot resolves every ingredient and product through the
        // items table.
        BuildRecipes();

        // Registration comes last so each category list is complete; EntityPrefabs and Inventory
        // are not registered here.
        foreach (TileBase t in Tiles) Resources.Register("Tiles", t);
        foreach (ItemObject i in Items) Resources.Register("Items", i);
        foreach (RecipeObject r in Recipes) Resources.Register("Recipes", r);
        foreach (EntityData e in Entities) Resources.Register("Entities", e);
    }

    // ---------------------------------------------------------------- items

    static T NewItem<T>(string name, string description, int maxStack, bool unobtainable) where T : ItemObject
    {
        // Each item goes into both the name table and the list, so a repeated name would replace
        // the table entry but add a second list entry.
        T item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        // The icon is fetched by the item's name, so the "stone" item's icon is a different sprite
        // from the "rock" tile's sprite.
        item.icon = Sprite(name);
        item.description = description;
        item.maxStack = maxStack;
        item.unobtainable = unobtainable;
        items[name] = item;
        Items.Add(item);
        return item;
    }

    static TileObject NewTileItem(string name, string description, string[] originTiles, string placementTile,
        LayerType layer, float miningTime, ToolType toolUsed, bool mustUseTool = false, int miningLevelRequired = 0,
        bool unobtainable = false, bool unbreakable = false)
    {
        // Tile items stack to 64. itemsToGive and tileMustBePlacedOn start empty and are filled
        // later by Drop or by direct Add calls.
        TileObject item = NewItem<TileObject>(name, description, 64, unobtainable);
        item.placementTile = tiles[placementTile];
        item.originTiles = new List<TileBase>();
        // Every origin name must be one of TileNames, or the indexer throws.
        foreach (string t in originTiles) item.originTiles.Add(tiles[t]);
        item.itemsToGive = new List<LootItem>();
        item.tileMustBePlacedOn = new List<TileBase>();
        item.layer = layer;
        item.miningTime = miningTime;
        item.toolUsed = toolUsed;
        item.mustUseTool = mustUseTool;
        item.miningLevelRequired = miningLevelRequired;
        item.unbreakable = unbreakable;
        return item;
    }

    static void Drop(TileObject tileItem, string itemName, float probability)
    {
        // Each call appends one LootItem, so a tile can list the same item several times, each
        // entry with its own probability.
        tileItem.itemsToGive.Add(new LootItem { item = items[itemName], probability = probability });
    }

    static ToolObject NewTool(string name, string description, ToolType toolType, int durability, float attackDamage,
        float attackCooldown, float lifeTime, float knockback, float miningSpeedModifier, int miningLevel)
    {
        // Tools stack to 1 and are never marked unobtainable.
        ToolObject tool = NewItem<ToolObject>(name, description, 1, false);
        tool.toolType = toolType;
        tool.durability = durability;
        tool.attackDamage = attackDamage;
        tool.attackCooldown = attackCooldown;
        tool.lifeTime = lifeTime;
        tool.knockback = knockback;
        tool.miningSpeedModifier = miningSpeedModifier;
        tool.miningLevel = miningLevel;
        // These two lists are parallel: the tile at index i in tilesCanBeChanged turns into the
        // tile at index i in tilesCanBeChangedResults.
        tool.tilesCanBeChanged = new List<TileBase>();
        tool.tilesCanBeChangedResults = new List<TileBase>();
        return tool;
    }

    static EquipmentObject NewEquipment(string name, string description, EquipmentType type,
        int protection, int mobility, int stealth, int strength)
    {
        EquipmentObject equipment = NewItem<EquipmentObject>(name, description, 1, false);
        equipment.equipmentType = type;
        // Every piece of equipment gets the same durability of 50, whatever its type.
        equipment.durability = 50;
        equipment.protection = protection;
        equipment.mobility = mobility;
        equipment.stealth = stealth;
        equipment.strength = strength;
        // Each piece of equipment asks for two more sprites, for example "ironHelmet_wearing" and
        // "ironHelmet_swimming".
        equipment.playerWearingSprite = Sprite(name + "_wearing");
        equipment.playerWearingSwimmingSprite = Sprite(name + "_swimming");
        return equipment;
    }

    static ConsumableObject NewConsumable(string name, string description, int hungerPoints, int healthPoints)
    {
        // Consumables stack to 64, as materials do.
        ConsumableObject food = NewItem<ConsumableObject>(name, description, 64, false);
        food.hungerPoints = hungerPoints;
        food.healthPoints = healthPoints;
        return food;
    }

    static void BuildItems()
    {
        // materials
        NewItem<MaterialObject>("wood", "A log from a tree.", 64, false);
        NewItem<MaterialObject>("stick", "A thin piece of wood.", 64, false);
        NewItem<MaterialObject>("coal", "Fuel for torches and furnaces.", 64, false);
        NewItem<MaterialObject>("ironIngot", "A bar of smelted iron.", 64, false);
        NewItem<MaterialObject>("string", "Silk left by a spider.", 64, false);
        NewItem<MaterialObject>("wheat", "Grain from a grown crop.", 64, false);
        NewItem<MaterialObject>("arrow", "Ammunition for a bow.", 64, false);

        // consumables
        NewConsumable("apple", "A crisp apple.", 5, 2);
        NewConsumable("bread", "A loaf baked from wheat.", 8, 1);
        NewConsumable("rawMeat", "Meat from an animal; better cooked.", 3, 0);
        NewConsumable("cookedMeat", "Meat cooked in a furnace.", 8, 3);

        // tile objects: every tile painted on Layer1 or Layer2 is in exactly one originTiles list
        TileObject t;
        // The bedrock item also covers the "placeholder" tile. Like water and the cave tiles, it
        // is both unobtainable and unbreakable.
        t = NewTileItem("bedrock", "The floor of the world.", new[] { "bedrock", "placeholder" }, "bedrock",
            LayerType.Floor, 1, ToolType.None, unobtainable: true, unbreakable: true);
        t = NewTileItem("water", "Water.", new[] { "water" }, "water",
            LayerType.Floor, 1, ToolType.None, unobtainable: true, unbreakable: true);
        t = NewTileItem("caveEntrance", "The way down into the caves.", new[] { "caveEntrance" }, "caveEntrance",
            LayerType.Floor, 1, ToolType.None, unobtainable: true, unbreakable: true);
        t = NewTileItem("caveExit", "The way up out of the caves.", new[] { "caveExit" }, "caveExit",
            LayerType.Floor, 1, ToolType.None, unobtainable: true, unbreakable: true);

        t = NewTileItem("grass", "Grassy ground.", new[] { "grass" }, "grass", LayerType.Floor, 1, ToolType.Shovel);
        t = NewTileItem("dirt", "Plain dirt.", new[] { "dirt" }, "dirt", LayerType.Floor, 1, ToolType.Shovel);
        t = NewTileItem("coarseDirt", "Stony dirt.", new[] { "coarseDirt" }, "coarseDirt", LayerType.Floor, 1.5f, ToolType.Shovel);
        t = NewTileItem("sand", "Loose sand.", new[] { "sand" }, "sand", LayerType.Floor, 0.8f, ToolType.Shovel);
        t = NewTileItem("snow", "Packed snow.", new[] { "snow" }, "snow", LayerType.Floor, 0.8f, ToolType.Shovel);
        t = NewTileItem("clay", "Wet clay from a riverbank.", new[] { "clay" }, "clay", LayerType.Floor, 1, ToolType.Shovel);
        t = NewTileItem("ice", "Frozen water.", new[] { "ice" }, "ice", LayerType.Floor, 1, ToolType.Pickaxe);
        t = NewTileItem("path", "A trodden path.", new[] { "path" }, "path", LayerType.Floor, 1, ToolType.Shovel);
        t = NewTileItem("farmland", "Tilled ground for seeds.", new[] { "farmland" }, "farmland", LayerType.Floor, 1, ToolType.Shovel);

        // The item "stone" places the tile "rock". The positional true and 1 are mustUseTool and
        // miningLevelRequired.
        t = NewTileItem("stone", "A block of rock.", new[] { "rock" }, "rock", LayerType.Collision, 1.5f, ToolType.Pickaxe, true, 1);
        t = NewTileItem("coalOre", "Rock with coal in it.", new[] { "coalOre" }, "coalOre", LayerType.Collision, 1.5f, ToolType.Pickaxe, true, 1);
        t = NewTileItem("copperOre", "Rock with copper in it.", new[] { "copperOre" }, "copperOre", LayerType.Collision, 1.5f, ToolType.Pickaxe, true, 1);
        t = NewTileItem("tinOre", "Rock with tin in it.", new[] { "tinOre" }, "tinOre", LayerType.Collision, 1.5f, ToolType.Pickaxe, true, 1);
        // Iron, gold and silver ore need mining level 2; rock, coal, copper and tin need level 1.
        t = NewTileItem("ironOre", "Rock with iron in it; smelt it in a furnace.", new[] { "ironOre" }, "ironOre", LayerType.Collision, 2, ToolType.Pickaxe, true, 2);
        t = NewTileItem("goldOre", "Rock with gold in it.", new[] { "goldOre" }, "goldOre", LayerType.Collision, 2, ToolType.Pickaxe, true, 2);
        t = NewTileItem("silverOre", "Rock with silver in it.", new[] { "silverOre" }, "silverOre", LayerType.Collision, 2, ToolType.Pickaxe, true, 2);

        t = NewTileItem("tree", "A tree; chop it for wood.", new[] { "tree" }, "tree", LayerType.Collision, 2, ToolType.Axe);
        t = NewTileItem("cactus", "A prickly desert plant.", new[] { "cactus" }, "cactus", LayerType.Collision, 1, ToolType.Axe);
        t = NewTileItem("longGrass", "Tall grass; other tiles can be placed over it.", new[] { "longGrass" }, "longGrass", LayerType.Collision, 0.5f, ToolType.None);
        // longGrass is the only tile item marked overwriteable; torch, below, is the only one
        // marked to emit light.
        t.isOverwriteable = true;
        t = NewTileItem("planks", "Wooden planks for building.", new[] { "planks" }, "planks", LayerType.Collision, 1, ToolType.Axe);
        // One door item covers both door states and always places the closed door.
        t = NewTileItem("door", "A wooden door; right click to open or close it.", new[] { "doorClosed", "doorOpen" }, "doorClosed", LayerType.Collision, 1, ToolType.Axe);
        t = NewTileItem("bed", "Sets your spawn point and lets you sleep through the night.", new[] { "bed" }, "bed", LayerType.Collision, 1, ToolType.Axe);
        t = NewTileItem("chest", "Stores items.", new[] { "chest" }, "chest", LayerType.Collision, 1, ToolType.Axe);
        t = NewTileItem("craftingTable", "Crafts tools, equipment and furniture.", new[] { "craftingTable" }, "craftingTable", LayerType.Collision, 1, ToolType.Axe);
        t = NewTileItem("furnace", "Smelts ores and cooks food.", new[] { "furnace" }, "furnace", LayerType.Collision, 1.5f, ToolType.Pickaxe);
        t = NewTileItem("torch", "Gives light.", new[] { "torch" }, "torch", LayerType.Collision, 0.5f, ToolType.None);
        t.emitsLight = true;
        // Seeds cover the first two crop stages and place stage 0; the next line allows placement
        // only on farmland.
        t = NewTileItem("seeds", "Plant them on farmland.", new[] { "crop0", "crop1" }, "crop0", LayerType.Collision, 0.5f, ToolType.None);
        t.tileMustBePlacedOn.Add(tiles["farmland"]);
        // The last crop stage has its own unobtainable item, so harvesting it gives the drops
        // listed below rather than seeds directly.
        t = NewTileItem("grownCrop", "A crop ready to harvest.", new[] { "crop2" }, "crop2", LayerType.Collision, 0.5f, ToolType.None, unobtainable: true);
        t = NewTileItem("gravestone", "Holds what you carried when you died.", new[] { "gravestone" }, "gravestone", LayerType.Collision, 1, ToolType.Pickaxe, unobtainable: true);

        // drops
        Drop((TileObject)items["grass"], "dirt", 1);
        // All drops are added after every material, consumable and tile item exists, so names such
        // as "seeds" and "apple" resolve. Grass, path and farmland give dirt rather than
        // themselves.
        Drop((TileObject)items["dirt"], "dirt", 1);
        Drop((TileObject)items["coarseDirt"], "coarseDirt", 1);
        Drop((TileObject)items["sand"], "sand", 1);
        Drop((TileObject)items["snow"], "snow", 1);
        Drop((TileObject)items["clay"], "clay", 1);
        Drop((TileObject)items["ice"], "ice", 1);
        Drop((TileObject)items["path"], "dirt", 1);
        Drop((TileObject)items["farmland"], "dirt", 1);
        Drop((TileObject)items["stone"], "stone", 1);
        Drop((TileObject)items["coalOre"], "coal", 1);
        Drop((TileObject)items["copperOre"], "copperOre", 1);
        Drop((TileObject)items["tinOre"], "tinOre", 1);
        Drop((TileObject)items["ironOre"], "ironOre", 1);
        Drop((TileObject)items["goldOre"], "goldOre", 1);
        Drop((TileObject)items["silverOre"], "silverOre", 1);
        // The tree gets four separate entries: two wood at probability 1, a third wood at 0.5 and
        // an apple at 0.1.
        Drop((TileObject)items["tree"], "wood", 1);
        Drop((TileObject)items["tree"], "wood", 1);
        Drop((TileObject)items["tree"], "wood", 0.5f);
        Drop((TileObject)items["tree"], "apple", 0.1f);
        Drop((TileObject)items["cactus"], "cactus", 1);
        // Long grass has a single entry, seeds at 0.2, so it has no certain drop.
        Drop((TileObject)items["longGrass"], "seeds", 0.2f);
        Drop((TileObject)items["planks"], "planks", 1);
        Drop((TileObject)items["door"], "door", 1);
        Drop((TileObject)items["bed"], "bed", 1);
        Drop((TileObject)items["chest"], "chest", 1);
        Drop((TileObject)items["craftingTable"], "craftingTable", 1);
        Drop((TileObject)items["furnace"], "furnace", 1);
        Drop((TileObject)items["torch"], "torch", 1);
        Drop((TileObject)items["seeds"], "seeds", 1);
        // A grown crop gives wheat and one seed at probability 1, plus a second seed at 0.5.
        Drop((TileObject)items["grownCrop"], "wheat", 1);
        Drop((TileObject)items["grownCrop"], "seeds", 1);
        Drop((TileObject)items["grownCrop"], "seeds", 0.5f);

        // The editor calls OnValidate on each tile object, which sets type and layerIndex.
        foreach (ItemObject item in Items)
        {
            // The as-cast skips materials and consumables. Tools and equipment are created after
            // this loop, so it never sees them.
            TileObject tileObject = item as TileObject;
            if (tileObject != null) tileObject.OnValidate();
        }

        // tools
        ToolObject tool;
        // Argument order after the type: durability 50, attackDamage 1, attackCooldown 0.5,
        // lifeTime 0.1, knockback 1, miningSpeedModifier 2, miningLevel 1.
        NewTool("woodenPickaxe", "A simple pickaxe for rock and ores.", ToolType.Pickaxe, 50, 1, 0.5f, 0.1f, 1, 2, 1);
        // Its miningLevel of 2 equals the level that iron, gold and silver ore require; the wooden
        // pickaxe's 1 equals the level for rock, coal, copper and tin.
        NewTool("stonePickaxe", "A sturdier pickaxe; mines iron, gold and silver.", ToolType.Pickaxe, 100, 1, 0.5f, 0.1f, 1, 3, 2);
        NewTool("axe", "Chops trees and wooden tiles.", ToolType.Axe, 60, 2, 0.6f, 0.1f, 1, 2, 1);
        tool = NewTool("shovel", "Digs soft ground; right click grass or dirt to make a path.", ToolType.Shovel, 60, 1, 0.5f, 0.1f, 1, 2, 1);
        // Each pair is added together so the two lists stay index-aligned: grass→path and
        // dirt→path. The hoe does the same with farmland.
        tool.tilesCanBeChanged.Add(tiles["grass"]); tool.tilesCanBeChangedResults.Add(tiles["path"]);
        tool.tilesCanBeChanged.Add(tiles["dirt"]); tool.tilesCanBeChangedResults.Add(tiles["path"]);
        tool = NewTool("hoe", "Right click grass or dirt to make farmland.", ToolType.Hoe, 60, 1, 0.5f, 0.1f, 1, 1, 1);
        tool.tilesCanBeChanged.Add(tiles["grass"]); tool.tilesCanBeChangedResults.Add(tiles["farmland"]);
        tool.tilesCanBeChanged.Add(tiles["dirt"]); tool.tilesCanBeChangedResults.Add(tiles["farmland"]);
        // The sword and bow have a miningLevel of 0 and carry an attack sprite that the digging
        // tools do not.
        tool = NewTool("sword", "A blade for fighting.", ToolType.Weapon, 100, 3, 0.4f, 0.3f, 1, 1, 0);
        tool.attackSprite = Sprite("swordAttack");
        tool = NewTool("bow", "Shoots arrows; each shot uses one arrow.", ToolType.Weapon, 100, 2, 0.5f, 0.5f, 1, 1, 0);
        tool.attackSprite = Sprite("arrowAttack");
        // The bow names the arrow material as the item it uses up; arrow exists because materials
        // are made first.
        tool.itemUsedUp = items["arrow"];

        // equipment, one of each type
        NewEquipment("ironHelmet", "An iron helmet.", EquipmentType.Helmet, 10, 0, 0, 0);
        // The chestplate is the only piece of equipment with negative mobility, at -10; the cloak
        // gives stealth and strength instead of protection.
        NewEquipment("ironChestplate", "A heavy iron chestplate.", EquipmentType.Chestplate, 20, -10, 0, 0);
        NewEquipment("ironGreaves", "Iron leg armour.", EquipmentType.Greaves, 10, 0, 0, 0);
        NewEquipment("woodenShield", "Hold shift to block attacks.", EquipmentType.Shield, 5, 0, 0, 0);
        NewEquipment("cloak", "A silk cloak.", EquipmentType.Cloak, 0, 0, 20, 5);
    }

    // ---------------------------------------------------------------- tile prefabs

    static GameObject NewPrefab(string name, bool spriteRenderer = true)
    {
        // A sprite renderer, when added, shows the sprite named after the prefab, so the "bed"
        // prefab shares the "bed" tile's sprite.
        GameObject go = new GameObject(name);
        if (spriteRenderer)
        {
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Sprite(name);
        }
        return go;
    }

    static BoxCollider2D AddTrigger(GameObject go, float w, float h)
    {
        BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(w, h);
        return collider;
    }

    /// <summary>
    /// The cast to Tile holds because Build creates every entry in the tiles table as a Tile.
    /// </summary>
    static void SetPrefab(string tileName, GameObject prefab)
    {
        ((Tile)tiles[tileName]).gameObject = prefab;
    }

    static void BuildTilePrefabs()
    {
        GameObject go;

        // doors
        foreach (string name in new[] { "doorClosed", "doorOpen" })
        {
            // Both door prefabs hold both door tiles, so each can swap to the other; only the open
            // flag differs, taken from the name.
            go = NewPrefab(name);
            DoorScript door = go.AddComponent<DoorScript>();
            door.open = name == "doorOpen";
            door.openTile = tiles["doorOpen"];
            door.closedTile = tiles["doorClosed"];
            SetPrefab(name, go);
        }

        go = NewPrefab("bed");
        go.AddComponent<BedScript>();
        SetPrefab("bed", go);

        foreach (string name in new[] { "chest", "gravestone" })
        {
            // The chest and the gravestone get the same ContainerScript and differ only in
            // containerName.
            go = NewPrefab(name);
            ContainerScript container = go.AddComponent<ContainerScript>();
            container.containerName = name;
            SetPrefab(name, go);
        }

        go = NewPrefab("craftingTable");
        go.AddComponent<CraftingTableScript>().type = RecipeType.CraftingTable;
        SetPrefab("craftingTable", go);

        // The furnace reuses CraftingTableScript with RecipeType.Furnace, which matches the
        // ironIngot and cookedMeat recipes, and also adds FurnaceScript.
        go = NewPrefab("furnace");
        go.AddComponent<CraftingTableScript>().type = RecipeType.Furnace;
        go.AddComponent<FurnaceScript>();
        SetPrefab("furnace", go);

        // Both cave portals get a 1×1 trigger collider; only the portaltype string tells them
        // apart.
        go = NewPrefab("caveEntrance");
        go.AddComponent<PortalScript>().portaltype = "CaveEntrance";
        AddTrigger(go, 1, 1);
        SetPrefab("caveEntrance", go);

        go = NewPrefab("caveExit");
        go.AddComponent<PortalScript>().portaltype = "CaveExit";
        AddTrigger(go, 1, 1);
        SetPrefab("caveExit", go);

        go = NewPrefab("water");
        WaterScript water = go.AddComponent<WaterScript>();
        water.tile = tiles["water"];
        water.delay = 1;
        water.overwriteTile = null;
        SetPrefab("water", go);

        // Only stages 0 and 1 get growth prefabs; "crop2" has none. Each prefab gets its own list
        // of all three stage tiles in order, so stage i maps to tiles[i].
        for (int stage = 0; stage < 2; stage++)
        {
            string name = "crop" + stage;
            go = NewPrefab(name);
            CropGrowthScript crop = go.AddComponent<CropGrowthScript>();
            crop.growthSpeed = 500;
            crop.growthStage = stage;
            crop.growthStageTiles = new List<TileBase> { tiles["crop0"], tiles["crop1"], tiles["crop2"] };
            SetPrefab(name, go);
        }

        go = NewPrefab("tree");
        TreeScript tree = go.AddComponent<TreeScript>();
        // biomeName and sprites are parallel lists of five entries each: index i in one pairs with
        // index i in the other, and the last sprite is the plain "tree" sprite.
        tree.biomeName = new List<string> { "temperate", "snow", "desert", "underground", "" };
        tree.sprites = new List<Sprite>
        {
            Sprite("tree_temperate"), Sprite("tree_snow"), Sprite("tree_desert"),
            Sprite("tree_underground"), Sprite("tree")
        };
        SetPrefab("tree", go);

        go = NewPrefab("cactus");
        DamageTileScript damageTile = go.AddComponent<DamageTileScript>();
        damageTile.damage = 1;
        damageTile.damageInterval = 1;
        // The trigger collider is kept on the script as well as added to the object.
        damageTile.myCollider = AddTrigger(go, 1, 1);
        SetPrefab("cactus", go);

        go = NewPrefab("torch");
        LightFlickerScript flicker = go.AddComponent<LightFlickerScript>();
        // The Light2D is added to the torch object itself, and the flicker script holds a
        // reference to it.
        flicker.myLight = go.AddComponent<Light2D>();
        flicker.minIntensity = 0.5f;
        flicker.maxIntensity = 1;
        flicker.speed = 1;
        SetPrefab("torch", go);
    }

    // ---------------------------------------------------------------- attacks, ground item, creatures

    static GameObject NewAttack(string name)
    {
        // An attack is a sprite, an AttackScript, a 0.5×0.5 trigger and a Rigidbody2D; the
        // player's attack uses the "Attack" sprite.
        GameObject go = NewPrefab(name);
        go.AddComponent<AttackScript>();
        AddTrigger(go, 0.5f, 0.5f);
        go.AddComponent<Rigidbody2D>();
        return go;
    }

    static void BuildAttacks()
    {
        PlayerAttack = NewAttack("Attack");
        EnemyAttack = NewAttack("EnemyAttack");
    }

    static void BuildGroundItem()
    {
        GameObject go = NewPrefab("GroundItem");
        Animator animator = go.AddComponent<Animator>();
        AddTrigger(go, 0.5f, 0.5f);

        EntityScript entity = go.AddComponent<EntityScript>();
        entity.prefabName = "GroundItem";
        entity.isGroundItem = true;
        entity.animator = animator;
        entity.entityDrops = new List<LootItem>();

        // A child object holds the Light2D. Because worldPositionStays is false, its local
        // transform values stay as created under the parent, and the light starts disabled.
        GameObject spotlightObject = new GameObject("Spotlight");
        spotlightObject.transform.SetParent(go.transform, false);
        Light2D spotlight = spotlightObject.AddComponent<Light2D>();
        spotlight.enabled = false;

        GroundItemScript groundItem = go.AddComponent<GroundItemScript>();
        groundItem.radius = 2;
        groundItem.moveSpeed = 0.1f;
        // This is the same InventoryObject that Build stores in Inventory.
        groundItem.inventory = Inventory;
        groundItem.spotlight = spotlight;

        GroundItem = go;
        EntityPrefabs.Add(go);
    }

    static GameObject NewCreature(string name, int health, string dropItem, out Animator animator, out EntityScript entity)
    {
        GameObject go = NewPrefab(name);
        // Every creature, including the dog, is tagged "enemy" and gets a Rigidbody2D and a 1×1
        // trigger.
        go.tag = "enemy";
        animator = go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>();
        AddTrigger(go, 1, 1);
        entity = go.AddComponent<EntityScript>();
        entity.health = health;
        entity.prefabName = name;
        entity.isGroundItem = false;
        entity.animator = animator;
        // Each creature has exactly one drop, at probability 1.
        entity.entityDrops = new List<LootItem> { new LootItem { item = items[dropItem], probability = 1 } };
        return go;
    }

    static EntityData NewEntityData(GameObject prefab, bool day, bool night)
    {
        EntityData data = ScriptableObject.CreateInstance<EntityData>();
        // The data takes the prefab's name, so the entries are "Dog" and "Spider".
        data.name = prefab.name;
        data.prefab = prefab;
        data.dimension = "overworld";
        data.temperatureBiome = "";
        data.reliefBiome = "";
        data.spawnDuringDay = day;
        data.spawnDuringNight = night;
        data.maxEntityAmount = 5;
        // Every creature uses the same settings: up to 5 of each kind, and no spawning on water or
        // ice.
        data.unspawnableTiles = new List<TileBase> { tiles["water"], tiles["ice"] };
        Entities.Add(data);
        return data;
    }

    static void BuildCreatures()
    {
        Animator animator;
        EntityScript entity;

        // The dog has 10 health, drops rawMeat and spawns only by day.
        GameObject dog = NewCreature("Dog", 10, "rawMeat", out animator, out entity);
        AnimalScript animal = dog.AddComponent<AnimalScript>();
        animal.animator = animator;
        animal.defaultMoveSpeed = 2;
        animal.moveSpeed = 2;
        animal.searchRange = 8;
        animal.interactRange = 1;
        animal.searchInterval = 2;
        animal.scale = new Vector3(1, 1, 1);
        animal.entityScript = entity;
        // Open doors and long grass count as passable obstacles; water is floor the dog cannot
        // walk on. The spider uses the same lists.
        animal.walkableObstacleTiles = new List<TileBase> { tiles["longGrass"], tiles["doorOpen"] };
        animal.unwalkableFloorTiles = new List<TileBase> { tiles["water"] };
        EntityPrefabs.Add(dog);
        NewEntityData(dog, true, false);

        GameObject spider = NewCreature("Spider", 20, "string", out animator, out entity);
        SpiderScript spiderScript = spider.AddComponent<SpiderScript>();
        spiderScript.animator = animator;
        spiderScript.moveSpeed = 3;
        spiderScript.searchRange = 8;
        spiderScript.interactRange = 1.5f;
        spiderScript.searchInterval = 1;
        // The spider fires the EnemyAttack prefab, so BuildAttacks must already have run.
        spiderScript.attackPrefab = EnemyAttack;
        spiderScript.attackCooldown = 1;
        spiderScript.attackDamage = 2;
        spiderScript.attackLifetime = 0.2f;
        spiderScript.attackKnockback = 0.5f;
        spiderScript.entityScript = entity;
        spiderScript.walkableObstacleTiles = new List<TileBase> { tiles["longGrass"], tiles["doorOpen"] };
        spiderScript.unwalkableFloorTiles = new List<TileBase> { tiles["water"] };
        EntityPrefabs.Add(spider);
        // The spider has 20 health, drops string and spawns only at night, the opposite of the
        // dog.
        NewEntityData(spider, false, true);
    }

    // ---------------------------------------------------------------- recipes

    static InventorySlot Slot(string item, int amount)
    {
        // The slot takes the item by name and the given amount; an unknown name throws.
        return new InventorySlot(items[item], amount, 0, SlotType.any);
    }

    /// <summary>ingredients: item name, amount, item name, amount, ...</summary>
    static RecipeObject NewRecipe(string product, int amount, RecipeType type, params object[] ingredients)
    {
        RecipeObject recipe = ScriptableObject.CreateInstance<RecipeObject>();
        recipe.name = product;
        recipe.type = type;
        recipe.ingredients = new List<InventorySlot>();
        // Ingredients are read as pairs. Example: torch with "stick", 1, "coal", 1 gives [stick×1,
        // coal×1] and products [torch×4]. An unpaired last element is skipped, and a wrong type
        // throws InvalidCastException.
        for (int i = 0; i + 1 < ingredients.Length; i += 2)
            recipe.ingredients.Add(Slot((string)ingredients[i], (int)ingredients[i + 1]));
        recipe.products = new List<InventorySlot> { Slot(product, amount) };
        // The table is keyed by product, so a second recipe for the same product would replace the
        // table entry but stay in Recipes.
        recipes[product] = recipe;
        Recipes.Add(recipe);
        return recipe;
    }

    static void BuildRecipes()
    {
        // by hand (RecipeType.None)
        NewRecipe("planks", 4, RecipeType.None, "wood", 1);
        // Chained by hand: 1 wood gives 4 planks, and 2 planks give 4 sticks, so one wood yields 8
        // sticks.
        NewRecipe("stick", 4, RecipeType.None, "planks", 2);
        NewRecipe("craftingTable", 1, RecipeType.None, "planks", 4);
        NewRecipe("torch", 4, RecipeType.None, "stick", 1, "coal", 1);
        NewRecipe("bread", 1, RecipeType.None, "wheat", 3);

        // at a crafting table
        NewRecipe("woodenPickaxe", 1, RecipeType.CraftingTable, "planks", 3, "stick", 2);
        // The stone pickaxe uses the "stone" item, which comes from mining the rock tile.
        NewRecipe("stonePickaxe", 1, RecipeType.CraftingTable, "stone", 3, "stick", 2);
        NewRecipe("axe", 1, RecipeType.CraftingTable, "planks", 3, "stick", 2);
        NewRecipe("shovel", 1, RecipeType.CraftingTable, "planks", 1, "stick", 2);
        NewRecipe("hoe", 1, RecipeType.CraftingTable, "planks", 2, "stick", 2);
        NewRecipe("sword", 1, RecipeType.CraftingTable, "ironIngot", 2, "stick", 1);
        NewRecipe("bow", 1, RecipeType.CraftingTable, "stick", 3, "string", 3);
        // One stick and one stone give 4 arrows, each of which the bow uses up per shot.
        NewRecipe("arrow", 4, RecipeType.CraftingTable, "stick", 1, "stone", 1);
        NewRecipe("chest", 1, RecipeType.CraftingTable, "planks", 8);
        NewRecipe("door", 1, RecipeType.CraftingTable, "planks", 6);
        NewRecipe("bed", 1, RecipeType.CraftingTable, "planks", 3, "string", 2);
        NewRecipe("furnace", 1, RecipeType.CraftingTable, "stone", 8);
        NewRecipe("ironHelmet", 1, RecipeType.CraftingTable, "ironIngot", 5);
        NewRecipe("ironChestplate", 1, RecipeType.CraftingTable, "ironIngot", 8);
        NewRecipe("ironGreaves", 1, RecipeType.CraftingTable, "ironIngot", 7);
        NewRecipe("woodenShield", 1, RecipeType.CraftingTable, "planks", 6, "ironIngot", 1);
        NewRecipe("cloak", 1, RecipeType.CraftingTable, "string", 8);

        // in a furnace
        NewRecipe("ironIngot", 1, RecipeType.Furnace, "ironOre", 1, "coal", 1);
        // Both furnace recipes take one coal alongside their input.
        NewRecipe("cookedMeat", 1, RecipeType.Furnace, "rawMeat", 1, "coal", 1);
    }
}
