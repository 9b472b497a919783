/*
 * Runs the player's survival and combat state: health, hunger, equipment stats, shield, attacks
 * and death. Start launches a loop that drains hunger and then health, and loads armour from
 * inventory slots 20–24 into EquipmentContainer, whose modifiers set the stats that scale outgoing
 * damage and divide incoming damage. Update reads input to raise the shield, eat or attack.
 * AddHealthPoints and AddHungerPoints clamp values, emit particles and refresh the bars; the
 * refresh starts healing when hunger is full, or calls KillPlayer when health drops below 1.
 * KillPlayer stores the inventory in a gravestone container file and respawns the player with full
 * stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class CombatSystem : MonoBehaviour
{
    public GameObject deathPanel;
    /// <summary>
    /// Shared by the health and hunger bars: the lowest value shows index 0 and a full bar shows
    /// the last sprite.
    /// </summary>
    public List<Sprite> healthbarSprites;
    public GameObject healthbar;
    public GameObject hungerbar;
    /// <summary>
    /// Set when a HealPlayer coroutine starts and cleared when it ends, so repeated bar refreshes
    /// never run two healing loops at once.
    /// </summary>
    bool isHealingPlayer = false;
    public float healingInterval;
    public TileBase gravestone;
    public GameObject highlight;

    /// <summary>
    /// Seconds per point of hunger lost; healthLossInterval is seconds per point of health lost
    /// once hunger has reached 0.
    /// </summary>
    public float hungerLossInterval;
    public float healthLossInterval;

    public int playerHealthMax;
    public int playerHealth;

    public int playerHunger;
    public int playerHungerMax;

    public InventorySystem inventorySystem;
    public InventoryObject inventory;

    public GameObject shieldGameObject;
    /// <summary>
    /// Set while left shift holds the shield up; Space does nothing while it is true.
    /// </summary>
    public bool isShieldUp;

    /// <summary>
    /// True from an attack until its cooldown wait ends; blocks new attacks and raising the shield.
    /// </summary>
    public bool coolDown;
    public float defaultCooldown = 0.5f;

    public GameObject attackPrefab;
    public Animation hand;
    public GameObject attackCooldownIndicator;

    public ParticleSystem healthParticleSystem;
    public ParticleSystem hungerParticleSystem;
    /// <summary>
    /// All five keys exist from the start, with null meaning nothing equipped, so LoadEquipment can
    /// assign by key and UpdateEquipment can skip empty entries.
    /// </summary>
    public Dictionary<EquipmentType, EquipmentObject> EquipmentContainer = new Dictionary<EquipmentType, EquipmentObject>()
    {
        { EquipmentType.Helmet, null },
        { EquipmentType.Chestplate, null },
        { EquipmentType.Greaves, null },
        { EquipmentType.Shield, null },
        { EquipmentType.Cloak, null }
        
    };
    /// <summary>
    /// Stats are percentages where 100 is neutral: incoming damage is multiplied by 100/protection
    /// and tool damage by strength/100. In this class mobility and stealth only reach the stat
    /// panel.
    /// </summary>
    public int protection;
    public int mobility;
    public int stealth;
    public int strength;
    public GameObject statPanel;
    /// <summary>
    /// Rebuilds the four stats from 100 plus every equipped item's modifiers, redraws the player
    /// sprite, then writes the stats to the panel. Resetting to 100 first keeps repeated calls from
    /// stacking bonuses.
    /// </summary>
    public void UpdateEquipment()
    {

        // Compares a stat with the neutral 100: a helmet giving +20 protection shows 120 in blue,
        // a cloak giving -10 stealth shows 90 in red, and exactly 100 is black.
        string getStatColor(int stat)
        {
            if(stat > 100)
            {
                return "blue";
            }
            else if(stat < 100)
            {
                return "red";
            }
            else
            {
                return "black";
            }
        }
        Debug.Log("Updating equipment");

        protection = 100;
        mobility = 100;
        stealth = 100;
        strength = 100;

        foreach(KeyValuePair<EquipmentType, EquipmentObject> item in EquipmentContainer)
        {
            if (item.Value == null) continue;
            EquipmentObject equip = item.Value;
            protection += equip.protection;
            mobility += equip.mobility;
            stealth += equip.stealth;
            strength += equip.strength;
        }
        // PlayerMovement redraws the sprite for the tile the player stands on, after the stats
        // have been recomputed.
        PlayerMovement playerMovement = gameObject.GetComponent<PlayerMovement>();
        playerMovement.UpdatePlayerSprite(playerMovement.tileStandingOn);
        // The panel's children must be ordered Strength, Protection, Mobility, Stealth; each value
        // sits inside a rich-text color tag.
        statPanel.transform.GetChild(0).GetComponentInChildren<Text>().text = $"Strength:<color={getStatColor(strength)}>{strength}</color>";
        statPanel.transform.GetChild(1).GetComponentInChildren<Text>().text = $"Protection:<color={getStatColor(protection)}>{protection}</color>";
        statPanel.transform.GetChild(2).GetComponentInChildren<Text>().text = $"Mobility:<color={getStatColor(mobility)}>{mobility}</color>";
        statPanel.transform.GetChild(3).GetComponentInChildren<Text>().text = $"Stealth:<color={getStatColor(stealth)}>{stealth}</color>";
    }
    /// <summary>
    /// Equipment is applied in Start, so the stats are set before the first Update can attack or
    /// take damage.
    /// </summary>
    void Start()
    {
        StartCoroutine(HungerLoss());
        LoadEquipment();
        
    }
    /// <summary>
    /// Endless loop. While hunger is above 0 it waits hungerLossInterval and removes 1 hunger; at 0
    /// it waits healthLossInterval and removes 1 health. Each branch checks again after the wait,
    /// because eating or commands can change hunger during it.
    /// </summary>
    IEnumerator HungerLoss()
    {
        while (true)
        {
            if(playerHunger > 0)
            {
                yield return new WaitForSeconds(hungerLossInterval);
                if(playerHunger > 0)
                AddHungerPoints(-1);
            }
            else
            {
                yield return new WaitForSeconds(healthLossInterval);
                if(playerHunger == 0)
                AddHealthPoints(-1);
            }
        }
        
    }

    /// <summary>
    /// Fires a projectile at the mouse. Unarmed defaults are damage 1, knockback 1, speed 20,
    /// lifetime 0.1 s and the prefab's own sprite. A tool replaces these only if its attackDamage
    /// is positive and its itemUsedUp is either absent or held. Strength scaling applies only in
    /// that branch.
    /// </summary>
    public void Attack()
    {
        float knockback = 1;
        int damage = 1;
        float movementSpeed = 20f;
        float lifeTime = 0.1f;
        Sprite projectileSprite = null;
        // The clip named "Attack" is the default; a tool's customAnimation is looked up on hand by
        // name, so that clip must also be on hand.
        AnimationClip hitAnimation = hand.GetClip("Attack");
        if (inventory.itemInHand != null)
        {
            if (inventory.itemInHand.type == ItemType.Tool && ((ToolObject)inventory.itemInHand).attackDamage > 0)
            {
                if(((ToolObject)inventory.itemInHand).itemUsedUp == null || inventory.GetAmount(((ToolObject)inventory.itemInHand).itemUsedUp) > 0)
                {
                    ToolObject tool = (ToolObject)inventory.itemInHand;
                    projectileSprite = tool.attackSprite;
                    knockback = tool.knockback;
                
                    // The fractional part of attackDamage is the chance to round up. With
                    // attackDamage 2.3, about 70% of attacks add 2 to the base 1 and about 30% add
                    // 3.
                    if (Random.value >= tool.attackDamage - Mathf.FloorToInt(tool.attackDamage))
                    {
                        damage += Mathf.FloorToInt(tool.attackDamage);
                    }
                    else
                    {
                        damage += Mathf.CeilToInt(tool.attackDamage);
                    }
                    // The same random rounding after scaling by strength: damage 3 at strength 150
                    // is 4.5, so it becomes 4 or 5 with equal odds. At strength 100 the damage
                    // stays the same.
                    if (Random.value >= damage * (strength / 100f) - Mathf.FloorToInt(damage * (strength / 100f)))
                    {
                        damage = Mathf.FloorToInt(damage * (strength / 100f));
                    }
                    else
                    {
                        damage = Mathf.CeilToInt(damage * (strength / 100f));
                    }
                
                
                    lifeTime = tool.lifeTime;
                    // Durability is taken from the selected slot; when it reaches 0 the slot is
                    // emptied, so the tool breaks on the attack that uses its last point.
                    InventorySlot slot = inventory.Container[inventorySystem.selectedSlotIndex];
                    slot.durability--;
                    if(slot.durability <= 0)
                    {
                        slot.item = null;
                        slot.amount = 0;
                        slot.durability = 0;
                        
                    }
                    if(tool.itemUsedUp != null)
                    {
                        // Each attack with an ammo-using tool uses one itemUsedUp.
                        inventory.RemoveItem(tool.itemUsedUp, 1);
                    }
                    if(tool.customAnimation != null)
                    {
                        hitAnimation = hand.GetClip(tool.customAnimation.name);
                    }
                    // Refreshes the inventory display after the change to durability and ammo.
                    inventory.UpdateDisplay();
                }
            }
        }
        hand.Play(hitAnimation.name);

        GameObject attack = Instantiate(attackPrefab);


        attack.transform.position = transform.position;


        if (projectileSprite != null)
        {
            attack.GetComponent<SpriteRenderer>().sprite = projectileSprite;

        }

        AttackScript attackScript = attack.GetComponent<AttackScript>();
        attackScript.damage = damage;
        attackScript.movementSpeed = movementSpeed;
        attackScript.lifeTime = lifeTime;
        attackScript.knockback = knockback;
        // The target is the mouse position converted to world space by the main camera.
        attackScript.targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Only objects tagged "enemy" are targets, and source records the player as the one who
        // fired.
        attackScript.targetTag = "enemy";

        attackScript.source = gameObject;
    }

    /// <summary>
    /// Attacks once, then keeps coolDown set, shows the cooldown indicator and hides highlight for
    /// the held tool's attackCooldown, or defaultCooldown for anything that is not a damaging tool.
    /// </summary>
    IEnumerator AttackCoroutine()
    {
        Attack();
        coolDown = true;
        attackCooldownIndicator.SetActive(true);
        highlight.SetActive(false);
        if (inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Tool && ((ToolObject)inventory.itemInHand).attackDamage > 0)
        {
            yield return new WaitForSeconds(((ToolObject)inventory.itemInHand).attackCooldown);
        }
        else
        {
            yield return new WaitForSeconds(defaultCooldown);
        }
        coolDown = false;
        attackCooldownIndicator.SetActive(false);
        highlight.SetActive(true);
        // Update raises the shield only on the frame shift is pressed and not during cooldown, so
        // a shift held through the cooldown is picked up here. Slot 23 is the shield slot.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            if(inventory.Container[23].item != null)
            {
                Vector3 setScale = new Vector3(1F, 1F, 0);
                Vector3 setPosition = new Vector3(-0.1F, -0.1F, 0);
                isShieldUp = true;
                shieldGameObject.transform.localScale = setScale;
                shieldGameObject.transform.localPosition = setPosition;
                // PlayerMovement recomputes speed for the current tile after the shield state
                // changes.
                GetComponent<PlayerMovement>().UpdatePlayerSpeed(GetComponent<PlayerMovement>().tileStandingOn);
            }
            
        }
    }
    /// <summary>
    /// Copies inventory slots 20–24 into EquipmentContainer as Helmet, Chestplate, Greaves, Shield,
    /// Cloak, then recomputes the stats. Any item in those slots must be an EquipmentObject, or the
    /// cast throws InvalidCastException.
    /// </summary>
    void LoadEquipment()
    {
        List<EquipmentType> types = new List<EquipmentType>
        {
            EquipmentType.Helmet,
            EquipmentType.Chestplate,
            EquipmentType.Greaves,
            EquipmentType.Shield,
            EquipmentType.Cloak

        };

        for (int i = 20; i < 25; i++)
        {
            // i - 20 maps slot 20 to Helmet and slot 24 to Cloak.
            EquipmentType equipType = types[i-20];
            ItemObject item = inventory.Container[i].item;
            if (item == null)
            {
                EquipmentContainer[equipType] = null;
            }
            else
            {
                Debug.Log("EQUIPPED: type: " + equipType + "   item:" + item.name );
                EquipmentContainer[equipType] = (EquipmentObject)item;
            }
            
        }
        UpdateEquipment();
    }
    // Update is called once per frame
    void Update()
    {
        // While paused, no shield, eating or attack input is read.
        if (GameEvents.current.pauseGame)
        {
            return;
        }
        // Transforms for the lowered and the raised shield; the raised values match those in
        // AttackCoroutine.
        Vector3 defaultShieldScale = new Vector3(0.7F, 0.7F, 1.0F);
        Vector3 defaultShieldPosition = new Vector3(-0.4F, -0.1F, 1);

        Vector3 isShieldUpScale = new Vector3(1F, 1F, 0);
        Vector3 isShieldUpPosition = new Vector3(-0.1F, -0.1F, 0);
        // Raises only on the press frame, outside cooldown and with something in slot 23.
        if (Input.GetKeyDown(KeyCode.LeftShift) && !coolDown && inventory.Container[23].item != null)
        {
            isShieldUp = true;
            shieldGameObject.transform.localScale = isShieldUpScale;
            shieldGameObject.transform.localPosition = isShieldUpPosition;
            gameObject.GetComponent<PlayerMovement>().UpdatePlayerSpeed(gameObject.GetComponent<PlayerMovement>().tileStandingOn);
        }
        // Lowers only if the shield was raised, so releasing shift after a refused raise changes
        // nothing.
        if (Input.GetKeyUp(KeyCode.LeftShift) && isShieldUp == true)
        {

            isShieldUp = false;
            shieldGameObject.transform.localScale = defaultShieldScale;
            shieldGameObject.transform.localPosition = defaultShieldPosition;
            gameObject.GetComponent<PlayerMovement>().UpdatePlayerSpeed(gameObject.GetComponent<PlayerMovement>().tileStandingOn);


        }

        // Space eats a held consumable when hunger is below max. Otherwise, including with a
        // consumable at full hunger, it starts an attack unless cooling down.
        if (Input.GetKeyDown(KeyCode.Space) && !isShieldUp)
        {
            if(inventory.itemInHand != null && inventory.itemInHand.type == ItemType.Consumable && playerHunger != playerHungerMax)
            {
                AddHungerPoints(((ConsumableObject)inventory.itemInHand).hungerPoints);
                AddHealthPoints(((ConsumableObject)inventory.itemInHand).healthPoints);
                hand.Play("HoldingLeftClick");
                // The item is removed only after its hunger and health values have been read from
                // it.
                inventory.RemoveItem(inventory.itemInHand, 1);
            }
            else
            {
                if (!coolDown)
                {
                    StartCoroutine(AttackCoroutine());
                }
            } 
            
        }
    }

    /// <summary>
    /// Maps health onto a bar sprite: with 5 sprites and 7/10 health, 4 × 0.7 = 2.8 truncates to
    /// index 2. The clamp covers health outside 0..max, which the health command can set.
    /// </summary>
    public void UpdatePlayerHealth()
    {
        int index = (int)((healthbarSprites.Count - 1) * (playerHealth / (float)playerHealthMax));
        index = Mathf.Clamp(index, 0, healthbarSprites.Count - 1);

        healthbar.GetComponent<Image>().sprite = healthbarSprites[index];

        healthbar.GetComponentInChildren<Text>().text = playerHealth.ToString() + "/" + playerHealthMax.ToString();

        // KillPlayer sets health back to max and calls this method again, so once it returns the
        // healing check below finds health full.
        if (playerHealth < 1)
        {
            playerHealth = 0;
            Debug.Log("Player has died");
            KillPlayer();
        }
        if(playerHunger == playerHungerMax)
        {
            if (playerHealth < playerHealthMax && !isHealingPlayer)
            {
                isHealingPlayer = true;
                StartCoroutine(HealPlayer(1f, healingInterval));
            }
        }
    }
    /// <summary>
    /// Positive amounts heal, capped at playerHealthMax. Negative amounts are damage: scaled by
    /// 100/protection with random rounding, and they wear the armour. Zero returns early with no
    /// particles or refresh.
    /// </summary>
    public void AddHealthPoints(int amount)
    {
        if (amount == 0)
        {
            return;
        }
        if (amount < 0)
        {
            // Damage -1 at protection 150 scales to -0.667. Its fractional part, -0.667 - (-1) =
            // 0.333, is the chance to round up to 0, so about one hit in three does no damage and
            // the rest do 1.
            if (Random.value >= amount * (100f / protection) -  Mathf.FloorToInt(amount * (100f / protection)))
            {
                amount = Mathf.FloorToInt(amount * (100f / protection));
            }
            else
            {
                amount = Mathf.CeilToInt(amount * (100f / protection));
            }
            // Each hit takes 1 durability from every occupied armour slot; an item that reaches 0
            // is removed from its slot.
            void DecrementArmourSlot(int slotIndex)
            {              
                if (inventory.Container[slotIndex].item != null)
                {
                    inventory.Container[slotIndex].durability--;
                    if (inventory.Container[slotIndex].durability <= 0)
                    {
                        inventory.Container[slotIndex].item = null;
                        inventory.Container[slotIndex].amount = 0;
                        inventory.Container[slotIndex].durability = 0;
                    }
                }
            }

            // Slots 20, 21, 22 and 24 (helmet, chestplate, greaves, cloak) lose durability; shield
            // slot 23 does not.
            DecrementArmourSlot(20);
            DecrementArmourSlot(21);
            DecrementArmourSlot(22);
            DecrementArmourSlot(24);

            // The hotbar and tooltips are refreshed so they show the new durability.
            inventorySystem.UpdateHotbar();
            GameEvents.current.UpdateToolTips();
        }

        playerHealth += amount;
        if (playerHealth > playerHealthMax)
        {
            playerHealth = playerHealthMax;
        }
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = transform.position;
        
        // For damage, one particle per point after protection scaling, so a hit reduced to 0 emits
        // none. A heal emits the full requested amount even when health is capped.
        for (int i = 0; i < Mathf.Abs(amount); i++)
        {
            emitParams.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
            healthParticleSystem.Emit(emitParams, 1);
        }
        UpdatePlayerHealth();
    }
    /// <summary>
    /// Shows the panel fully opaque and fades it by 0.01 alpha per frame, about 100 frames, then
    /// hides it.
    /// </summary>
    IEnumerator DeathPanel()
    {
        deathPanel.SetActive(true);
        deathPanel.GetComponent<CanvasGroup>().alpha = 1;
        while(deathPanel.GetComponent<CanvasGroup>().alpha > 0)
        {
            deathPanel.GetComponent<CanvasGroup>().alpha -= 0.01f;
            yield return null;
        }
        deathPanel.SetActive(false);
    }
    /// <summary>
    /// Places a gravestone on tilemap Grid/Layer2 at or beside the player and saves the whole
    /// inventory into that cell's container file. It then empties the inventory and respawns the
    /// player with full health and hunger, warping dimension if the spawn point lies in another
    /// one.
    /// </summary>
    public void KillPlayer()
    {
        StartCoroutine(DeathPanel());
        Debug.Log("Player has died!");
        List<ItemObject> itemList = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().itemList;
        Tilemap standingOnLayer = GameObject.Find("Grid/Layer2").GetComponent<Tilemap>();
        Vector3Int tilePos = standingOnLayer.WorldToCell(gameObject.transform.position);
        // If the player's cell holds a tile, the 3×3 block around it is scanned column by column
        // from (-1,-1). The first empty cell is used, and the outer loop condition stops the scan
        // once one is found.
        if(standingOnLayer.GetTile(tilePos) != null)
        {
            bool foundFreeTile = false;
            for (int i = -1; i <= 1 && !foundFreeTile; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    Vector3Int newTilePos = new Vector3Int(tilePos.x + i, tilePos.y + j, tilePos.z);
                    if (standingOnLayer.GetTile(newTilePos) == null)
                    {
                        tilePos = newTilePos;
                        foundFreeTile = true;
                        break;
                    }
                }
            }
        }
        // No free neighbour found: the blocking tile's item is looked up by its origin tile and
        // its drops are spawned before the gravestone replaces it. If no item lists this tile,
        // nothing drops.
        if (standingOnLayer.GetTile(tilePos) != null)
        {
            ItemObject tileItem = null;
            TileBase tileBase = standingOnLayer.GetTile(tilePos);
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].type == ItemType.Tile)
                {
                    if (((TileObject)itemList[i]).originTiles.Contains(tileBase))
                    {
                        tileItem = itemList[i];
                        break;
                    }
                }
            }
            for (int i = 0; tileItem != null && i < ((TileObject)tileItem).itemsToGive.Count; i++)
            {
                ItemObject item = ((TileObject)tileItem).itemsToGive[i].item;
                // Each drop is rolled on its own: with probability 0.25 it drops when Random.value
                // is at most 0.25. Drops appear at the centre of the cell.
                if (Random.value <= ((TileObject)tileItem).itemsToGive[i].probability)
                {
                    Vector3 dropPosition = new Vector3(tilePos.x + 0.5f, tilePos.y + 0.5f, 0);
                    gameObject.GetComponent<BuildSystem>().DropItem(item, 0, dropPosition);
                }
            }
        }
        standingOnLayer.SetTile(tilePos, gravestone);

        string saveFileName = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().SaveFileName;
        string dimension = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().dimension;
        // The file is named after the cell, for example Containers/(3, 4, 0), which ties it to
        // this gravestone within the current save and dimension.
        string containerPath = Application.dataPath + "/SaveFiles/" + saveFileName + "/" + dimension + "/Containers/" + tilePos;

        // Creates the Containers folder if it is missing, because WriteAllText does not create
        // folders.
        System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(containerPath).ToString());
        string output = "";
        // One line per slot: the item's index in itemList and the amount, plus durability when it
        // is not zero, for example "5,1,40". An item that is not found in itemList is written as
        // index -1.
        for (int i = 0; i < inventory.Container.Length; i++)
        {
            output += itemList.IndexOf(inventory.Container[i].item) + ","
                + inventory.Container[i].amount;
            if (inventory.Container[i].durability != 0)
            {
                output += "," + inventory.Container[i].durability;
            }
            output = output + "\n";

        }
        System.IO.File.WriteAllText(containerPath, output);
        Debug.Log("Saved Inventory in Gravestone: " + tilePos + "  path: " + containerPath);

        // The inventory is cleared only after the file has been written, so the saved copy still
        // holds the items.
        inventory.Clear();
        string newDim = "";
        // SaveFileManager returns both the spawn position and, through newDim, the dimension it
        // belongs to.
        this.gameObject.transform.position = GameObject.Find("Main Camera").GetComponent<SaveFileManager>().GetSpawnPoint(out newDim);
        if (newDim != dimension)
        {
            GameObject.Find("Main Camera").GetComponent<TerrainScript>().WarpDimension(newDim);
        }
        playerHealth = playerHealthMax;
        UpdatePlayerHealth();
        playerHunger = playerHungerMax;
        UpdatePlayerHunger();
    }
    /// <summary>
    /// Adds 1 health every interval while hunger is full. With fraction 1, the integer division
    /// playerHealth/playerHealthMax stays 0 until health reaches max, so healing runs until health
    /// is full. Any loss of hunger ends it, and isHealingPlayer is cleared so a later refresh can
    /// start it again.
    /// </summary>
    IEnumerator HealPlayer(float fraction, float interval)
    {
        while(((playerHealth/playerHealthMax) < fraction) && playerHunger == playerHungerMax)
        {
            yield return new WaitForSeconds(interval);
            AddHealthPoints(1);
        }
        isHealingPlayer = false;


    }

    /// <summary>
    /// The index is not clamped here, so playerHunger must be between 0 and playerHungerMax when
    /// this runs; AddHungerPoints keeps it there.
    /// </summary>
    public void UpdatePlayerHunger()
    {
        int index = (int)((healthbarSprites.Count - 1) * (playerHunger / (float)playerHungerMax));

        hungerbar.GetComponent<Image>().sprite = healthbarSprites[index];

        hungerbar.GetComponentInChildren<Text>().text = playerHunger.ToString() + "/" + playerHungerMax.ToString();

        // Mirrors the check in UpdatePlayerHealth, so eating up to full hunger starts healing.
        if (playerHealth < playerHealthMax)
        {
            if (playerHunger == playerHungerMax && !isHealingPlayer)
            {
                isHealingPlayer = true;
                StartCoroutine(HealPlayer(1f, healingInterval));
            }
        }
    }
    /// <summary>
    /// Clamps hunger to 0..playerHungerMax, then emits one particle per requested point even when
    /// clamped. Eating +5 at 9/10 gives 10/10 and 5 particles.
    /// </summary>
    public void AddHungerPoints(int amount)
    {
        if (amount == 0)
        {
            return;
        }
        playerHunger += amount;
        if (playerHunger < 1)
        {
            Debug.Log("hunger is at depleted");
            playerHunger = 0;
        }
        if (playerHunger > playerHungerMax)
        {
            playerHunger = playerHungerMax;
        }
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = transform.position;

        for (int i = 0; i < Mathf.Abs(amount); i++)
        {
            emitParams.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
            hungerParticleSystem.Emit(emitParams, 1);
        }
        UpdatePlayerHunger();
    }
}
