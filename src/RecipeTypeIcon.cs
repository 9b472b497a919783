/*
 * Serializable pair that links one RecipeType value to a sprite.
 */
using UnityEngine;

[System.Serializable]
public struct RecipeTypeIcon
{
	public RecipeType type;
	public Sprite icon;
}
