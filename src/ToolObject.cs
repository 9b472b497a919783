/*
 * Tool item asset with combat and mining stats, tile lists, an item that is used up and a custom
 * animation. Awake marks it as a Tool and sets maxStack to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;



[CreateAssetMenu(fileName = "New Tool Object", menuName = "Inventory System/Create Item/Tool Item", order = 1)]
public class ToolObject : ItemObject
{
    [Header("Consumable Specific Properties")]
    [Space]
	public ToolType toolType;
	public float miningSpeedModifier;
	public float attackDamage;
	public float attackCooldown;
	public float knockback;
	public float lifeTime;
	public int durability;

	public Sprite attackSprite;

	[Tooltip("0: N/A \n1: wood \n2: stone \n3: iron \n4: bronze \n5: steel \n")]
    public int miningLevel;

	public List<TileBase> tilesCanBeChanged;
	public List<TileBase> tilesCanBeChangedResults;

	public ItemObject itemUsedUp;


	public AnimationClip customAnimation;

	public void Awake()
    {
		type = ItemType.Tool;
		// Replaces any stack size set in the Inspector whenever Awake runs, which limits each
		// stack to one tool.
		maxStack = 1;
    }

}
