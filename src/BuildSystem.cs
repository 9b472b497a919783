/*
 * Lets the player mine, convert and place tiles on a set of tilemaps around a cursor cell kept
 * within reach. Each frame Update turns the mouse position into a cell. UpdateMouseCell clamps
 * that cell and finds the topmost tile there, and UpdateSelectedItem maps that tile to its item
 * definition in selectedItem. Holding the left button runs HoldingLeftClick, which accumulates
 * mining time and calls BreakTile to remove the tile, wear the tool and drop items. The right
 * button goes to RightClick, which converts a tile with a tool or places one. The previous* fields
 * keep last frame's values so that each change is handled once, and pauseInput, set through
 * GameEvents, stops all input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BuildSystem : MonoBehaviour
{
	public bool pauseInput;
	public GameObject highlight;
	public GameObject player;
	public List<Tilemap> tilemaps;
	public Tilemap selectedTilemap;
	public TileBase selectedTile;
	TileBase previousSelectedTile;

	public Vector3Int playerGridPos;
	public Vector3Int mouseCell;
	Vector3Int previousMouseCell;
	public int reach = 1;
	public float miningSpeed = 1f;
	
	public Sprite highlightSpriteDefault;
	public Color highlightDefaultColor;
	public List<Sprite> crackingSprites;
	public int currentCrackingSprite;
	public float timeHoldingLeftClick = 0f;

	public GameObject entityParent;
	public GameObject groundItem;
	public ParticleSystem miningParticleSystem;

	public InventoryObject inventory;
	public ItemObject selectedItem;
	public TileObject selectedItemTile;

	public TileBase previousTileAtPlayerPosition;
	
	public Animation hand;

	/// <summary>
	/// Rounds to the nearest multiple of n; for x = 7.4 and n = 5, 7.4 / 5 = 1.48 rounds to 1,
	/// giving 5.
	/// </summary>
	int roundToNearestN(float x, int n) // outputs multiple of base n
	{
		return n * Mathf.RoundToInt(x / n);
	}

	public void Awake()
	{
		// GameEvents.current must already exist when this runs.
		GameEvents.current.onSetPauseInput += SetPauseInput;
	}

	public void SetPauseInput(bool ispause)
	{
		pauseInput = ispause;
	}

	/// <summary>
	/// Relies on selectedItem being the TileObject of the tile being broken, as UpdateSelectedItem
	/// leaves it.
	/// </summary>
	public void BreakTile(Tilemap map, Vector3Int cell)
	{
		// Only a tool in the selected slot wears down, and the slot is emptied when its durability
		// reaches exactly zero.
		if(inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].item != null && inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].item.type == ItemType.Tool)
		{
			inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability -= 1;

			if(inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability == 0)
			{
				inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].item = null;
				inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].amount = 0;
				inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability = 0;
			}
			
			this.GetComponent<InventorySystem>().UpdateHotbar();
			this.GetComponent<InventorySystem>().UpdateInventoryDisplay(inventory);
		}

		map.SetTile(cell, null);
		
		// Each drop entry is rolled on its own, so one break can give several items or none; a
		// probability of 1 always drops.
		for(int i = 0; i < ((TileObject)selectedItem).itemsToGive.Count; i++)
			if(UnityEngine.Random.value <= ((TileObject)selectedItem).itemsToGive[i].probability)
			{
				ItemObject item = ((TileObject)selectedItem).itemsToGive[i].item;
				var pos = new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);
				DropItem(item, 0, pos);
			}
		
		GameEvents.current.BreakTile(cell);

		// The cell is now empty or shows a lower layer, so the selection and its item are
		// recomputed before the next mining step.
		UpdateMouseCell();
		UpdateSelectedItem();
		StartCoroutine(FlashHighlight(Color.red));
	}

	public void DropItem(ItemObject item, int durability, Vector3 pos)
	{
		GameObject obj = Instantiate(groundItem);
		obj.transform.parent = entityParent.transform;

		obj.GetComponent<GroundItemScript>().item = item;
		obj.GetComponent<GroundItemScript>().durability = durability;
		
		// Offsets of up to half a unit from the cell centre keep dropped items inside the broken
		// cell.
		var x = UnityEngine.Random.Range(-0.5f, 0.5f);
		var y = UnityEngine.Random.Range(-0.5f, 0.5f);
		obj.transform.position = new Vector3(pos.x + x, pos.y + y, 0);
	}

	IEnumerator FlashHighlight(Color color)
	{
		// Restores the configured default colour, not whatever colour was showing before the
		// flash.
		var oldColor = highlightDefaultColor;

		highlight.GetComponent<SpriteRenderer>().color = color;
		yield return new WaitForSeconds(0.1f);
		highlight.GetComponent<SpriteRenderer>().color = oldColor;
	}

	IEnumerator HoldingLeftClick()
	{
		highlight.GetComponent<SpriteRenderer>().sprite = highlightSpriteDefault;

		// A tile with zero mining time breaks on the click itself, and the loop below then ends at
		// once because 0 < 0 is false.
		if(selectedTile != null && ((TileObject)selectedItem).miningTime == 0 && !((TileObject)selectedItem).unbreakable)
		{
			BreakTile(selectedTilemap, mouseCell);
		}

		timeHoldingLeftClick = 0f;
		
		// Runs once per frame. After a break the time is reset, so if a tile remains on another
		// layer of the same cell, mining carries on with it.
		while(!pauseInput && selectedTile != null && timeHoldingLeftClick < ((TileObject)selectedItem).miningTime && !((TileObject)selectedItem).unbreakable)
		{
			if(!hand.isPlaying) hand.Play("HoldingLeftClick");
			// Emits new mining particles only while fewer than 5 are alive, which keeps the count
			// small.
			if(miningParticleSystem.particleCount < 5)
			{
				ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
				emitParams.position = tilemaps[0].GetComponentInParent<Grid>().GetCellCenterWorld(mouseCell);
				for(int i = 0; i < 5; i++)
				{
					emitParams.velocity = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f);
					miningParticleSystem.Emit(emitParams, 1);
				}
			}

			float speedModifier = 1.0f;

			if(inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Tool)
			{
				var toolUsed = ((ToolObject)inventory.itemInHand).toolType;
				var targetTool = ((TileObject)selectedItem).toolUsed;

				if(toolUsed == targetTool)
				{
					speedModifier = ((ToolObject)inventory.itemInHand).miningSpeedModifier;
				}
			}

			// Time advances only if the tile needs no tool, or if the held tool has the matching
			// type and a high enough mining level; otherwise holding does nothing.
			if(!((TileObject)selectedItem).mustUseTool || (inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Tool && ((ToolObject)inventory.itemInHand).toolType == ((TileObject)selectedItem).toolUsed && ((TileObject)selectedItem).miningLevelRequired <= ((ToolObject)inventory.itemInHand).miningLevel))
			timeHoldingLeftClick += Time.deltaTime * speedModifier;
			
			int previousCrackingSprite = currentCrackingSprite;
			// Maps progress to a cracking frame; with miningTime 2, four sprites and 1.1 seconds
			// held, 1.1 / 2 x 4 = 2.2 floors to frame 2. Reaching the sprite count means the full
			// time has passed.
			currentCrackingSprite = (int)Math.Floor(timeHoldingLeftClick/((TileObject)selectedItem).miningTime*crackingSprites.Count);
			
			if(currentCrackingSprite != previousCrackingSprite)
			{
				if(currentCrackingSprite >= crackingSprites.Count)
				{
					BreakTile(selectedTilemap, mouseCell);
					highlight.GetComponent<SpriteRenderer>().sprite = highlightSpriteDefault;
					timeHoldingLeftClick = 0f;
				}
				else highlight.GetComponent<SpriteRenderer>().sprite = crackingSprites[currentCrackingSprite];
			}

			yield return null;
		}
	}

	void UpdateSelectedItem()
	{
		// Needs a SaveFileManager on the main camera.
		var itemList = Camera.main.GetComponent<SaveFileManager>().itemList;

		if(selectedTile == null)
		{
			selectedItem = null;
			return;
		}

		// The first tile item whose origin tiles include the selected tile wins; if none matches,
		// an error is logged and the item is cleared.
		for(int i = 0; i < itemList.Count; i++)
		{
			if(itemList[i].type == ItemType.Tile)
			{
				if(((TileObject)itemList[i]).originTiles.Contains(selectedTile))
				{
					selectedItem = itemList[i];
					return;
				}
			}
		}

		Debug.LogError("ITEM (Origin Tile: " + selectedTile + ") NOT FOUND IN ITEM LIST");
		selectedItem = null;
	}

	// Update is called once per frame
	void Update()
	{
		if(pauseInput) return;
		
		Vector3 cellPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Subtracting 0.5 before rounding maps a world position to the cell it lies in; x = 3.2
		// and x = 3.7 both give cell 3.
		mouseCell =  new Vector3Int(Mathf.RoundToInt(cellPosition.x - 0.5f), Mathf.RoundToInt(cellPosition.y - 0.5f), 0);
		playerGridPos = new Vector3Int(Mathf.RoundToInt(player.GetComponent<Renderer>().bounds.center.x - 0.5f), Mathf.RoundToInt(player.GetComponent<Renderer>().bounds.center.y - 0.5f), Mathf.RoundToInt(player.GetComponent<Renderer>().bounds.center.z));
		
		// Distance is measured in a straight line while UpdateMouseCell clamps each axis, so a
		// diagonal cell at reach 1 (distance about 1.41) is refreshed every frame, which keeps the
		// clamp current as the player moves.
		if(mouseCell != previousMouseCell || Vector3.Distance(mouseCell, playerGridPos) > reach)
		{
			UpdateMouseCell();
		}

		if(selectedTile != previousSelectedTile)
		{
			UpdateSelectedItem();
		}

		// Started by name so that the string-based StopCoroutine calls can stop it.
		if(Input.GetMouseButtonDown(0)) StartCoroutine("HoldingLeftClick");
		if(Input.GetMouseButtonUp(0))
		{
			StopCoroutine("HoldingLeftClick");
			highlight.GetComponent<SpriteRenderer>().sprite = highlightSpriteDefault;
			timeHoldingLeftClick = 0f;
		}
		if(Input.GetMouseButtonDown(1)) 
		{
			GameEvents.current.InteractWithTile(mouseCell);
			RightClick();
		}

		// Only the first tilemap is checked for the tile under the player, and the event fires
		// only when that tile changes.
		var tileAtPlayerPosition = tilemaps[0].GetTile(playerGridPos);
		if(tileAtPlayerPosition != previousTileAtPlayerPosition)
		{
			GameEvents.current.UpdatePlayerSprite(tileAtPlayerPosition);
		}

		// Stored last so that next frame's comparisons see this frame's values.
		previousMouseCell = mouseCell;
		previousSelectedTile = selectedTile;
		previousTileAtPlayerPosition = tileAtPlayerPosition;
	}

	public void RightClick()
	{
		hand.Play("HoldingLeftClick");

		if(inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Tool)
		{
			var handToolObject = ((ToolObject)inventory.itemInHand);
			// A tool that can change no tiles does nothing more, and it does not place a tile
			// either.
			if(handToolObject.tilesCanBeChanged.Count == 0) return;
			Tilemap targetMap = null;
			int tileIndex = 0;
			TileBase targetTile = null;

			// When several layers hold a convertible tile, the last one in list order wins.
			foreach(Tilemap map in tilemaps)
			{
				if(map.GetTile(mouseCell) == null) continue;

				targetTile = map.GetTile(mouseCell);
				if(handToolObject.tilesCanBeChanged.Contains(targetTile))
				{
					tileIndex = handToolObject.tilesCanBeChanged.IndexOf(targetTile);
					targetMap = map;
				}
			}

			if(targetMap != null)
			{
				// The result is read from the same index in tilesCanBeChangedResults, so the two
				// lists are used as parallel lists.
				targetMap.SetTile(mouseCell, handToolObject.tilesCanBeChangedResults[tileIndex]);

				inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability -= 1;

				if(inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability == 0)
				{
					inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].item = null;
					inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].amount = 0;
					inventory.Container[this.GetComponent<InventorySystem>().selectedSlotIndex].durability = 0;
				}
				
				this.GetComponent<InventorySystem>().UpdateHotbar();

				StartCoroutine(FlashHighlight(Color.green));
				// Returning here keeps a tool use from also placing a tile.
				return;
			}
		}

		if(inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Tile)
		{
			var placedTileObject = ((TileObject)inventory.itemInHand);
			// An empty list allows placement anywhere; otherwise the tile on the first tilemap
			// must be in the list.
			if(placedTileObject.tileMustBePlacedOn.Count != 0 && !placedTileObject.tileMustBePlacedOn.Contains(tilemaps[0].GetTile(mouseCell))) return;

			UpdateSelectedItem();
			// This is the item of the tile already under the cursor, and its isOverwriteable flag
			// decides whether placement may replace that tile.
			var itemToBePlaced = selectedItem;
			Tilemap targetMap;

			if(tilemaps[placedTileObject.layerIndex].GetTile(mouseCell) == null || ((TileObject)itemToBePlaced).isOverwriteable)
			{
				inventory.RemoveItem(placedTileObject, 1);
				
				targetMap = tilemaps[placedTileObject.layerIndex];
				targetMap.SetTile(mouseCell, placedTileObject.placementTile);
				
				StartCoroutine(FlashHighlight(Color.green));
				
				// The refresh after placing is not a move onto a new cell, so it places nothing more.
				previousMouseCell = mouseCell;
				UpdateMouseCell();
				UpdateSelectedItem();
			}
		}
	}

	void UpdateMouseCell()
	{
		// Flips the player to face the centre of the cursor cell.
		if(mouseCell.x + 0.5f < player.transform.position.x) player.transform.localScale = new Vector3(-1, 1, 1);
		else player.transform.localScale = new Vector3(1, 1, 1);

		// Clamps each axis separately; with the player at (10, 5), reach 1 and the mouse at (14,
		// 3), the cell becomes (11, 4).
		if(Math.Abs(mouseCell.x - playerGridPos.x) > reach)
		{
			if(mouseCell.x > playerGridPos.x) mouseCell.x = playerGridPos.x + reach;
			if(mouseCell.x < playerGridPos.x) mouseCell.x = playerGridPos.x - reach;
		}

		if(Math.Abs(mouseCell.y - playerGridPos.y) > reach)
		{
			if(mouseCell.y > playerGridPos.y) mouseCell.y = playerGridPos.y + reach;
			if(mouseCell.y < playerGridPos.y) mouseCell.y = playerGridPos.y - reach;
		}
		
		// Moving to another cell cancels any mining in progress.
		if(mouseCell != previousMouseCell) StopCoroutine("HoldingLeftClick");
		
		selectedTile = null;
		// Later tilemaps override earlier ones, so the last non-empty layer sets selectedTile and
		// selectedTilemap; if every layer is empty, selectedTilemap keeps its old value.
		for(int i = 0; i < tilemaps.Count; i++)
		{
			if(tilemaps[i].GetTile(mouseCell) != null)
			{
				selectedTile = tilemaps[i].GetTile(mouseCell);
				selectedTilemap = tilemaps[i];
			}
			
			highlight.transform.position = new Vector3(mouseCell.x + 0.5f, mouseCell.y + 0.5f, 0);
		}

		// Holding the button while moving restarts mining on the new cell, allowing drag-mining.
		// On the frame the button goes down, Update starts it instead.
		if(Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && mouseCell != previousMouseCell)
		{
			UpdateSelectedItem();
			StartCoroutine("HoldingLeftClick");
		}

		// Holding the right button repeats RightClick on each new cell, so tiles can be placed or
		// converted by dragging.
		if(Input.GetMouseButton(1) && !Input.GetMouseButtonDown(1) && mouseCell != previousMouseCell)
		{
			RightClick();
		}
	}
}
