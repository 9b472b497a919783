/*
 * Defines a slot kind enum and a serializable record holding an inventory, a slot index and click
 * and equipment flags.
 */
using UnityEngine;
using UnityEngine.UI;

public enum SlotType
{
    any,
    equipment
}



[System.Serializable]
public struct SwapSlotData
{
    public InventoryObject inventory;
    public int slotIndex;
    public bool isRightClick;

    public bool isEquipmentSlot;
    public EquipmentType equipmentType;
}
