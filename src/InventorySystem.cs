/*
 * Runs the player's inventory screen, hotbar, crafting list, item info panel and container windows
 * by reading slots of InventoryObject assets and redrawing the UI from them. Awake hooks the
 * handlers to GameEvents and loads every recipe, and most later work comes in through those
 * events. SwapSlot carries out a two-click move, merge or swap between any two inventories.
 * UpdateInventoryDisplay is the main redraw: it refreshes the player slots, then calls
 * UpdateCraftingDisplay, UpdateHotbar, the CombatSystem equipment update and the tooltip refresh,
 * in that order. A non-player inventory is redrawn instead by closing and reopening its container
 * tile. The crafting methods share selectedRecipe, selectedRecipeType and shownRecipes, and Update
 * keeps the cursor sprite on the mouse and handles hotbar keys, scrolling and dropping with Q.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using System.Linq;

/// <summary>
/// Update and UpdateInventoryDisplay fetch BuildSystem and CombatSystem with GetComponent, so both
/// must sit on the same object as this component; the GameObject references below must be assigned
/// before the methods that use them run.
/// </summary>
public class InventorySystem : MonoBehaviour
{
    /// <summary>
    /// The player's inventory; its Container is indexed directly by UI slot position, by hotbar
    /// slots 0 to 4 and by the rank read from each equipment hotbar object.
    /// </summary>
    public InventoryObject inventory;
    /// <summary>
    /// Matched by index to inventory.Container: entry i shows Container[i], so this list must not
    /// be longer than the container.
    /// </summary>
    public List<GameObject> inventorySlotsUI;
    /// <summary>
    /// Recomputed by UpdateHotbar and ends equal to inventory.hotbarSlotSelected; Update uses it to
    /// pick the slot that Q drops from.
    /// </summary>
    public int selectedSlotIndex;
    /// <summary>
    /// Cursor-following object: its first Image child shows the picked-up item, its first Text
    /// child shows the amount or durability bar, and its third child (index 2) is the tooltip box.
    /// </summary>
    public GameObject mouseSprite;

    [Header("crafting")]
    public RecipeObject selectedRecipe;
    public GameObject craftingSlot;
    public GameObject storageSlot;
    public GameObject ingredientSlot;
    public GameObject ingredientsPanel;
    public GameObject recipeGrid;
    /// <summary>
    /// Recipes currently craftable for the selected type; it is kept between UpdateCraftingDisplay
    /// calls, so recipes already listed keep their order and newly craftable ones are appended at
    /// the end.
    /// </summary>
    public List<RecipeObject> shownRecipes;
    public Sprite arrow;
    public GameObject selectedRecipeSlot;
    public GameObject craftButton;
    public GameObject selectedRecipePanel;
    /// <summary>
    /// Awake adds every RecipeObject from the Resources "Recipes" folder after any entries already
    /// here; both the crafting grid and the "Used to craft" text search this list.
    /// </summary>
    public List<RecipeObject> recipeList;
    public RecipeType selectedRecipeType;
    /// <summary>
    /// Copied into recipeIconDictionary in Awake. UpdateCraftingDisplay indexes that dictionary
    /// directly, so it needs one entry for each RecipeType it is given, including None, or the
    /// lookup throws.
    /// </summary>
    public List<RecipeTypeIcon> recipeIconDictionaryList;
    public Dictionary<RecipeType, Sprite> recipeIconDictionary = new Dictionary<RecipeType, Sprite>();
    public GameObject infoPanel;

    public GameObject containerPanelPrefab;

    [Header("hotbar")]
    public GameObject hand;
    public Text slotIndexText;
    public GameObject equipmentHotbar;

    /// <summary>
    /// Pending clicks of a swap: empty while nothing is held, one entry while an item rides the
    /// cursor, and two only briefly while SwapSlot resolves the pair before clearing it.
    /// </summary>
    public List<SwapSlotData> swapSlotList = new List<SwapSlotData>();

    /// <summary>
    /// GameEvents.current must already exist when this runs, since every subscription goes through
    /// it.
    /// </summary>
    public void Awake()
    {
        GameEvents.current.onCloseAllMenus += CloseAllMenus;
        GameEvents.current.onDisplayItemInfoPanel += DisplayItemInfoPanel;
        GameEvents.current.onToolTip += ToolTip;
        GameEvents.current.onUpdateInventoryDisplay += UpdateInventoryDisplay;
        GameEvents.current.onSetSelectedRecipe += SetSelectedRecipe;
        GameEvents.current.onSwapSlot += SwapSlot;
        GameEvents.current.onOpenCraftingInterface += OpenCraftingInterface;
        // LoadAll returns an empty array when the folder holds no recipes, and recipeList then
        // stays as it was set beforehand.
        RecipeObject[] recipes = Resources.LoadAll<RecipeObject>("Recipes");
        for (int i = 0; i < recipes.Length; i++)
        {
            recipeList.Add(recipes[i]);
        }
        // Dictionary.Add throws on a repeated key, so two entries with the same type stop Awake
        // here.
        foreach(RecipeTypeIcon typeIcon in recipeIconDictionaryList)
        {
            recipeIconDictionary.Add(typeIcon.type, typeIcon.icon);
        }
    }

    /// <summary>
    /// Selecting a slot only records it and never moves data, so clearing the list and the cursor
    /// is enough to cancel a half-finished swap with every item left where it was.
    /// </summary>
    private void CloseAllMenus()
    {
        swapSlotList.Clear();
        mouseSprite.GetComponentInChildren<Image>().color = Color.clear;
        mouseSprite.GetComponentInChildren<Text>().text = "";
    }

    /// <summary>
    /// Fills the info panel for one item: title and icon first, then a body built section by
    /// section from the item's type, then a list of recipe products that use the item. Each section
    /// starts with "- " and sections are separated by blank lines.
    /// </summary>
    public void DisplayItemInfoPanel(ItemObject item)
    {
        infoPanel.SetActive(true);
        infoPanel.transform.Find("Title").GetComponent<Text>().text = item.name;
        infoPanel.transform.Find("Icon Panel/Icon").GetComponent<Image>().sprite = item.icon;
        string text = "";
        // An empty description adds nothing, so for a tool the durability line then comes first.
        if (item.description != "") text += "- Description: " + item.description + "\n\n";

        // The ItemType tag decides which subclass the item is cast to here and in the sections
        // below; a tag that does not match the object's class makes the cast throw.
        if (item.type == ItemType.Tool)
        {
            ToolObject tool = (ToolObject) item;
            text += "- Maximum durability: " + tool.durability;

            if(tool.toolType == ToolType.Pickaxe)
            {
                text += "\n\n- Used to collect hard tiles such as stone, bricks and ores";
                text += "\n\n- Mining Speed: " + tool.miningSpeedModifier;
                text += "\n\n- Mining Level: " + tool.miningLevel;
            }
            // Axes and weapons share the damage and cooldown lines, and only axes add the chopping
            // lines first. Example: a weapon with damage 5 and cooldown 0.5 adds a blue "+5"
            // damage line and "- Attack Cooldown: 0.5s".
            if(tool.toolType == ToolType.Axe || tool.toolType == ToolType.Weapon)
            {
                if(tool.toolType == ToolType.Axe)
                {
                    text += "\n\n- Used to collect trees and wooden tiles";
                    text += "\n\n- Chopping Speed: " + tool.miningSpeedModifier;
                }
                text += "\n\n- Attack Damage: <color=blue>+" + tool.attackDamage + "</color>";
                text += "\n\n- Attack Cooldown: " + tool.attackCooldown + "s";
            }
            if(tool.toolType == ToolType.Hoe)
            {
                text += "\n\n- Right Click: Used to create farmland for planting seeds";
            }
            else if(tool.toolType == ToolType.Shovel)
            {
                text += "\n\n- Left Click: Used to collect dirt, sand, clay and similar tiles";
                text += "\n\n- Right Click: Used to create paths";
            }

            // Lists the names of the tiles this tool can change, separated by commas with none
            // after the last.
            if(tool.tilesCanBeChanged.Count > 0)
            {
                text += "\n\n- Can be used on: ";
                for (int i = 0; i < tool.tilesCanBeChanged.Count; i++)
                {
                    text += tool.tilesCanBeChanged[i].name;
                    if(i < tool.tilesCanBeChanged.Count - 1) text+= ", ";
                }
            }
        }
        // Each stat goes through AddStatStyling, so strength 2 shows as a blue "+2", -1 as a red
        // "-1" and 0 as plain "0".
        if(item.type == ItemType.Equipment)
        {
            EquipmentObject equipment = (EquipmentObject) item;
            text += "- Maximum durability: " + equipment.durability;
            text += "\n\n- Strength: " + AddStatStyling(equipment.strength);
            text += "\n\n- Protection: " + AddStatStyling(equipment.protection);
            text += "\n\n- Mobility: " + AddStatStyling(equipment.mobility);
            text += "\n\n- Stealth: " + AddStatStyling(equipment.stealth);
        }
        
        if (item.type == ItemType.Consumable)
        {
            ConsumableObject consumable = (ConsumableObject) item;
            text += "- Press space whilst holding to consume item";
            if(consumable.healthPoints > 0)
            {
                text += "\n\n- Health Points: <color=blue>+" + consumable.healthPoints + "</color>";
            }
            if(consumable.hungerPoints > 0)
            {
                text += "\n\n- Hunger Points: <color=blue>+" + consumable.hungerPoints + "</color>";
            }
        }
        if (item.type == ItemType.Tile)
        {
            TileObject tile = (TileObject) item;
            // Summarises drops: each itemsToGive entry counts as one possible unit of its item,
            // and only entries with probability exactly 1 count as guaranteed.
            if (tile.itemsToGive.Count > 0)
            {
                text += "- Items given when collected: ";
                List<ItemObject> itemNames = new List<ItemObject>();
                List<int> itemAmounts = new List<int>();
                List<int> guaranteedItemAmounts = new List<int>();
                // Three parallel lists in first-seen order: the item, its total number of entries
                // and how many of those entries are guaranteed.
                for (int i = 0; i < tile.itemsToGive.Count; i++)
                {
                    if (itemNames.Contains(tile.itemsToGive[i].item))
                    {
                        int index = itemNames.IndexOf(tile.itemsToGive[i].item);
                        if (tile.itemsToGive[i].probability == 1)
                        {
                            guaranteedItemAmounts[index] += 1;
                        }
                        itemAmounts[index] += 1;
                    }
                    else
                    {
                        itemNames.Add(tile.itemsToGive[i].item);
                        itemAmounts.Add(1);
                        if (tile.itemsToGive[i].probability == 1)
                        {
                            guaranteedItemAmounts.Add(1);
                        }
                        else
                        {
                            guaranteedItemAmounts.Add(0);
                        }
                    }
                }
                // A fully guaranteed item prints one number, any other item a range from
                // guaranteed to possible. Example: entries stone p=1, stone p=1 and coal p=0.5
                // give "stone (2), coal (0-1)".
                for (int i = 0; i < itemNames.Count; i++)
                {
                    if (guaranteedItemAmounts[i] == itemAmounts[i])
                    {
                        text += itemNames[i].name + " (" + guaranteedItemAmounts[i] + ")";
                    }
                    else
                    {
                        text += itemNames[i].name + " (" + guaranteedItemAmounts[i] + "-" + itemAmounts[i] + ")";
                    }
                    if (i < itemNames.Count - 1)
                        text += ", ";
                }
            }
            // The tool line appears only when the tile names a tool; mustUseTool only changes the
            // wording in brackets.
            if(tile.toolUsed != ToolType.None)
            {
                text += "\n\n- Tool used to collect: " + tile.toolUsed.ToString();
                if(tile.mustUseTool)
                    text += " (must be used)";
                else 
                    text += " (tool is not required but it collects faster)";
                if(tile.miningLevelRequired > 0)
                {
                    string miningLevelText = "(";
                    // Levels 1 to 5 each add a material word; any other positive level leaves only
                    // "( pickaxe or higher)". Example: level 3 gives "- Mining level required: 3
                    // (iron pickaxe or higher)".
                    switch(tile.miningLevelRequired)
                    {
                        case 1:
                            miningLevelText += "wooden";
                            break;
                        case 2:
                            miningLevelText += "stone";
                            break;
                        case 3:
                            miningLevelText += "iron";
                            break;
                        case 4:
                            miningLevelText += "bronze";
                            break;
                        case 5:
                            miningLevelText += "steel";
                            break;
                    }
                    miningLevelText += " pickaxe or higher)";
                    text += "\n\n- Mining level required: " + tile.miningLevelRequired + " " + miningLevelText;
                }
            }  
        }

        // Collects every product of every recipe that lists this item as an ingredient. A recipe
        // that names the item in two ingredient entries adds its products twice, and products from
        // different recipes can repeat names.
        List<ItemObject> recipeResults = new List<ItemObject>();

        for (int i = 0; i < recipeList.Count; i++)
        {
            for (int j = 0; j < recipeList[i].ingredients.Count; j++)
            {
                if(recipeList[i].ingredients[j].item == item)
                    for (int k = 0; k < recipeList[i].products.Count; k++)
                    {
                        recipeResults.Add(recipeList[i].products[k].item);
                    }
            }
        }
        // Material items have no type section above, so only other types get a blank-line
        // separator here, even when no craft list follows.
        if (item.type != ItemType.Material) text += "\n\n";
        if(recipeResults.Count > 0)
        {
            text += "- Used to craft: ";
            for (int i = 0; i < recipeResults.Count; i++)
            {
                text += recipeResults[i].name;
                if (i < recipeResults.Count - 1) text += ", ";
            }
        }

        // The whole body is written at once into the Text found on or under "Description
        // Panel/Description".
        infoPanel.transform.Find("Description Panel/Description").GetComponentInChildren<Text>().text = text;

        // Local helper for the equipment section: zero stays plain, a positive value gets "+" and
        // a blue tag, and a negative value keeps its own minus sign in red.
        string AddStatStyling(int num)
        {
            if (num == 0) return num.ToString();
            if (num > 0) return "<color=blue>+" + num + "</color>";
            return "<color=red>" + num + "</color>";
        }
    }

    /// <summary>
    /// Shows tooltip text in the cursor's third child; an empty string hides the box by making its
    /// background clear.
    /// </summary>
    public void ToolTip(string toolTip)
    {
        mouseSprite.transform.GetChild(2).GetComponentInChildren<Text>().text = toolTip;
        // The canvas is updated and the layout group is switched off and on so that the group lays
        // out again around the new text instead of keeping its previous size.
        Canvas.ForceUpdateCanvases();
        mouseSprite.transform.GetChild(2).GetComponentInChildren<Text>().transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
        mouseSprite.transform.GetChild(2).GetComponentInChildren<Text>().transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
        if (toolTip == "")
        {
            mouseSprite.transform.GetChild(2).GetComponent<Image>().color = Color.clear;
        }
        else
        {
            // A non-empty tip gets a grey background at 80% opacity.
            mouseSprite.transform.GetChild(2).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
        }
    }

    /// <summary>
    /// Closing and opening both reset the crafting view to type None with no recipe selected, so
    /// the panel shows no selection and the None icon from recipeIconDictionary.
    /// </summary>
    public void CloseInventory()
    {
        selectedRecipeType = RecipeType.None;
        selectedRecipe = null;
        UpdateCraftingDisplay(selectedRecipeType);
    }
    public void OpenInventory()
    {
        selectedRecipe = null;
        selectedRecipeType = RecipeType.None;
        UpdateCraftingDisplay(selectedRecipeType);
    }
    /// <summary>
    /// Opens the inventory menu at a crafting station: it marks the inventory as the open menu,
    /// pauses gameplay and input, presses the scene's open or close crafting button found by
    /// hierarchy path, then switches the crafting list to the station's type and redraws. Both
    /// button objects must exist at those paths, or Find returns null and the call throws.
    /// </summary>
    public void OpenCraftingInterface(RecipeType type, bool open)
    {
        GameEvents.current.menuOpen = "inventory";
        GameEvents.current.inventoryPanel.SetActive(true);
        GameEvents.current.pauseGame = true;
        GameEvents.current.SetPauseInput(true);
        if(open) 
            GameObject.Find("Canvas/InventoryPanel/CraftingPanelButton/OpenCrafting").GetComponent<Button>().onClick.Invoke();
        else 
            GameObject.Find("Canvas/InventoryPanel/CraftingPanelButton/CloseCrafting").GetComponent<Button>().onClick.Invoke();
        // UpdateInventoryDisplay below also calls UpdateCraftingDisplay with selectedRecipeType,
        // so the field must hold the new type before that call.
        selectedRecipeType = type;
        UpdateCraftingDisplay(type);
        UpdateInventoryDisplay(inventory);
    }

    /// <summary>
    /// Handles one click of a two-click move. The first click only records the slot and shows its
    /// item on the cursor. The second resolves the pair as a right-click single-unit drop, a stack
    /// merge or a full swap between the two slots, which may be in different inventories. A click
    /// that would put the wrong item into an equipment slot is ignored, and the held selection
    /// stays.
    /// </summary>
    public void SwapSlot(SwapSlotData data)
    {
        // selecting a slot
        if (swapSlotList.Count == 0 && data.inventory.Container[data.slotIndex].item == null) return;
        // When the target is an equipment slot, the held item must be Equipment of that slot's
        // equipmentType; otherwise the click is ignored.
        if (swapSlotList.Count == 1 && data.isEquipmentSlot)
        {
            if (swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item != null)
            {
                if (swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item.type != ItemType.Equipment || ((EquipmentObject)swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item).equipmentType != data.equipmentType) return;
            }
        }
        // When the source was an equipment slot, a swap would move the target's item into it, so
        // that item must be empty or Equipment of the matching type.
        if (swapSlotList.Count == 1 && swapSlotList[0].isEquipmentSlot)
        {
            if (data.inventory.Container[data.slotIndex].item != null)
            {
                if (data.inventory.Container[data.slotIndex].item.type != ItemType.Equipment || ((EquipmentObject)data.inventory.Container[data.slotIndex].item).equipmentType != swapSlotList[0].equipmentType) return;
            }
        }
        
        // After this Add the list holds one entry (first click, handled in the final else) or two
        // (resolved now).
        swapSlotList.Add(data);
        // if trying to swap items
        if (swapSlotList.Count == 2)
        {
            ItemObject item1 = swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item;
            ItemObject item2 = swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].item;
            // A tool or equipment in either slot rules out the right-click single-unit drop below.
            bool canNotMerge = false;
            if (item1 != null)
            {
                if (item1.type == ItemType.Tool || item1.type == ItemType.Equipment) canNotMerge = true;
            }
            if (item2 != null)
            {
                if (item2.type == ItemType.Tool || item2.type == ItemType.Equipment) canNotMerge = true;
            }
            if (item2 != null)
            {
                // Right-click drops one item onto the target, so a target holding another item or
                // already at maxStack cannot take it and falls through to the merge or swap branches
                // below.
                if (item2 != item1 || swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].amount + 1 > item2.maxStack)
                    canNotMerge = true;
            }


            // Right-click moves one unit. Into an empty target it places the item with amount 1;
            // onto a matching stack it adds 1; either way the source loses 1 through
            // DecrementAmount. Example: 10 wood onto an empty slot leaves the target at 1 and the
            // source at 9. Clicking the same slot twice moves nothing but still clears the
            // selection.
            if (data.isRightClick == true && !canNotMerge)
            {

                if (swapSlotList[0].inventory != swapSlotList[1].inventory || (swapSlotList[0].inventory == swapSlotList[1].inventory && swapSlotList[0].slotIndex != swapSlotList[1].slotIndex) )
                {
                    if (swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].item == null)
                    {
                        swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].item = swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item;
                        swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].amount = 1;
                        swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].DecrementAmount();
                    }
                    else
                    {
                        swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].DecrementAmount();
                        swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].IncrementAmount();
                    }
                }

                // This clean-up repeats the one at the end of the method because this branch
                // returns early.
                mouseSprite.GetComponentInChildren<Image>().color = Color.clear;
                mouseSprite.GetComponentInChildren<Text>().text = "";
                // Slot types are restored from position: indices 20 and above are equipment slots,
                // and the rest take any item.
                for (int i = 0; i <= 1; i++)
                {
                    if (i == 1 && swapSlotList.Count == 1) break;
                    if (swapSlotList[i].slotIndex >= 20)
                    {
                        swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.equipment;
                    }
                    else
                    {
                        swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.any;
                    }
                }
                // Each touched inventory redraws once; the second is redrawn only when it differs
                // from the first.
                if (swapSlotList[0].inventory != swapSlotList[1].inventory)
                    swapSlotList[1].inventory.UpdateDisplay();
                swapSlotList[0].inventory.UpdateDisplay();
                swapSlotList.Clear();
                return;
            }
            else if (swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex].item == swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].item && swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].amount < swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex].item.maxStack)
            {
                // A left-click on the same item with room in the target merges the stacks: the
                // target fills up to maxStack and the rest stays in the source. Example: source
                // 30, target 50, maxStack 64 gives amount1 capped at 64 and amount0 = 30 − (64 −
                // 50) = 16. With source 10 and target 20, the target gets 30 and the source 0.
                // Clicking the same slot changes nothing.
                if (swapSlotList[0].inventory != swapSlotList[1].inventory || (swapSlotList[0].inventory == swapSlotList[1].inventory && swapSlotList[0].slotIndex != swapSlotList[1].slotIndex))
                {
                    var temp0 = swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex];
                    var temp1 = swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex];

                    var amount1 = temp0.amount + temp1.amount;
                    if (amount1 > temp1.item.maxStack)
                    {
                        amount1 = temp1.item.maxStack;
                    }
                    var amount0 = temp0.amount - (amount1 - temp1.amount);

                    temp0.amount = amount0;
                    temp1.amount = amount1;
                    // A source brought down to 0 loses its item, so the slot shows as empty.
                    if (temp0.amount <= 0) temp0.item = null;

                    // The updated copies are written back so both containers hold the new amounts.
                    swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex] = temp0;
                    swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex] = temp1;
                }
            }
            else
            {
                // Every other pair, such as different items, a full target stack or an empty
                // target on left-click, swaps the whole slot contents, so an empty target simply
                // receives the held stack.
                var temp = swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex];
                swapSlotList[0].inventory.Container[swapSlotList[0].slotIndex] = swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex];
                swapSlotList[1].inventory.Container[swapSlotList[1].slotIndex] = temp;
            }

            // Resolved: the cursor is cleared, slot types are restored from their index, the
            // touched inventories are redrawn and the list is emptied for the next selection.
            mouseSprite.GetComponentInChildren<Image>().color = Color.clear;
            mouseSprite.GetComponentInChildren<Text>().text = "";
            for (int i = 0; i <= 1; i++)
            {
                if (i == 1 && swapSlotList.Count == 1 || swapSlotList.Count == 0) break;
                if (swapSlotList[i].slotIndex >= 20)
                {
                    swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.equipment;
                }
                else
                {
                    swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.any;
                }
            }
            if (swapSlotList[0].inventory != swapSlotList[1].inventory)
                swapSlotList[1].inventory.UpdateDisplay();
            swapSlotList[0].inventory.UpdateDisplay();
            swapSlotList.Clear();

        }
        else // if trying to select a slot to be swapped
        {
            // First click: the cursor shows the item's icon at full opacity, plus a durability bar
            // for tools and equipment or the stack size when it is not 1.
            mouseSprite.GetComponentInChildren<Image>().sprite = data.inventory.Container[data.slotIndex].item.icon;
            mouseSprite.GetComponentInChildren<Image>().color = Color.white;
            if (data.inventory.Container[data.slotIndex].item.type == ItemType.Tool || data.inventory.Container[data.slotIndex].item.type == ItemType.Equipment)
            {
                int durabilityPercentage;
                if(data.inventory.Container[data.slotIndex].item.type == ItemType.Tool)
                    durabilityPercentage = Mathf.RoundToInt(100 * data.inventory.Container[data.slotIndex].durability / ((ToolObject)data.inventory.Container[data.slotIndex].item).durability);
                else
                    durabilityPercentage = Mathf.RoundToInt(100 * data.inventory.Container[data.slotIndex].durability / ((EquipmentObject)data.inventory.Container[data.slotIndex].item).durability);
                mouseSprite.GetComponentInChildren<Text>().color = Color.green;
                string text = "";
                // The bar has four underscores: the first cut ones take the Text's green and the
                // rest are wrapped in a black colour tag, with cut = RoundToInt(percentage / 25).
                // Example: 60 of 100 durability gives 60%, then 2.4, so cut is 2 and the text is
                // "__<color=black>__</color>". The same bar is built in UpdateHotbar,
                // UpdateInventoryDisplay and DisplayContainer.
                int cut = Mathf.RoundToInt(durabilityPercentage / 25f);
                for (int i = 0; i < cut; i++)
                {
                    text += "_";
                }
                text += "<color=black>";
                for (int i = 0; i < 4 - cut; i++)
                {
                    text += "_";
                }
                text += "</color>";
                mouseSprite.GetComponentInChildren<Text>().text = text;

            }
            else if (swapSlotList[0].inventory.Container[data.slotIndex].amount != 1)
            {
                mouseSprite.GetComponentInChildren<Text>().color = Color.white;
                mouseSprite.GetComponentInChildren<Text>().text = data.inventory.Container[data.slotIndex].amount.ToString();
            }
            else
            {
                mouseSprite.GetComponentInChildren<Text>().text = "";
            }

            // Only one entry exists here, so only the recorded source slot has its type restored.
            for (int i = 0; i <= 1; i++)
            {
                if (i == 1 && swapSlotList.Count == 1 || swapSlotList.Count == 0) break;
                if (swapSlotList[i].slotIndex >= 20)
                {
                    swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.equipment;
                }
                else
                {
                    swapSlotList[i].inventory.Container[swapSlotList[i].slotIndex].type = SlotType.any;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame: it keeps the cursor sprite on the mouse even while paused, and only when
    /// unpaused handles hotbar selection and dropping.
    /// </summary>
    private void Update()
    {

        if (mouseSprite.transform.position != Input.mousePosition)
        {
            mouseSprite.transform.position = Input.mousePosition;
        }
        
        if (GameEvents.current.pauseGame) return;

        if (Input.anyKeyDown)
        {
            // Number keys 1 to 5 select hotbar slots 0 to 4; each press redraws the hotbar and the
            // tooltips.
            for (int i = 1; i < 6; i++)
            {
                if (Input.GetKeyDown(i.ToString()))
                {
                    inventory.hotbarSlotSelected = i - 1;
                    UpdateHotbar();
                    GameEvents.current.UpdateToolTips();
                }
            }
        }
        // Scrolling moves the selection by one in each frame with scroll input and wraps within 0
        // to 4; for example, scrolling down from 0 gives 4. Holding left Control skips this.
        if (Input.mouseScrollDelta.y != 0f && !Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.mouseScrollDelta.y > 0f)
            {
                inventory.hotbarSlotSelected += 1;
            }
            if (Input.mouseScrollDelta.y < 0f)
            {
                inventory.hotbarSlotSelected -= 1;
            }
            if (inventory.hotbarSlotSelected > 4)
            {
                inventory.hotbarSlotSelected = 0;
            }
            if (inventory.hotbarSlotSelected < 0)
            {
                inventory.hotbarSlotSelected = 4;
            }
            UpdateHotbar();
            GameEvents.current.UpdateToolTips();
        }
        // Q drops one unit of the selected slot. The item and its slot durability are spawned at
        // the centre of the cell under the mouse (the cell corner plus 0.5 on x and y), then
        // RemoveItem is called with the item and a count of 1 rather than the slot index.
        if (Input.GetKeyDown(KeyCode.Q) && inventory.Container[selectedSlotIndex].item != null)
        {
            BuildSystem buildSystem = GetComponent<BuildSystem>();
            buildSystem.DropItem(inventory.Container[selectedSlotIndex].item, inventory.Container[selectedSlotIndex].durability, new Vector3(buildSystem.mouseCell.x + 0.5f, buildSystem.mouseCell.y + 0.5f, buildSystem.mouseCell.z));
            inventory.RemoveItem(inventory.Container[selectedSlotIndex].item, 1);
        }
    }
    /// <summary>
    /// The five visible hotbar boxes: box 0 shows the selected slot and the others follow in
    /// rotating order.
    /// </summary>
    public GameObject[] hotbarSlots = new GameObject[5];

    /// <summary>
    /// Redraws the equipment hotbar, the five item boxes, the slot number label and the held-item
    /// sprite from the inventory, and sets inventory.itemInHand.
    /// </summary>
    public void UpdateHotbar()
    {
        // Each equipment hotbar child takes its container index from StorageSlotScript.rank, and
        // its underlay shows only while that slot is empty. Durability is read through an
        // EquipmentObject cast, so these ranks must point at slots that hold only equipment.
        foreach (Transform item in equipmentHotbar.transform)
        {
            var slotObj = item.gameObject;
            Image image1 = slotObj.transform.Find("Image").gameObject.GetComponent<Image>();
            EquipmentSlotScript equipmentSlotScript = slotObj.gameObject.GetComponent<EquipmentSlotScript>();
            Text text1 = slotObj.transform.Find("Text").gameObject.GetComponent<Text>();
            int rank = slotObj.GetComponent<StorageSlotScript>().rank;
            InventorySlot temp = inventory.Container[rank];
            if (temp.item != null)
            {
                equipmentSlotScript.underlay.SetActive(false);
            }
            else
            {
                equipmentSlotScript.underlay.SetActive(true);
            }
            if (temp.item == null)
            {
                image1.sprite = null;
                image1.color = new Color(1, 1, 1, 0);
                text1.text = "";
            }
            else
            {
                image1.sprite = inventory.Container[rank].item.icon;
                image1.color = new Color(1, 1, 1, 1);
                int durabilityPercentage = Mathf.RoundToInt((100 * temp.durability / ((EquipmentObject)temp.item).durability));
                text1.color = Color.green;
                string text = "";
                int cut = Mathf.RoundToInt(durabilityPercentage / 25f);
                for (int i = 0; i < cut; i++)
                {
                    text += "_";
                }
                text += "<color=black>";
                for (int i = 0; i < 4 - cut; i++)
                {
                    text += "_";
                }
                text += "</color>";
                text1.text = text;
            }

        }

        // Every box is cleared first, so a box whose slot is empty ends with no icon or text; the
        // fill pass below only resets that box's tooltip.
        for (int i = 0; i < hotbarSlots.Length; i++)
        {
            hotbarSlots[i].transform.Find("Image").GetComponent<Image>().color = Color.clear;
            hotbarSlots[i].transform.Find("Text").GetComponent<Text>().text = "";
        }
        for (int i = 0; i < hotbarSlots.Length; i++)
        {
            // Box i shows slot (hotbarSlotSelected + i) wrapped into 0 to 4. Example: selected 3
            // gives slots 3, 4, 0, 1, 2 for boxes 0 to 4.
            int calcSlot = inventory.hotbarSlotSelected + i;
            if (calcSlot > 4)
            {
                calcSlot = calcSlot - 5;
            }
            if (calcSlot < 0)
            {
                calcSlot = calcSlot + 5;
            }
            GameObject temp = hotbarSlots[i];
            // Rewritten on each pass. On the last pass calcSlot is the slot before the selected
            // one, so after the loop the value equals hotbarSlotSelected. Example: selected 0
            // makes the last calcSlot 4, which gives 5 and wraps to 0.
            selectedSlotIndex = calcSlot + 1;
            if (selectedSlotIndex > 4) selectedSlotIndex = 0;

            if (inventory.Container[calcSlot].item != null)
            {
                temp.transform.Find("Image").GetComponent<Image>().sprite = inventory.Container[calcSlot].item.icon;
                string itemName = inventory.Container[calcSlot].item.name;
                if (inventory.Container[calcSlot].item.type == ItemType.Tool || inventory.Container[calcSlot].item.type == ItemType.Equipment)
                {
                    if (inventory.Container[calcSlot].item.type == ItemType.Tool)
                        itemName += " (" + inventory.Container[calcSlot].durability + "/" + ((ToolObject)inventory.Container[calcSlot].item).durability + ")";
                    else
                        itemName += " (" + inventory.Container[calcSlot].durability + "/" + ((EquipmentObject)inventory.Container[calcSlot].item).durability + ")";
                }
                temp.GetComponent<ToolTipScript>().toolTip = itemName;
                temp.GetComponent<ToolTipScript>().item = inventory.Container[calcSlot].item;
                temp.transform.Find("Image").GetComponent<Image>().color = Color.white;

                if (inventory.Container[calcSlot].item.type == ItemType.Tool || inventory.Container[calcSlot].item.type == ItemType.Equipment)
                {
                    int durabilityPercentage;
                    if(inventory.Container[calcSlot].item.type == ItemType.Tool)
                        durabilityPercentage = Mathf.RoundToInt(100 * inventory.Container[calcSlot].durability / ((ToolObject)inventory.Container[calcSlot].item).durability);
                    else
                        durabilityPercentage = Mathf.RoundToInt(100 * inventory.Container[calcSlot].durability / ((EquipmentObject)inventory.Container[calcSlot].item).durability);
                    temp.GetComponentInChildren<Text>().color = Color.green;
                    string text = "";
                    int cut = Mathf.RoundToInt(durabilityPercentage / 25f);
                    for (int j = 0; j < cut; j++)
                    {
                        text += "_";
                    }
                    text += "<color=black>";
                    for (int j = 0; j < 4 - cut; j++)
                    {
                        text += "_";
                    }
                    text += "</color>";
                    temp.GetComponentInChildren<Text>().text = text;
                }
                else if(inventory.Container[calcSlot].amount != 1)
                {
                    temp.GetComponentInChildren<Text>().color = Color.white;
                    temp.transform.Find("Text").GetComponent<Text>().text = inventory.Container[calcSlot].amount.ToString();
                }
                else
                {
                    temp.transform.Find("Text").GetComponent<Text>().text = "";
                }
            }
            else
            {
                temp.GetComponent<ToolTipScript>().toolTip = "";
                temp.GetComponent<ToolTipScript>().item = null;
            }

            // The label is 1-based, e.g. "<3>" when slot 2 is selected.
            slotIndexText.text = "<" + (inventory.hotbarSlotSelected + 1).ToString() + ">";
        }
        // The held item comes from the selected slot; an empty slot hides the hand sprite by
        // making it clear.
        inventory.itemInHand = inventory.Container[inventory.hotbarSlotSelected].item;
        if(inventory.itemInHand != null)
        {
            hand.GetComponent<SpriteRenderer>().color = Color.white;
            hand.GetComponent<SpriteRenderer>().sprite = inventory.itemInHand.icon;
        }
        else
        {
            hand.GetComponent<SpriteRenderer>().color = Color.clear;
        }
    }

    /// <summary>
    /// Shows the selected recipe's first product and one ingredient box per ingredient with
    /// "have/need" counts. selectedRecipe must be non-null and have at least one product;
    /// UpdateCraftingDisplay checks for null before calling.
    /// </summary>
    public void UpdateIngredientsDisplay()
    {
        selectedRecipeSlot.transform.Find("Image").GetComponent<Image>().sprite = selectedRecipe.products[0].item.icon;
        selectedRecipeSlot.transform.Find("Image").GetComponent<Image>().color = Color.white;
        selectedRecipeSlot.GetComponent<ToolTipScript>().item = selectedRecipe.products[0].item;
        string itemName = selectedRecipe.products[0].item.name;
        // The tooltip shows full durability over itself because the product is not crafted yet;
        // for example, a tool with durability 100 reads "name (100/100)".
        if (selectedRecipe.products[0].item.type == ItemType.Tool || selectedRecipe.products[0].item.type == ItemType.Equipment)
        {
            if (selectedRecipe.products[0].item.type == ItemType.Tool)
                itemName += " (" + ((ToolObject)selectedRecipe.products[0].item).durability + "/" + ((ToolObject)selectedRecipe.products[0].item).durability + ")";
            else
                itemName += " (" + ((EquipmentObject)selectedRecipe.products[0].item).durability + "/" + ((EquipmentObject)selectedRecipe.products[0].item).durability + ")";
        }
        selectedRecipeSlot.GetComponent<ToolTipScript>().toolTip = itemName;

        if (selectedRecipe.products[0].amount == 1)
            selectedRecipeSlot.transform.Find("Text").GetComponent<Text>().text = "";
        else
            selectedRecipeSlot.transform.Find("Text").GetComponent<Text>().text = selectedRecipe.products[0].amount.ToString();

        // The old ingredient boxes are destroyed; Destroy takes effect at the end of the frame,
        // after the new boxes are added below.
        foreach (Transform item in ingredientsPanel.transform)
        {
            Destroy(item.gameObject);
        }
        for (int i = 0; i < selectedRecipe.ingredients.Count; i++)
        {
            var temp = Instantiate(ingredientSlot);
            temp.transform.parent = ingredientsPanel.transform;
            temp.transform.Find("Image").GetComponent<Image>().sprite = selectedRecipe.ingredients[i].item.icon;
            temp.transform.Find("Image").GetComponent<Image>().color = Color.white;
            // Counts come from inventory.GetAmount, and a shortfall turns the text red; for
            // example, holding 3 of 5 shows a red "3/5".
            temp.transform.Find("Text").GetComponent<Text>().text = inventory.GetAmount(selectedRecipe.ingredients[i].item).ToString() + "/" + selectedRecipe.ingredients[i].amount.ToString();
            if (inventory.GetAmount(selectedRecipe.ingredients[i].item) < selectedRecipe.ingredients[i].amount)
            {
                temp.transform.Find("Text").GetComponent<Text>().color = Color.red;
            }
            temp.transform.localScale = new Vector3(1, 1, 1);
            temp.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            temp.GetComponent<ToolTipScript>().item = selectedRecipe.ingredients[i].item;
            temp.GetComponent<ToolTipScript>().toolTip = selectedRecipe.ingredients[i].item.name;
        }
    }

    /// <summary>
    /// Stores the chosen recipe and redraws the crafting view for the current type.
    /// </summary>
    public void SetSelectedRecipe(RecipeObject recipe)
    {
        selectedRecipe = recipe;
        UpdateCraftingDisplay(selectedRecipeType);
    }

    /// <summary>
    /// Rebuilds the crafting grid for one recipe type: craftable recipes first at full opacity,
    /// then uncraftable ones dimmed, and the craft button and selected-recipe panel follow the
    /// selection. Recipes of type None are included when the type is CraftingTable.
    /// </summary>
    public void UpdateCraftingDisplay(RecipeType type)
    {
        // When the crafting toggle button exists it shows this type's icon; a type missing from
        // recipeIconDictionary throws here.
        if (GameObject.Find("Canvas/InventoryPanel/CraftingPanelButton"))
        {
            GameObject.Find("Canvas/InventoryPanel/CraftingPanelButton").GetComponent<Image>().sprite = recipeIconDictionary[type];
        }
        if (selectedRecipe != null)
        {
            UpdateIngredientsDisplay();
        }


        // showRecipes holds every recipe of this type from recipeList, craftable or not.
        List<RecipeObject> showRecipes = new List<RecipeObject>();
        foreach (var recipe in recipeList)
        {
            if(recipe.type == type)
            {
                showRecipes.Add(recipe);
            }
            else if(recipe.type == RecipeType.None && type == RecipeType.CraftingTable)
            {
                showRecipes.Add(recipe);
            }
        }

        // A recipe is craftable when the inventory holds at least the listed amount of every
        // ingredient. Craftable ones are added to shownRecipes if they are not there yet, and the
        // others are removed.
        for (int i = 0; i < showRecipes.Count; i++)
        {
            RecipeObject tempRecipe = showRecipes[i];
            bool canCraft = true;
            for (int j = 0; j < tempRecipe.ingredients.Count; j++)
            {
                if (inventory.GetAmount(tempRecipe.ingredients[j].item) < tempRecipe.ingredients[j].amount)
                {
                    canCraft = false;
                }
            }
            if (canCraft)
            {
                if(!shownRecipes.Contains(tempRecipe))
                {
                    shownRecipes.Add(tempRecipe);
                }
            }
            else
            {
                shownRecipes.Remove(tempRecipe);
            }
        }
        // don't show recipes which aren't the selected type
        // they will never become unshown because the display doesn't update unless the type is changed
        List<RecipeObject> shownRecipesTemp = new List<RecipeObject>();
        // Narrows shownRecipes to this type, dropping entries left over from a previous type, then
        // replaces the list with the filtered copy.
        for (int i = 0; i < shownRecipes.Count; i++)
        {
            if(shownRecipes[i].type == type)
            {
                shownRecipesTemp.Add(shownRecipes[i]);
            }
            else if(shownRecipes[i].type == RecipeType.None && type == RecipeType.CraftingTable)
            {
                shownRecipesTemp.Add(shownRecipes[i]);
            }
        }
        shownRecipes = shownRecipesTemp;



        // The previous grid children are destroyed before the new buttons are added.
        foreach (Transform item in recipeGrid.transform)
        {
            Destroy(item.gameObject);
        }
        // Craftable buttons come first, in shownRecipes order, each wired to its recipe and the
        // player inventory through CraftButtonScript.
        for (int i = 0; i < shownRecipes.Count; i++)
        {
            RecipeObject tempRecipe = shownRecipes[i];
            GameObject temp = Instantiate(craftingSlot);
            temp.GetComponent<Button>().interactable = true;
            temp.transform.SetParent(recipeGrid.transform);
            temp.transform.Find("Image").GetComponent<Image>().sprite = tempRecipe.products[0].item.icon;
            temp.transform.Find("Image").GetComponent<Image>().color = Color.white;
            temp.GetComponent<ToolTipScript>().item = tempRecipe.products[0].item;
            string itemName = tempRecipe.products[0].item.name;
            if (tempRecipe.products[0].item.type == ItemType.Tool || tempRecipe.products[0].item.type == ItemType.Equipment)
            {
                if (tempRecipe.products[0].item.type == ItemType.Tool)
                    itemName += " (" + ((ToolObject)tempRecipe.products[0].item).durability + "/" + ((ToolObject)tempRecipe.products[0].item).durability + ")";
                else
                    itemName += " (" + ((EquipmentObject)tempRecipe.products[0].item).durability + "/" + ((EquipmentObject)tempRecipe.products[0].item).durability + ")";
            }
            temp.GetComponent<ToolTipScript>().toolTip = itemName;

            if (tempRecipe.products[0].amount == 1)
                temp.transform.Find("Text").GetComponent<Text>().text = "";
            else
                temp.transform.Find("Text").GetComponent<Text>().text = tempRecipe.products[0].amount.ToString();
            temp.transform.localScale = new Vector3(1, 1, 1);
            temp.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            temp.GetComponent<CraftButtonScript>().recipe = tempRecipe;
            temp.GetComponent<CraftButtonScript>().inventory = inventory;
        }
        // Next, each recipe of this type that is not in shownRecipes gets a button with its icon,
        // background, text and outline at 30% opacity. It stays interactable and is wired to
        // CraftButtonScript the same way.
        for (int i = 0; i < showRecipes.Count; i++)
        {
            if (!shownRecipes.Contains(showRecipes[i]))
            {
                RecipeObject tempRecipe = showRecipes[i];
                GameObject temp = Instantiate(craftingSlot);
                temp.GetComponent<Button>().interactable = true;
                temp.transform.SetParent(recipeGrid.transform);
                temp.transform.Find("Image").GetComponent<Image>().sprite = tempRecipe.products[0].item.icon;
                temp.transform.Find("Image").GetComponent<Image>().color = new Color(1,1,1,0.3f);
                temp.GetComponent("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
                temp.transform.Find("Text").GetComponent<Text>().color = new Color(1,1,1,0.3f);
                temp.transform.Find("Text").GetComponent<Outline>().effectColor = new Color(0,0,0,0.3f);
                temp.GetComponent<ToolTipScript>().item = tempRecipe.products[0].item;
                string itemName = tempRecipe.products[0].item.name;
                if (tempRecipe.products[0].item.type == ItemType.Tool || tempRecipe.products[0].item.type == ItemType.Equipment)
                {
                    if (tempRecipe.products[0].item.type == ItemType.Tool)
                        itemName += " (" + ((ToolObject)tempRecipe.products[0].item).durability + "/" + ((ToolObject)tempRecipe.products[0].item).durability + ")";
                    else
                        itemName += " (" + ((EquipmentObject)tempRecipe.products[0].item).durability + "/" + ((EquipmentObject)tempRecipe.products[0].item).durability + ")";   
                }
                temp.GetComponent<ToolTipScript>().toolTip = itemName;

                if (tempRecipe.products[0].amount == 1)
                    temp.transform.Find("Text").GetComponent<Text>().text = "";
                else
                    temp.transform.Find("Text").GetComponent<Text>().text = tempRecipe.products[0].amount.ToString();
                temp.transform.localScale = new Vector3(1, 1, 1);
                temp.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                temp.GetComponent<CraftButtonScript>().recipe = tempRecipe;
                temp.GetComponent<CraftButtonScript>().inventory = inventory;
            }
        }
        // A null or uncraftable selection shows "Items Required" with a red pressed colour; a
        // craftable one shows "Craft Item" with green.
        if(!shownRecipes.Contains(selectedRecipe))
        {
            craftButton.GetComponentInChildren<Text>().text = "Items Required";
            var colours = craftButton.GetComponent<Button>().colors;
            colours.pressedColor = Color.red;
            craftButton.GetComponent<Button>().colors = colours;
            craftButton.GetComponent<Image>().color = Color.white;
        }
        else
        {
            craftButton.GetComponentInChildren<Text>().text = "Craft Item";
            var colours  = craftButton.GetComponent<Button>().colors;
            colours.pressedColor = Color.green;
            craftButton.GetComponent<Button>().colors = colours;
            craftButton.GetComponent<Image>().color = Color.white;
        }

        if (selectedRecipe == null)
        {
            selectedRecipePanel.SetActive(false);
        }
        else
        {
            selectedRecipePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Only clears the field; nothing is redrawn until the next UpdateCraftingDisplay.
    /// </summary>
    public void ClearSelectedRecipe()
    {
        selectedRecipe = null;
    }

    /// <summary>
    /// Redraws whichever inventory changed. For a container it reopens the container at the cell
    /// stored in SaveFileManager so its panel is rebuilt, and skips the player slots. For the
    /// player inventory it refreshes every slot box, then crafting, the hotbar, equipment and
    /// tooltips.
    /// </summary>
    public void UpdateInventoryDisplay(InventoryObject inv)
    {
        Debug.Log("Updating inven display: " + inv.name);
        if (inv != inventory)
        {
            Debug.Log("updating the container");
            // The cell is read first so that the same tile can be interacted with again once the
            // container is closed.
            Vector3Int openContainerCell = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().openContainerCell;
            GameEvents.current.CloseContainer();
            GameEvents.current.InteractWithTile(openContainerCell);
            GameEvents.current.UpdateToolTips();
            return;
        }

        // Each box is pointed at the player inventory and enabled, and box i mirrors Container[i].
        for (int i = 0; i < inventorySlotsUI.Count; i++)
        {
            inventorySlotsUI[i].GetComponent<StorageSlotScript>().inventory = inventory;
            inventorySlotsUI[i].GetComponent<Button>().interactable = true;

            // Equipment-type slots show their underlay only while empty.
            if(inventory.Container[i].type == SlotType.equipment)
            {
                if (inventory.Container[i].item != null)
                {
                    inventorySlotsUI[i].GetComponent<EquipmentSlotScript>().underlay.SetActive(false);
                }
                else
                {
                    inventorySlotsUI[i].GetComponent<EquipmentSlotScript>().underlay.SetActive(true);
                }
            }
            if (inventory.Container[i].item == null)
            {
                inventorySlotsUI[i].transform.Find("Image").GetComponent<Image>().sprite = null;
                inventorySlotsUI[i].transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0);
                inventorySlotsUI[i].transform.Find("Text").GetComponent<Text>().text = "";
            }
            else
            {
                inventorySlotsUI[i].transform.Find("Image").GetComponent<Image>().sprite = inventory.Container[i].item.icon;
                inventorySlotsUI[i].transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                // Tools and equipment get the durability bar instead of a count; other items show
                // their amount unless it is exactly 1.
                if (inventory.Container[i].item.type == ItemType.Tool || inventory.Container[i].item.type == ItemType.Equipment)
                {
                    int durabilityPercentage;
                    if(inventory.Container[i].item.type == ItemType.Tool)
                        durabilityPercentage = Mathf.RoundToInt(100 * inventory.Container[i].durability / ((ToolObject)inventory.Container[i].item).durability);
                    else
                        durabilityPercentage = Mathf.RoundToInt(100 * inventory.Container[i].durability / ((EquipmentObject)inventory.Container[i].item).durability);
                    inventorySlotsUI[i].transform.Find("Text").GetComponent<Text>().color = Color.green;
                    string text = "";
                    int cut = Mathf.RoundToInt(durabilityPercentage / 25f);
                    for (int j = 0; j < cut; j++)
                    {
                        text += "_";
                    }
                    text += "<color=black>";
                    for (int j = 0; j < 4 - cut; j++)
                    {
                        text += "_";
                    }
                    text += "</color>";
                    inventorySlotsUI[i].transform.Find("Text").GetComponent<Text>().text = text;
                }
                else if (inventory.Container[i].amount == 1)
                {
                    inventorySlotsUI[i].transform.Find("Text").GetComponent<Text>().text = "";
                }
                else
                {
                    inventorySlotsUI[i].transform.Find("Text").GetComponentInChildren<Text>().color = Color.white;
                    inventorySlotsUI[i].transform.Find("Text").GetComponent<Text>().text = inventory.Container[i].amount.ToString();
                }
            }
        }
        // After the slots, the other views redraw in this order: crafting counts, the hotbar,
        // equipment through CombatSystem on this object, then tooltips.
        UpdateCraftingDisplay(selectedRecipeType);
        UpdateHotbar();
        this.GetComponent<CombatSystem>().UpdateEquipment();
        GameEvents.current.UpdateToolTips();
    }

    /// <summary>
    /// Builds a new panel for a container inventory under Canvas/ContainerPanelParent, titled with
    /// displayName, with one storage slot per container slot. Each slot's StorageSlotScript points
    /// at containerInv, so clicks there act on the container. Every call instantiates another
    /// panel.
    /// </summary>
    public void DisplayContainer(InventoryObject containerInv, string displayName)
    {
        GameObject container = Instantiate(containerPanelPrefab);
        container.GetComponentInChildren<Text>().text = displayName;
        container.transform.SetParent(GameObject.Find("Canvas/ContainerPanelParent").transform);
        container.transform.localScale = new Vector3(1, 1, 1);
        container.transform.localPosition = new Vector3(-70, 0, 0);
        // The panel's first child is the grid; any children it came with are destroyed before the
        // slots are added.
        GameObject grid = container.transform.GetChild(0).gameObject;
        foreach (Transform item in grid.transform)
        {
            Destroy(item.gameObject);
        }
        foreach(InventorySlot slot in containerInv.Container)
        {
            GameObject temp = Instantiate(storageSlot);
            temp.GetComponent<Button>().interactable = true;
            temp.GetComponent<StorageSlotScript>().inventory = containerInv;
            temp.transform.SetParent(grid.transform);
            temp.transform.localScale = new Vector3(1,1,1);
            if(slot.item != null)
            {
                if(slot.item.type == ItemType.Tool || slot.item.type == ItemType.Equipment)
                {
                    temp.transform.GetChild(0).GetComponent<Image>().sprite = slot.item.icon;
                    int durabilityPercentage;
                    if(slot.item.type == ItemType.Tool)
                        durabilityPercentage = Mathf.RoundToInt(100 * slot.durability / ((ToolObject)slot.item).durability);
                    else
                        durabilityPercentage = Mathf.RoundToInt(100 * slot.durability / ((EquipmentObject)slot.item).durability);
                    temp.GetComponentInChildren<Text>().color = Color.green;
                    string text = "";
                    int cut = Mathf.RoundToInt(durabilityPercentage / 25f);
                    for (int i = 0; i < cut; i++)
                    {
                        text += "_";
                    }
                    text += "<color=black>";
                    for (int i = 0; i < 4 - cut; i++)
                    {
                        text += "_";
                    }
                    text += "</color>";
                    temp.GetComponentInChildren<Text>().text = text;
                }
                else
                {
                    temp.transform.GetChild(0).GetComponent<Image>().sprite = slot.item.icon;
                    if (slot.amount == 1)
                    {
                        temp.GetComponentInChildren<Text>().text = "";
                    }
                    else
                    {
                        temp.GetComponentInChildren<Text>().color = Color.white;
                        temp.GetComponentInChildren<Text>().text = slot.amount.ToString();
                    }
                }
            }
            else
            {
                // An empty slot gets a clear image and no text.
                temp.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
                temp.GetComponentInChildren<Text>().text = "";
            }
        }
    }
}
