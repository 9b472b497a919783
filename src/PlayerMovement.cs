/*
 * Moves the player from raw axis input and picks its sprite and speed from the tile under it.
 * UpdatePlayerSprite, fired through GameEvents, sets the swimming flag, then swaps the equipment
 * sprites that read it, then recomputes moveSpeed. FixedUpdate moves the transform by the clamped
 * input each step, and the pause event stops both input reading and movement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class PlayerMovement : MonoBehaviour
{

    public float defaultMoveSpeed = 5f;
    public float moveSpeed = 5f;

    public Rigidbody2D rb;

    Vector2 movement;
    Vector3 mousePosition;

    public bool isPlayerSwimming;

    public TileBase waterTile;
    public TileBase tileStandingOn;

    public Sprite playerDefaultSprite;
    public Sprite playerSwimmingSprite;

    public List<TileAndSpeed> TileAndSpeedList;

    private bool pauseInput;

    public void Awake() {
        GameEvents.current.onSetPauseInput += SetPauseInput;
        GameEvents.current.onUpdatePlayerSprite += UpdatePlayerSprite;
    }

    public void SetPauseInput(bool ispause) {
        pauseInput = ispause;
    }

    public void UpdateEquipmentSprites() {
        CombatSystem combat = GetComponent<CombatSystem>();
        // Names and types are matched by index, and each name must be a child object of Player.
        List<string> slotName = new List<string>() {"Helmet", "Chestplate", "Greaves", "Shield", "Cloak"};
        List<EquipmentType> slotType = new List<EquipmentType>() {EquipmentType.Helmet, EquipmentType.Chestplate, EquipmentType.Greaves, EquipmentType.Shield, EquipmentType.Cloak};

        for (int i = 0; i < slotName.Count; i++) {
            GameObject slotObject = GameObject.Find("Player/" + slotName[i]);
            if (isPlayerSwimming) {
                if (combat.EquipmentContainer[slotType[i]] != null) {
                    slotObject.GetComponent<SpriteRenderer>().sprite = combat.EquipmentContainer[slotType[i]].playerWearingSwimmingSprite;
                } else {
                    slotObject.GetComponent<SpriteRenderer>().sprite = null;
                }
            } else {
                if (combat.EquipmentContainer[slotType[i]] != null) {
                    slotObject.GetComponent<SpriteRenderer>().sprite = combat.EquipmentContainer[slotType[i]].playerWearingSprite;
                } else {
                    slotObject.GetComponent<SpriteRenderer>().sprite = null;
                }
            }            
        }
    }

    public void UpdatePlayerSprite(TileBase tile) {
        tileStandingOn = tile;
        Sprite newSprite;

        if (tile == waterTile) {
            isPlayerSwimming = true;
            newSprite = playerSwimmingSprite;
        } else {
            isPlayerSwimming = false;
            newSprite = playerDefaultSprite;
        }

        // The swimming flag is set before this call because UpdateEquipmentSprites chooses
        // swimming or normal sprites from it.
        UpdateEquipmentSprites();

        UpdatePlayerSpeed(tile);

        GetComponent<SpriteRenderer>().sprite = newSprite;
    }

    public void UpdatePlayerSpeed(TileBase tile) {
        moveSpeed = defaultMoveSpeed;
        foreach (TileAndSpeed ts in TileAndSpeedList) {
            if (ts.tile == tile) {
                // Only the first matching entry applies; a tile with no entry keeps the default
                // speed.
                moveSpeed = defaultMoveSpeed * ts.speed;
                break;
            }
        }

        // mobility is a percentage and the shield halves what is left: default 5, tile factor 0.5,
        // mobility 80 and shield up give 5 × 0.5 × 0.8 × 0.5 = 1.0.
        moveSpeed *= (GetComponent<CombatSystem>().mobility / 100f);

        if (GetComponent<CombatSystem>().isShieldUp) {
            moveSpeed *= 0.5f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pauseInput) {
            return;
        }

        movement.x = Input.GetAxisRaw("Horizontal");
        movement.y = Input.GetAxisRaw("Vertical");
    }

    public void FixedUpdate() {
        if (pauseInput) {
            return;
        }

        float playerMoveX = (movement.x * moveSpeed);
        float playerMoveY = (movement.y * moveSpeed);

        Vector3 newPos = new Vector3(playerMoveX, playerMoveY, 0f);
        // Clamping to moveSpeed keeps diagonals from being faster: input (1, 1) at speed 5 is (5,
        // 5), length 7.07, cut to 5; the fixed 0.02 factor then gives 0.1 units per step.
        rb.transform.position += Vector3.ClampMagnitude(newPos, moveSpeed) * 0.02f;

    }
}
