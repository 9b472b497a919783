/*
 * Keeps the player's equipment in step with one equipment storage slot. The slot's item is cached
 * on enable. On each inventory display update for this slot's inventory, a changed item is
 * written, or cleared, under the slot's equipment type in the CombatSystem of the object named
 * "Player", which then recomputes its equipment.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class EquipmentSlotScript : MonoBehaviour
{
	public ItemObject item;
	public GameObject underlay;

    void Start()
    {
		GameEvents.current.onUpdateInventoryDisplay += UpdateEquipmentSlot;
    }

	void OnEnable() 
	{
		var slot = this.GetComponent<StorageSlotScript>();
		item = slot.inventory.Container[slot.rank].item;
	}

	public void UpdateEquipmentSlot(InventoryObject inv)
	{
		var slot = this.GetComponent<StorageSlotScript>();

		if(inv != slot.inventory) return;

		if(item != slot.inventory.Container[slot.rank].item)
		{
			var targetClothing = GameObject.Find("Player").GetComponent<CombatSystem>();
			var targetEquipmentType = this.GetComponent<StorageSlotScript>().equipmentType;

			var oldItem = item;
			item = slot.inventory.Container[slot.rank].item;

			if(item == null)
			{
				Debug.Log("UNEQUIPPED " + targetEquipmentType.ToString() + "   item:" + oldItem.name);
				targetClothing.EquipmentContainer[targetEquipmentType] = null;
			}
			else
			{
				Debug.Log("EQUIPPED " + targetEquipmentType.ToString() + "   item:" + item.name);
				// Any item placed in this slot must be an EquipmentObject for this cast to
				// succeed.
				targetClothing.EquipmentContainer[targetEquipmentType] = (EquipmentObject)item;
			}

			targetClothing.UpdateEquipment();
		}
	}
}
