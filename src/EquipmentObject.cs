/*
 * Equipment item asset that stores stats, a slot kind from EquipmentType, sprites for wearing and
 * swimming, and durability, and marks its inherited type as Equipment when Awake runs.
 */
using UnityEngine;

[System.Serializable]
public enum EquipmentType
{
	Helmet,
	Chestplate,
	Greaves,
	Shield,
	Cloak

}
[System.Serializable]
[CreateAssetMenu(fileName = "New Equipment Object", menuName = "Inventory System/Create Item/Equipment Item", order = 1)]
public class EquipmentObject : ItemObject
{
    [Header("Equipment Specific Properties")]
    [Space]
    public int protection;
    public int mobility;
    public int stealth;
    public int strength;
    public EquipmentType equipmentType;
    public Sprite playerWearingSprite;
    public Sprite playerWearingSwimmingSprite;
    public int durability;

    public void Awake()
    {
        type = ItemType.Equipment;
    }
}
