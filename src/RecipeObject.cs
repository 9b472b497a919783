/*
 * Recipe asset holding its type plus the slots used as ingredients and the slots produced.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Recipe", menuName = "Inventory System/Create Recipe", order = 1)]
public class RecipeObject : ScriptableObject
{
    public RecipeType type;
    public List<InventorySlot> ingredients;
    public List<InventorySlot> products;
}
