/*
 * Lists recipe kinds, with None first as the zero default value.
 */
using UnityEngine;

public enum RecipeType
{
	None,
	CraftingTable,
	Stonecutter,
	Furnace,
	Anvil
}
