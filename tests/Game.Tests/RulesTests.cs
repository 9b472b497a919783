/*
 * Tests the inventory, crafting, pathfinding and noise rules on freshly created assets and
 * tilemaps, without loading a scene. xUnit builds a new instance for each fact, so the constructor
 * resets the engine and adds a GameEvents object before every test. Parallel runs are turned off
 * for the whole assembly because all tests share that engine state. The Item and Inventory helpers
 * create new ScriptableObject instances so that no test sees another's items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> The rules that need no scene: inventory, crafting, pathfinding and noise. </summary>
public class RulesTests
{
    public RulesTests()
    {
        // Reset comes first, so the GameEvents object is created in the clean engine rather than
        // being wiped by the reset.
        Engine.Reset();
        new GameObject("GameEvents").AddComponent<GameEvents>();
    }

    static MaterialObject Item(string name, int maxStack)
    {
        var item = ScriptableObject.CreateInstance<MaterialObject>();
        item.name = name;
        item.maxStack = maxStack;
        return item;
    }

    static InventoryObject Inventory() { return ScriptableObject.CreateInstance<InventoryObject>(); }

    [Fact]
    public void AddItemFillsSelectedSlotThenStacksThenFirstEmptySlot()
    {
        var inv = Inventory();
        var stone = Item("stone", 3);
        var wood = Item("wood", 64);
        // With slot 2 selected, 4 stones at a stack limit of 3 split: 3 fill the selected slot and
        // the 1 left over goes to slot 0, the first empty slot.
        inv.hotbarSlotSelected = 2;
        inv.AddItem(stone, 4, 0);
        Assert.Equal(stone, inv.Container[2].item);
        Assert.Equal(3, inv.Container[2].amount);
        Assert.Equal(stone, inv.Container[0].item);
        Assert.Equal(1, inv.Container[0].amount);
        // Slot 0 now holds stone, so wood lands in slot 1, the next empty slot.
        inv.AddItem(wood, 1, 0);
        Assert.Equal(wood, inv.Container[1].item);
        // Slot 20 is an equipment slot, and AddItem leaves it empty.
        Assert.Null(inv.Container[20].item);
        Assert.Equal(SlotType.equipment, inv.Container[20].type);
    }

    [Fact]
    public void RemoveItemTakesSelectedSlotFirstAndEmptiesSlots()
    {
        var inv = Inventory();
        var stone = Item("stone", 64);
        inv.Container[4] = new InventorySlot(stone, 2, 0, SlotType.any);
        inv.Container[0] = new InventorySlot(stone, 1, 0, SlotType.any);
        // Slot 0 holds 1 stone and slot 4 holds 2. Removing 2 empties slot 0 and takes the second
        // stone from slot 4, which leaves 1 in total.
        inv.RemoveItem(stone, 2);
        Assert.Null(inv.Container[0].item);
        Assert.Equal(1, inv.Container[4].amount);
        Assert.Equal(1, inv.GetAmount(stone));
    }

    [Fact]
    public void CraftNeedsEveryIngredient()
    {
        var inv = Inventory();
        var wood = Item("wood", 64);
        var coal = Item("coal", 64);
        var torch = Item("torch", 64);
        var recipe = ScriptableObject.CreateInstance<RecipeObject>();
        recipe.ingredients.Add(new InventorySlot(wood, 2, 0, SlotType.any));
        recipe.ingredients.Add(new InventorySlot(coal, 1, 0, SlotType.any));
        recipe.products.Add(new InventorySlot(torch, 4, 0, SlotType.any));
        inv.AddItem(wood, 2, 0);
        // Coal is missing, so this craft must change nothing: the wood stays and no torches
        // appear.
        inv.Craft(recipe);
        Assert.Equal(2, inv.GetAmount(wood));
        Assert.Equal(0, inv.GetAmount(torch));
        inv.AddItem(coal, 1, 0);
        // With both ingredients present, 2 wood and 1 coal are used up and the product stack of 4
        // torches is added.
        inv.Craft(recipe);
        Assert.Equal(0, inv.GetAmount(wood));
        Assert.Equal(0, inv.GetAmount(coal));
        Assert.Equal(4, inv.GetAmount(torch));
    }

    [Fact]
    public void CheckIfItemCanBeAddedWantsAnEmptyGeneralSlotOrAPartialStack()
    {
        var inv = Inventory();
        var stone = Item("stone", 2);
        var wood = Item("wood", 2);
        // Slots 0 to 19 are the general slots. Filling each with a full stack of 2 stones leaves
        // nowhere for a new item or another stone.
        for (int i = 0; i < 20; i++) inv.Container[i] = new InventorySlot(stone, 2, 0, SlotType.any);
        Assert.False(inv.CheckIfItemCanBeAdded(wood));
        Assert.False(inv.CheckIfItemCanBeAdded(stone));
        // One partial stack makes room for stone only, because wood still has no empty general
        // slot.
        inv.Container[7].amount = 1;
        Assert.True(inv.CheckIfItemCanBeAdded(stone));
        Assert.False(inv.CheckIfItemCanBeAdded(wood));
    }

    static Tilemap Map(string name) { return new GameObject(name).AddComponent<Tilemap>(); }

    [Fact]
    public void PathGoesAroundAnObstacleAndIsNullPastTheRange()
    {
        var obstacles = Map("Layer2");
        var floor = Map("Layer1");
        var rock = ScriptableObject.CreateInstance<Tile>();
        // The wall covers cells (1,-1) to (1,1), so a straight path from cell (0,0) to cell (2,0)
        // is blocked and the path must detour.
        for (int y = -1; y <= 1; y++) obstacles.SetTile(new Vector3Int(1, y, 0), rock);
        var path = PathfindingScript.CalculatePath(new Vector3(0.5f, 0.5f, 0), new Vector3(2.5f, 0.5f, 0), obstacles, new List<TileBase>(), floor, new List<TileBase>(), 5);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), path[0]);
        Assert.Equal(new Vector3(2.5f, 0.5f, 0), path[path.Count - 1]);
        foreach (var p in path) Assert.Null(obstacles.GetTile(obstacles.WorldToCell(p)));
        // A straight path would need only 3 points, so more than 3 shows the path went around the
        // wall.
        Assert.True(path.Count > 3);
        // The target is 9 cells away, beyond the range of 5, so no path is returned.
        Assert.Null(PathfindingScript.CalculatePath(Vector3.zero, new Vector3(9, 0, 0), obstacles, new List<TileBase>(), floor, new List<TileBase>(), 5));
    }

    [Fact]
    public void NoiseMapIsRepeatableWithinBoundsAndContinuousAcrossChunks()
    {
        var a = TerrainScript.GenerateNoiseMap(16, 16, 42, 20, 4, .5f, 2, new Vector2(0, 0));
        var again = TerrainScript.GenerateNoiseMap(16, 16, 42, 20, 4, .5f, 2, new Vector2(0, 0));
        // Shifting the offset by 8 moves the chunk half its width along x.
        var shifted = TerrainScript.GenerateNoiseMap(16, 16, 42, 20, 4, .5f, 2, new Vector2(8, 0));
        var values = new HashSet<int>();
        for (int x = 0; x < 16; x++)
            for (int y = 0; y < 16; y++)
            {
                Assert.Equal(a[x, y], again[x, y]);
                // Values stay within 1 to 99 and are identical for the same inputs.
                Assert.InRange(a[x, y], 1, 99);
                values.Add(a[x, y]);
            }
        // More than five distinct values rules out a flat or almost constant map.
        Assert.True(values.Count > 5);
        // A chunk starting half a chunk further samples the same points: the maps run on into each other.
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 16; y++) Assert.Equal(a[x + 8, y], shifted[x, y]);
    }
}
