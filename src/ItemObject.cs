/*
 * Abstract asset base for item kinds, holding an icon, description, stack limit and obtainability
 * flag.
 */
using UnityEngine;

public enum ItemType
{
	Tile,
	Tool,
	Consumable,
	Equipment,
	Material,



}

public abstract class ItemObject : ScriptableObject
{
	public Sprite icon;

	[HideInInspector]
	public ItemType type;
	[TextArea(15, 20)]
	public string description;
	public int maxStack;
	public bool unobtainable;
}
