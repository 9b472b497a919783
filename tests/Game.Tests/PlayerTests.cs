/*
 * Tests what the player can do in the game scene. Each test starts world "p" with seed 1234 and
 * sends Session actions such as key presses, mouse moves, mouse clicks and drags, and UI clicks.
 * It then reads tiles from the Grid layers, inventory slots, items lying under Entity Parent, save
 * files and rendered UI text. Items come from the console's give command, and each test gives them
 * in the order it needs: the first lands in slot 0, the next in slot 1, and the number keys 1 to 4
 * select slots 0 to 3. Tiles are painted directly onto Layer1 (ground) or Layer2 (objects) to set
 * up a case.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// The player's jobs in scene 1, driven by actions: moving, mining, picking up, placing, the
/// inventory, tooltips, crafting, chests, equipment and the spotlight. World "p" with seed 1234
/// puts the player at (16.5, 16.5) on grass, a tree at cell (14, 17) and long grass at (15, 18).
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// Path prefix of an inventory slot; the slot index is appended to it.
    /// </summary>
    const string Inv = "Canvas/InventoryPanel/Inventory Slots/Slot ";
    /// <summary>
    /// An opened chest shows as a clone of the container panel under ContainerPanelParent.
    /// </summary>
    const string Chest = "Canvas/ContainerPanelParent/ContainerPanel(Clone)";

    static Session World()
    {
        var s = new Session();
        s.StartWorld("p", 1234);
        return s;
    }

    static void Give(Session s, string item, int n) { s.Command("give." + item + "." + n); }

    static Vector3 Player { get { return GameObject.Find("Player").transform.position; } }
    /// <summary>
    /// Container indices 0 to 19 are the inventory; 20 and 21 are the helmet and chestplate slots,
    /// as the equipment tests show.
    /// </summary>
    static InventorySlot Slot(int i) { return GameAssets.Inventory.Container[i]; }
    static Tilemap Layer(int n) { return GameObject.Find("Grid/Layer" + n).GetComponent<Tilemap>(); }
    static string TileAt(int layer, int x, int y) { return Session.TileAt("Layer" + layer, x, y); }
    /// <summary>
    /// Counts the items of one name lying on the ground, found as GroundItemScript children of
    /// Entity Parent.
    /// </summary>
    static int Ground(string item)
    {
        int n = 0;
        foreach (Transform t in GameObject.Find("Entity Parent").transform)
        {
            var g = t.GetComponent<GroundItemScript>();
            if (g != null && g.item.name == item) n++;
        }
        return n;
    }
    /// <summary>
    /// Paints row y from x0 to x1 inclusive, to set the ground under or in front of the player.
    /// </summary>
    static void Paint(int layer, string tile, int x0, int x1, int y)
    {
        for (int x = x0; x <= x1; x++) Layer(layer).SetTile(new Vector3Int(x, y, 0), GameAssets.Tile(tile));
    }

    [Fact]
    public void WasdMoveAtTheTileSpeedSwimHalveWithTheShieldAndTheCameraFollows()
    {
        using (var s = World())
        {
            float x = Player.x;
            // 25 frames of D on grass move the player 2.5, or 0.1 per frame. After 60 frames the
            // camera has caught up with the player's x.
            s.Do("key D 25", "wait 60");
            Assert.Equal(x + 2.5f, Player.x, 3);
            Assert.Equal(Player.x, Camera.main.transform.position.x, 1);
            // 10 frames of W move the player from 16.5 to 17.5, onto row 17, which is painted
            // next.
            s.Do("key W 10");
            Assert.Equal(17.5f, Player.y, 3);
            Paint(1, "path", 10, 30, 17);
            // On path, 10 frames of A cover 1.5 (from x + 2.5 to x + 1), which is 0.15 per frame,
            // faster than on grass.
            s.Do("wait 1", "key A 10");
            Assert.Equal(x + 1f, Player.x, 3);
            Paint(1, "water", 10, 30, 17);
            // On water the same 10 frames cover 0.5, half the grass speed, and the swimming sprite
            // is shown.
            s.Do("wait 1", "key A 10");
            Assert.Equal(x + 0.5f, Player.x, 3);
            Assert.Equal("playerSwimming", GameObject.Find("Player").GetComponent<SpriteRenderer>().sprite.name);
            Paint(1, "grass", 10, 30, 17);
            Give(s, "woodenShield", 1);
            // The shield is moved from slot 0 onto the shield slot, with the inventory opened
            // before and closed after.
            s.Do("key E", "ui " + Inv + "0", "ui Canvas/InventoryPanel/Equipment Slots/Shield Slot", "key E");
            // Holding Shift with the shield worn covers 0.5 in 10 frames, half the grass speed,
            // and the normal sprite is back now that the ground is grass.
            s.Do("key LeftShift+D 10");
            Assert.Equal(x + 1f, Player.x, 3);
            Assert.Equal("player", GameObject.Find("Player").GetComponent<SpriteRenderer>().sprite.name);
            s.Do("key W+D 10");
            // W and D together move along the diagonal at full speed, so x gains 1 × √0.5, about
            // 0.707, in 10 frames.
            Assert.Equal(x + 1f + Mathf.Sqrt(0.5f), Player.x, 3);
        }
    }

    [Fact]
    public void HoldingTheLeftButtonBreaksTheTileWithTheToolFasterAndDropsItsItems()
    {
        using (var s = World())
        {
            Give(s, "axe", 1);
            // The mouse reaches the cell on the frame the button goes down: still one routine.
            s.Do("mouse 10.5 17.5", "click 0 45");
            // 45 frames of holding are not enough to fell the tree.
            Assert.Equal("tree", TileAt(2, 14, 17));
            // 51 more frames break it. The tree leaves Layer2, the grass below stays on Layer1,
            // two or three wood drop, and the axe goes from 60 to 59 durability.
            s.Do("click 0 51");
            Assert.Null(TileAt(2, 14, 17));
            Assert.Equal("grass", TileAt(1, 14, 17));
            Assert.InRange(Ground("wood"), 2, 3);
            Assert.Equal(59, Slot(0).durability);
        }
    }

    [Fact]
    public void GroundItemsFlyIntoTheInventoryButStayWhileItIsFull()
    {
        using (var s = World())
        {
            // Twenty axes fill slots 0 to 19, so the wood from the tree has nowhere to go.
            Give(s, "axe", 20);
            // Walking left for 20 frames brings the player to the dropped wood, which stays on the
            // ground while no slot is free.
            s.Do("mouse 14.5 17.5", "wait 1", "click 0 51", "key A 20", "wait 20");
            int wood = Ground("wood");
            Assert.True(wood >= 2);
            Assert.Equal(0, GameAssets.Inventory.GetAmount(GameAssets.Item("wood")));
            // Q drops the axe from the selected slot and frees it, and within 30 frames all the
            // wood on the ground is collected.
            s.Do("mouse 20 20", "wait 1", "key Q", "wait 30");
            Assert.Equal(0, Ground("wood"));
            Assert.Equal(wood, GameAssets.Inventory.GetAmount(GameAssets.Item("wood")));
            Assert.Equal(1, Ground("axe"));
            // The dropped axe keeps its durability, 59 after felling the tree.
            Assert.Equal(59, GameObject.Find("Entity Parent/GroundItem(Clone)").GetComponent<GroundItemScript>().durability);
        }
    }

    [Fact]
    public void RightButtonPlacesTheTileInHandAndAShovelMakesAPath()
    {
        using (var s = World())
        {
            Give(s, "planks", 3);
            // The right button places the held planks on Layer2 at the cell under the mouse and
            // uses one from the stack of 3.
            s.Do("mouse 17.5 16.5", "wait 1", "click 1");
            Assert.Equal("planks", TileAt(2, 17, 16));
            Assert.Equal(2, Slot(0).amount);
            Give(s, "shovel", 1);
            // With the shovel (slot 1, key 2), the right button turns the grass at (16, 15) into
            // path on Layer1 instead, costing one durability.
            s.Do("key 2", "mouse 16.5 15.5", "wait 1", "click 1");
            Assert.Equal("path", TileAt(1, 16, 15));
            Assert.Equal(59, Slot(1).durability);
        }
    }

    [Fact]
    public void OneRightClickPlacesOnceAndHoldingPlacesOnceOnEachCellEntered()
    {
        using (var s = World())
        {
            Give(s, "longGrass", 5);
            // A single click places a single tile, using one from the stack of 5.
            s.Do("mouse 17.5 16.5", "click 1");
            Assert.Equal("longGrass", TileAt(2, 17, 16));
            Assert.Equal(4, Slot(0).amount);
            // Dragging with the right button to the next cell over 3 frames uses two more, leaving
            // 2 in the stack.
            s.Do("drag 1 18.5 16.5 3");
            Assert.Equal("longGrass", TileAt(2, 18, 16));
            Assert.Equal(2, Slot(0).amount);
        }
    }

    [Fact]
    public void InventoryOpensWithESelectsTheHotbarSlotAndMovesItems()
    {
        using (var s = World())
        {
            Give(s, "wood", 5);
            Give(s, "stone", 3);
            // Key 2 selects slot 1 (stone). The hotbar lists slots starting from the selected one,
            // so stone is in hotbar slot 0, and wood, in slot 0, shows in hotbar slot 4.
            s.Do("key 2");
            var hotbar = s.Screen("Canvas/Hotbar");
            Assert.Contains("Hotbar Slot 0/Image [stone]", hotbar);
            Assert.Contains("Hotbar Slot 4/Image [wood]", hotbar);
            Assert.Equal("stone", GameObject.Find("Player/Hand").GetComponent<SpriteRenderer>().sprite.name);
            s.Do("scroll 1");
            Assert.Contains("Slot Index: <3>", s.Screen());
            s.Do("scroll -1", "scroll -1", "key E");
            Assert.Contains("Hotbar Slot 0/Image [wood]", s.Screen("Canvas/Hotbar"));
            // Clicking slot 0 and then slot 1 picks up the wood and swaps it with the stone.
            s.Do("ui " + Inv + "0", "ui " + Inv + "1");
            Assert.Equal("stone", Slot(0).item.name);
            // Right-clicking slot 1 and then empty slot 7 moves a single wood there and leaves 4.
            s.Do("uiright " + Inv + "1", "uiright " + Inv + "7");
            Assert.Equal(4, Slot(1).amount);
            Assert.Contains("Slot 7/Image [wood]", s.Screen("Canvas/InventoryPanel"));
            // Left-clicking puts that wood back on the stack of 4, which makes 5 and empties slot
            // 7.
            s.Do("ui " + Inv + "7", "ui " + Inv + "1");
            Assert.Equal(5, Slot(1).amount);
            Assert.Null(Slot(7).item);
            Assert.Contains("Slot 1/Text: 5", s.Screen("Canvas/InventoryPanel"));
            s.Do("key E");
            Assert.Null(GameObject.Find("Canvas/InventoryPanel"));
            // Q drops one item from the selected slot 0, not the whole stack: the stone goes from
            // 3 to 2, and one lies on the ground.
            s.Do("mouse 20 20", "wait 1", "key Q");
            Assert.Equal(2, Slot(0).amount);
            Assert.Equal(1, Ground("stone"));
        }
    }

    [Fact]
    public void HoveringASlotShowsItsTooltipAndTheMiddleButtonItsInfo()
    {
        using (var s = World())
        {
            Give(s, "planks", 2);
            s.Do("key E", "hover " + Inv + "0");
            Assert.Contains("Text: planks", s.Screen("Canvas/Mouse Sprite"));
            // The middle button opens the info panel for the hovered item, and a second press
            // closes it.
            s.Do("click 2");
            var info = s.Screen("Canvas/Item Of Interest Panel");
            Assert.Contains("Title: planks", info);
            Assert.Contains("- Description: Wooden planks for building.", info);
            Assert.Contains("- Items given when collected: planks (1)", info);
            Assert.Contains("- Tool used to collect: Axe", info);
            Assert.Contains("- Used to craft: stick, craftingTable", info);
            s.Do("click 2");
            Assert.Null(GameObject.Find("Canvas/Item Of Interest Panel"));
            s.Do("leave " + Inv + "0");
            Assert.DoesNotContain("planks", s.Screen("Canvas/Mouse Sprite"));
        }
    }

    [Fact]
    public void CraftingListsCraftableRecipesFirstAndCraftsTheSelectedOne()
    {
        using (var s = World())
        {
            Give(s, "stick", 1);
            Give(s, "coal", 1);
            // With one stick and one coal, crafting lists five recipes, with the craftable torch
            // first.
            s.Do("key E", "ui Canvas/InventoryPanel/CraftingPanelButton/OpenCrafting");
            var grid = GameObject.Find("Canvas/InventoryPanel/CraftingPanel/Recipe Grid").transform;
            Assert.Equal(5, grid.childCount);
            Assert.Equal("torch", grid.GetChild(0).GetComponent<CraftButtonScript>().recipe.name);
            s.Do("ui Canvas/InventoryPanel/CraftingPanel/Recipe Grid/CraftingSlot(Clone)");
            Assert.Contains("Craft Button/Text: Craft Item", s.Screen("Canvas/InventoryPanel/CraftingPanel"));
            // Crafting the torch uses up the coal and gives 4 torches. With the ingredients gone,
            // the button reads Items Required and a second press adds nothing.
            s.Do("ui Canvas/InventoryPanel/CraftingPanel/Craft Button");
            Assert.Equal(4, GameAssets.Inventory.GetAmount(GameAssets.Item("torch")));
            Assert.Equal(0, GameAssets.Inventory.GetAmount(GameAssets.Item("coal")));
            Assert.Contains("Craft Button/Text: Items Required", s.Screen("Canvas/InventoryPanel/CraftingPanel"));
            s.Do("ui Canvas/InventoryPanel/CraftingPanel/Craft Button");
            Assert.Equal(4, GameAssets.Inventory.GetAmount(GameAssets.Item("torch")));
        }
    }

    [Fact]
    public void AChestKeepsWhatIsMovedIntoItAndDropsItWhenBroken()
    {
        using (var s = World())
        {
            Give(s, "chest", 1);
            Give(s, "wood", 5);
            // The first right click places the chest at (18, 18), and the second opens its panel.
            s.Do("mouse 18.5 18.5", "wait 1", "click 1", "click 1");
            Assert.NotNull(GameObject.Find(Chest));
            // Moving the 5 wood from slot 1 into the first storage slot writes the container file
            // at once. It has one line per slot, the item's index in itemList and then the amount,
            // with -1,0 for an empty slot.
            s.Do("ui " + Inv + "1", "ui " + Chest + "/Slots/StorageSlot(Clone)");
            var file = s.SaveFile("p", "overworld", "Containers", "(18, 18, 0)");
            int wood = Camera.main.GetComponent<SaveFileManager>().itemList.IndexOf(GameAssets.Item("wood"));
            Assert.StartsWith(wood + ",5\n-1,0\n", File.ReadAllText(file));
            // Closing the panel, pressing Escape and right-clicking again reopens the chest, which
            // still shows 5.
            s.Do("ui " + Chest + "/Close Button", "key Escape", "click 1");
            Assert.Contains("StorageSlot(Clone)/Text: 5", s.Screen(Chest));
            // A right click takes one wood back into slot 1, and the file is rewritten with 4.
            s.Do("uiright " + Chest + "/Slots/StorageSlot(Clone)", "uiright " + Inv + "1");
            Assert.Equal(1, Slot(1).amount);
            Assert.StartsWith(wood + ",4\n", File.ReadAllText(file));
            s.Do("key Escape");
            Give(s, "axe", 1);
            // Breaking the chest drops its 4 wood and the chest item and deletes its container
            // file.
            s.Do("click 0 30", "wait 5");
            Assert.Equal(4, Ground("wood"));
            Assert.Equal(1, Ground("chest"));
            Assert.False(File.Exists(file));
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void AChestNeverOpenedBreaksOnceLikeAnyTile()
    {
        using (var s = World())
        {
            Give(s, "chest", 1);
            Give(s, "axe", 1);
            // This chest is never opened, so it has no container file. The axe breaks it like any
            // tile, and one chest exists in total, either on the ground or already picked up.
            s.Do("mouse 18.5 18.5", "wait 1", "click 1", "key 2", "click 0 60", "wait 5");
            Assert.Null(TileAt(2, 18, 18));
            Assert.Equal(1, Ground("chest") + GameAssets.Inventory.GetAmount(GameAssets.Item("chest")));
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void WornArmourChangesTheStatsAndTheSpritesUntilTakenOff()
    {
        using (var s = World())
        {
            Give(s, "ironChestplate", 1);
            // Putting on the chestplate raises Protection from 100 to 120 and lowers Mobility to
            // 90. Values above 100 show in blue and values below in red.
            s.Do("key E", "ui " + Inv + "0", "ui Canvas/InventoryPanel/Equipment Slots/Chestplate Slot");
            var stats = s.Screen("Canvas/Stats Panel");
            Assert.Contains("Protection:<color=blue>120</color>", stats);
            Assert.Contains("Mobility:<color=red>90</color>", stats);
            Assert.Equal("ironChestplate_wearing", GameObject.Find("Player/Chestplate").GetComponent<SpriteRenderer>().sprite.name);
            // Taking it off into slot 3 brings Protection back to 100 in black and clears the
            // wearing sprite.
            s.Do("ui Canvas/InventoryPanel/Equipment Slots/Chestplate Slot", "ui " + Inv + "3");
            Assert.Contains("Protection:<color=black>100</color>", s.Screen("Canvas/Stats Panel"));
            Assert.Null(GameObject.Find("Player/Chestplate").GetComponent<SpriteRenderer>().sprite);
        }
    }

    [Fact]
    public void ALightEmittingTileInHandTurnsTheSpotlightOn()
    {
        using (var s = World())
        {
            Give(s, "torch", 1);
            Give(s, "wood", 1);
            // The torch in slot 0 is held from the start, so the spotlight is on; selecting the
            // wood turns it off.
            var light = GameObject.Find("Player/Spotlight").GetComponent<Light2D>();
            Assert.True(light.enabled);
            s.Do("key 2");
            Assert.False(light.enabled);
        }
    }

    [Fact]
    public void MiningNeedsTheRightToolAndLevelAndTheLastUseOfAToolRemovesIt()
    {
        using (var s = World())
        {
            Paint(2, "rock", 17, 17, 16);
            Paint(2, "ironOre", 16, 16, 17);
            Give(s, "axe", 1);
            Give(s, "woodenPickaxe", 1);
            Give(s, "stonePickaxe", 1);
            // Key 4 selects empty slot 3, and 95 frames with no tool leave the tree standing.
            s.Do("key 4", "mouse 14.5 17.5", "wait 1", "click 0 95");
            Assert.Equal("tree", TileAt(2, 14, 17));
            // The axe cannot break rock even in 200 frames.
            s.Do("key 1", "mouse 17.5 16.5", "wait 1", "click 0 200");
            Assert.Equal("rock", TileAt(2, 17, 16));
            // The wooden pickaxe cannot break iron ore in 200 frames either.
            s.Do("key 2", "mouse 16.5 17.5", "wait 1", "click 0 200");
            Assert.Equal("ironOre", TileAt(2, 16, 17));
            // The stone pickaxe's durability is set to 1, so its next break is its last use.
            Slot(2).durability = 1;
            // Breaking the ore removes the pickaxe, and the ore that drops is picked up into the
            // freed slot 2.
            s.Do("key 3", "click 0 40", "wait 60");
            Assert.Null(TileAt(2, 16, 17));
            Assert.Equal("ironOre", Slot(2).item.name);
            // Failed attempts cost no durability: the axe keeps 60 and the wooden pickaxe 50.
            Assert.Equal(60, Slot(0).durability);
            Assert.Equal(50, Slot(1).durability);
        }
    }

    [Fact]
    public void PlacingRespectsWhatATileMustBePlacedOnAndWhatMayBeOverwritten()
    {
        using (var s = World())
        {
            Give(s, "planks", 3);
            Give(s, "seeds", 2);
            Give(s, "hoe", 1);
            // Planks are refused on the tree but overwrite the long grass at (15, 18), so only one
            // is used.
            s.Do("mouse 14.5 17.5", "wait 1", "click 1", "mouse 15.5 18.5", "wait 1", "click 1");
            Assert.Equal("tree", TileAt(2, 14, 17));
            Assert.Equal("planks", TileAt(2, 15, 18));
            Assert.Equal(2, Slot(0).amount);
            // Seeds are refused on plain grass.
            s.Do("key 2", "mouse 16.5 17.5", "wait 1", "click 1");
            Assert.Null(TileAt(2, 16, 17));
            // The hoe (key 3) turns the grass into farmland on Layer1 for one durability, and the
            // seeds then plant as crop0 on Layer2.
            s.Do("key 3", "click 1", "key 2", "click 1");
            Assert.Equal("farmland", TileAt(1, 16, 17));
            Assert.Equal("crop0", TileAt(2, 16, 17));
            Assert.Equal(1, Slot(1).amount);
            Assert.Equal(59, Slot(2).durability);
        }
    }

    [Fact]
    public void SlotClicksSwapOtherItemsFillStacksAndKeepEquipmentToItsType()
    {
        using (var s = World())
        {
            // 100 wood fills slot 0 with 64 and slot 1 with 36, so the stone lands in slot 2 and
            // the helmet in slot 3.
            Give(s, "wood", 100);
            Give(s, "stone", 1);
            Give(s, "ironHelmet", 1);
            // Right-clicking the stone and then a different item swaps them: the stone goes into
            // slot 1 and the 36 wood into slot 2.
            s.Do("key E", "uiright " + Inv + "2", "uiright " + Inv + "1");
            Assert.Equal("stone", Slot(1).item.name);
            Assert.Equal(36, Slot(2).amount);
            // Dropping 64 wood onto the 36 fills that stack to 64, the stack limit, and 36 stay
            // behind in slot 0.
            s.Do("ui " + Inv + "0", "ui " + Inv + "2");
            Assert.Equal(36, Slot(0).amount);
            Assert.Equal(64, Slot(2).amount);
            const string eq = "ui Canvas/InventoryPanel/Equipment Slots/";
            // The helmet slot refuses wood, so slot 20 stays empty, and the chestplate slot
            // refuses the helmet, while the helmet slot takes it.
            s.Do("ui " + Inv + "2", eq + "Helmet Slot", "ui " + Inv + "2");
            Assert.Null(Slot(20).item);
            s.Do("ui " + Inv + "3", eq + "Chestplate Slot", "ui " + Inv + "3");
            Assert.Null(Slot(21).item);
            s.Do("ui " + Inv + "3", eq + "Helmet Slot");
            Assert.Equal("ironHelmet", Slot(20).item.name);
            // After these clicks the helmet is still in slot 20 and the wood in slot 0, so wood
            // never enters the helmet slot.
            s.Do(eq + "Helmet Slot", "ui " + Inv + "0", eq + "Helmet Slot");
            Assert.Equal("ironHelmet", Slot(20).item.name);
            Assert.Equal("wood", Slot(0).item.name);
        }
    }

    [Fact]
    public void ItemInfoShowsToolAndEquipmentStatsAndFallsBackOnTheTileUnderTheMouse()
    {
        using (var s = World())
        {
            Give(s, "axe", 1);
            Give(s, "ironChestplate", 1);
            s.Do("key E", "hover " + Inv + "0", "click 2");
            var info = s.Screen("Canvas/Item Of Interest Panel");
            // Tools list their maximum durability and speed; equipment lists its stat changes,
            // coloured as in the stats panel.
            Assert.Contains("- Maximum durability: 60", info);
            Assert.Contains("- Chopping Speed: 2", info);
            s.Do("click 2", "leave " + Inv + "0", "hover " + Inv + "1", "click 2");
            info = s.Screen("Canvas/Item Of Interest Panel");
            Assert.Contains("- Protection: <color=blue>+20</color>", info);
            Assert.Contains("- Mobility: <color=red>-10</color>", info);
            // With the inventory closed and nothing hovered, the middle button describes the tile
            // under the mouse, here the tree.
            s.Do("click 2", "leave " + Inv + "1", "key E", "mouse 14.5 17.5", "wait 1", "click 2");
            Assert.Contains("Title: tree", s.Screen("Canvas/Item Of Interest Panel"));
        }
    }

    [Fact]
    public void ACraftingTableAndAFurnaceOpenTheirRecipeTypes()
    {
        using (var s = World())
        {
            Give(s, "craftingTable", 1);
            Give(s, "furnace", 1);
            Give(s, "ironOre", 2);
            Give(s, "coal", 2);
            // Placing the crafting table and right-clicking it opens crafting with 22 recipes, and
            // the table's recipe type shows on the panel button.
            s.Do("mouse 17.5 16.5", "wait 1", "click 1", "click 1");
            var grid = GameObject.Find("Canvas/InventoryPanel/CraftingPanel/Recipe Grid").transform;
            Assert.Equal(22, grid.childCount);
            Assert.Contains("CraftingPanelButton [recipeTypeCraftingTable]", s.Screen("Canvas/InventoryPanel"));
            // The furnace, in slot 1, opens a grid of two recipes with iron ingot first.
            s.Do("key E", "key 2", "mouse 16.5 17.5", "wait 1", "click 1", "click 1");
            grid = GameObject.Find("Canvas/InventoryPanel/CraftingPanel/Recipe Grid").transform;
            Assert.Equal(2, grid.childCount);
            Assert.Equal("ironIngot", grid.GetChild(0).GetComponent<CraftButtonScript>().recipe.name);

            // Reopened by hand, the furnace's selected recipe is gone.
            s.Do("ui Canvas/InventoryPanel/CraftingPanel/Recipe Grid/CraftingSlot(Clone)", "ui Canvas/InventoryPanel/CraftingPanel/Craft Button",
                "key E", "key E", "ui Canvas/InventoryPanel/CraftingPanelButton/OpenCrafting", "ui Canvas/InventoryPanel/CraftingPanel/Craft Button");
            Assert.Equal(1, GameAssets.Inventory.GetAmount(GameAssets.Item("ironIngot")));
        }
    }
}
