/*
 * Tile item asset holding placement, mining and loot settings, and declaring the ToolType and
 * LootItem types it uses. OnValidate, which runs in the editor when values change, forces the item
 * type to Tile and derives layerIndex from layer: Floor gives 0 and Collision gives 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;



[System.Serializable]
public enum LayerType
{
	Floor,
	Collision

}

[CreateAssetMenu(fileName = "New Tile Object", menuName = "Inventory System/Create Item/Tile Item", order = 1)]
public class TileObject : ItemObject
{
    [Header("Tile Specific Properties")]
    [Space]
    public TileBase placementTile;
    public bool unbreakable;
    public List<TileBase> originTiles;
    public List<LootItem> itemsToGive;
    public float miningTime;
    public LayerType layer;
    public ToolType toolUsed;
    [Tooltip("0: N/A \n1: wood \n2: stone \n3: iron \n4: bronze \n5: steel \n")]
    public int miningLevelRequired;
    public bool mustUseTool;
    public List<TileBase> tileMustBePlacedOn;


    public bool isOverwriteable;

    /// <summary>
    /// OnValidate sets this field, so any value typed into the Inspector is overwritten.
    /// </summary>
    public int layerIndex;

    public bool emitsLight;

    public void OnValidate()
    {
        type = ItemType.Tile;

        switch (layer)
        {
            case LayerType.Floor:
                layerIndex = 0;
                break;

            case LayerType.Collision:
                layerIndex = 1;
                break;
        }
    }
}
[System.Serializable]
public enum ToolType
{
	Pickaxe,
	Shovel,
	Axe,
	Weapon,
	Hoe,
	None

}

/// <summary>
/// A single possible drop, pairing an item with a float probability.
/// </summary>
[System.Serializable]
public class LootItem
{
    public ItemObject item;
    public float probability;
}
