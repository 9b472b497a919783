/*
 * Item asset for consumables that holds health and hunger amounts and sets its item type to
 * Consumable in Awake.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Consumable Object", menuName = "Inventory System/Create Item/Consumable Item", order = 1)]
public class ConsumableObject : ItemObject
{
	[Header("Consumable Specific Properties")]
	[Space]
	public int healthPoints;
	public int hungerPoints;


	public void Awake()
    {
		type = ItemType.Consumable;
    }
}
