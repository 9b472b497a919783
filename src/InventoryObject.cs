/*
 * Holds a player's slots as a ScriptableObject asset: 25 slots, with indices 20 to 24 made
 * equipment slots in Awake. AddItem and RemoveItem each move one unit per call and recurse for the
 * rest. Both try the selected hotbar slot before scanning the array, and both refresh the display
 * through GameEvents only on the final unit. Craft checks every ingredient total with GetAmount
 * before removing any ingredient, and then adds the products with their item-defined durability.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Inventory", menuName = "Inventory System/Create Inventory", order = 1)]
[System.Serializable]
public class InventoryObject : ScriptableObject
{
    [SerializeField]
    public InventorySlot[] Container = new InventorySlot[25]; // [hotbar][inventory][armour slots]
    public int hotbarSlotSelected = 0;
    public ItemObject itemInHand = null;
    public GameObject parent;

    private void Awake() 
    {
        // Set the correct equipment types for armour slots
        Container[20] = new EquipmentSlot(EquipmentType.Helmet, null, 0, 0);
        Container[21] = new EquipmentSlot(EquipmentType.Chestplate, null, 0, 0);
        Container[22] = new EquipmentSlot(EquipmentType.Greaves, null, 0, 0);
                Container[23] = new EquipmentSlot(EquipmentType.Shield, null, 0, 0);
        Container[24] = new EquipmentSlot(EquipmentType.Cloak, null, 0, 0);
    }

    public void UpdateDisplay()
    {
        GameEvents.current.UpdateInventoryDisplay(this);
    }

    /// <summary>
    /// Each call places one unit and recurses with _amount - 1. For example, AddItem(x, 3, d) makes
    /// calls with 3, 2 and 1, and only the call with 1 runs UpdateDisplay. The 300 check logs an
    /// error but does not stop the add.
    /// </summary>
    public void AddItem(ItemObject _item, int _amount, int _durability)
    {
        if(_amount > 300)
        {
            Debug.LogError("Max amount to give is 300");
        }
        bool hasItem = false;

        // check if hotbar item has an available stack
        if(Container[hotbarSlotSelected].item == _item && Container[hotbarSlotSelected].amount < Container[hotbarSlotSelected].item.maxStack)
        {
            hasItem = true;
            Container[hotbarSlotSelected].IncrementAmount();
            if(_amount - 1 > 0)
            {
                AddItem(_item, _amount-1, _durability);
            }
            if(_amount == 1)
            {
                UpdateDisplay();
            }
            return;
        }

        // checks if an item has a stack of another item
        for(int i = 0; i < Container.Length; i++)
        {
            // Any non-equipment slot that already holds this item and is below maxStack takes the
            // unit. The scan runs in index order, so lower slots fill first.
            if(Container[i].type != SlotType.equipment && Container[i].item == _item && Container[i].amount < Container[i].item.maxStack)
            {
                hasItem = true;
                Container[i].IncrementAmount();
                if(_amount - 1 > 0)
                {
                    AddItem(_item, _amount-1, _durability);
                }
                if(_amount == 1)
                {
                    UpdateDisplay();
                }
                return;
            }
        }

        // after going through inventory, an item has not found a stack to
        // be added to, we add it to a slot
        if(!hasItem)
        {
            // add to selected hotbar slot
            if(Container[hotbarSlotSelected].item == null)
            {
                Container[hotbarSlotSelected] = new InventorySlot(_item, 1, _durability, SlotType.any);
                if(_amount - 1 > 0)
                {
                    AddItem(_item, _amount-1, _durability);
                }
                if(_amount == 1)
                {
                    UpdateDisplay();
                }
                return;
            }

            // add to any other slot
            for(int i = 0; i < Container.Length; i++)
            {
                // Empty slots are taken in index order. The new slot is typed any and carries the
                // given durability.
                if(Container[i].type != SlotType.equipment && Container[i].item == null)
                {
                    Container[i] = new InventorySlot(_item, 1, _durability, SlotType.any);
                    if(_amount - 1 > 0)
                    {
                        AddItem(_item, _amount-1, _durability);
                    }
                    if(_amount == 1)
                    {
                        UpdateDisplay();
                    }
                    return;
                }
            }

            // player's inventory is full, throw item on the ground
            GameObject player = GameObject.Find("Player");
            // Every unit still left at this point is dropped at the player's position, one
            // DropItem call per unit, and the display is refreshed once.
            for(int i = 0; i < _amount; i++)
            {
                player.GetComponent<BuildSystem>().DropItem(_item, _durability, player.transform.position);
            }
            UpdateDisplay();
        }
    }

    /// <summary>
    /// Removes one unit per call and recurses with _amount - 1. The selected hotbar slot is drained
    /// first, then slots in index order. If no slot holds the item, nothing changes and the display
    /// is not refreshed.
    /// </summary>
    public void RemoveItem(ItemObject _item, int _amount)
    {
        if(Container[hotbarSlotSelected].item == _item)
        {
            Container[hotbarSlotSelected].DecrementAmount();
            if(Container[hotbarSlotSelected].amount == 0)
            {
                Container[hotbarSlotSelected].item = null;
            }
            if(_amount - 1 > 0)
            {
                RemoveItem(_item, _amount-1);
            }
            if(_amount == 1)
            {
                UpdateDisplay();
            }
            return;
        }

        for(int i = 0; i < Container.Length; i++)
        {
            if(Container[i].item == _item)
            {
                Container[i].DecrementAmount();
                if(Container[i].amount == 0)
                {
                    Container[i].item = null;
                    Container[i].durability = 0;
                }
                if(_amount - 1 > 0)
                {
                    RemoveItem(_item, _amount-1);
                }
                if(_amount == 1)
                {
                    UpdateDisplay();
                }
                return;
            }
        }
    }

    /// <summary>
    /// All ingredient totals are checked before anything is removed, so a missing ingredient leaves
    /// the inventory untouched.
    /// </summary>
    public void Craft(RecipeObject recipe)
    {
        List<InventorySlot> ingredients = recipe.ingredients;
        List<InventorySlot> products = recipe.products;
        
        // check we have required ingredients
        foreach(InventorySlot ingredient in ingredients)
        {
            if(GetAmount(ingredient.item) < ingredient.amount)
            {
                Debug.LogError("you do not have required ingredients to craft: " + GetAmount(ingredient.item));
                return;
            }
        }


        // remove ingredients from inventory
        for(int i = 0; i < ingredients.Count; i++)
        {
            RemoveItem(ingredients[i].item, ingredients[i].amount);
        }


        // add result to inventory
        for(int i = 0; i < products.Count; i++)
        {
            int dur = 0;
            
            // Tools and equipment get their product's own durability. Every other product is added
            // with 0.
            if(products[i].item.type == ItemType.Tool || products[i].item.type == ItemType.Equipment)
            {
                if(products[i].item.type == ItemType.Tool)
                    dur = ((ToolObject)products[i].item).durability;
                else
                    dur = ((EquipmentObject)products[i].item).durability;
            }

            AddItem(products[i].item, products[i].amount, dur);
        }
    }

    public void Clear()
    {
        for(int i = 0; i < Container.Length; i++)
        {
            Container[i].item = null;
            Container[i].amount = 0;
            Container[i].durability = 0;
        }

        itemInHand = null;
        Debug.Log("cleared inven");
        UpdateDisplay();
    }

    /// <summary>
    /// Sums the amount over every slot that holds the item, equipment slots included.
    /// </summary>
    public int GetAmount(ItemObject _item)
    {
        int _amount = 0;
        for(int i = 0; i < Container.Length; i++)
        {
            if(Container[i].item == _item)
            {
                _amount += Container[i].amount;
            }
        }
        return _amount;
    }

    /// <summary>
    /// Empty slots of type any are checked first, then any slot that holds this item below
    /// maxStack.
    /// </summary>
    public bool CheckIfItemCanBeAdded(ItemObject item)
    {
        foreach(InventorySlot slot in Container)
        {
            if(slot.item == null && slot.type == SlotType.any)
            {
                return true;
            }
        }
        foreach(InventorySlot slot in Container)
        {
            if(slot.item == item && slot.amount < item.maxStack)
            {
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class InventorySlot
{
    public ItemObject item;
    public int amount;
    public int durability;
    public SlotType type;

    public InventorySlot(ItemObject _item, int _amount, int _durability, SlotType _type)
    {
        item = _item;
        amount = _amount;
        durability = _durability;
        type = _type;

        // A slot created with amount 0 is kept empty, so a zero count never has an item.
        if(amount == 0)
        {
            item = null;
        }
    }

    public void IncrementAmount()
    {
        amount += 1;
    }

    public void DecrementAmount()
    {       
        // When the amount reaches 0 the item is cleared, which lets AddItem's empty-slot scan
        // reuse the slot.
        amount -= 1;
        if(amount == 0)
        {
            item = null;
        }
    }
}

[System.Serializable]
public class EquipmentSlot : InventorySlot
{
    public EquipmentType equipmentType;

    /// <summary>
    /// Always created with type equipment, and with an item only when a non-zero amount is passed.
    /// </summary>
    public EquipmentSlot(EquipmentType _equipmentType, ItemObject _item, int _amount, int _durability) : base(_item, _amount, _durability, SlotType.equipment)
    {
        equipmentType = _equipmentType;
    }
}
