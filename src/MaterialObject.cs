/*
 * Item asset type whose Awake marks each instance as a material item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Material Object", menuName = "Inventory System/Create Item/Material Item", order = 1)]

public class MaterialObject : ItemObject
{
    public void Awake()
    {
        type = ItemType.Material;
    }
}
