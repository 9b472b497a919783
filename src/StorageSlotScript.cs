/*
 * Inventory slot that finds its own index among its sibling slots at start, adding 20 for
 * equipment slots, and uses that index for both clicks and tooltips. A click packs the slot's
 * inventory, index, click kind and equipment data into a SwapSlotData and raises the global swap
 * event. Whenever the global tooltip event fires, it reads the item at that index and writes its
 * name, plus current and maximum durability for tools and equipment, into the slot's
 * ToolTipScript.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorageSlotScript : MonoBehaviour
{
    // Script for the inventory slots.
    public InventoryObject inventory;
    public int rank;
    public Transform parent;
    public List<GameObject> children;

    public bool isEquipmentSlot;
    public EquipmentType equipmentType;

    public void Start()
    {
        // Subscribed here and removed in OnDestroy, so every live slot refreshes together.
        GameEvents.current.onUpdateToolTips += UpdateToolTip;

        parent = transform.parent;

        foreach(Transform child in parent.transform)
        {
            children.Add(child.gameObject);
        }

        // The rank is the slot's sibling position; for example, the third sibling gets 2, or 22 if
        // it is an equipment slot.
        for(int i = 0; i<children.Count; i++)
        {
            if(children[i].transform == transform)
            {
                rank = i;

                if(isEquipmentSlot == true)
                {
                    rank += 20;
                }
            }
        }

        // Fills the tooltip once, before any event has fired.
        UpdateToolTip();
    }

    void OnDestroy()
    {
        GameEvents.current.onUpdateToolTips -= UpdateToolTip;
    }

    public void ClickedSlot(bool isRightClick)
    {
        SwapSlotData swapSlot;
        
        swapSlot.inventory = inventory;
        swapSlot.slotIndex = rank;
        swapSlot.isRightClick = isRightClick;
        swapSlot.equipmentType = equipmentType;
        swapSlot.isEquipmentSlot = isEquipmentSlot;

        GameEvents.current.SwapSlot(swapSlot);
    }

    private void UpdateToolTip()
    {
        // A slot that is already destroyed ignores the event.
        if (!this)
            return;

        if(inventory.Container[rank].item)
        {
            string displayText = inventory.Container[rank].item.name;

            if(inventory.Container[rank].item.type == ItemType.Tool || inventory.Container[rank].item.type == ItemType.Equipment)
            {
                if(inventory.Container[rank].item.type == ItemType.Tool)
                {
                    // Appends current over maximum durability, for example " (12/50)".
                    displayText += " (" + inventory.Container[rank].durability + "/" + ((ToolObject)inventory.Container[rank].item).durability + ")";
                }
                else
                {
                    displayText += " (" + inventory.Container[rank].durability + "/" + ((EquipmentObject)inventory.Container[rank].item).durability + ")";
                }
            }

            gameObject.GetComponent<ToolTipScript>().toolTip = displayText;
            gameObject.GetComponent<ToolTipScript>().item = inventory.Container[rank].item;
        }
        else
        {
            // An empty slot clears both the text and the item.
            gameObject.GetComponent<ToolTipScript>().toolTip = "";
            gameObject.GetComponent<ToolTipScript>().item = null;
        }
    }

}
