// The scenes and UI prefabs of the game, built in code as Unity's editor would have stored them.
// BuildPrefabs runs once at start-up; BuildMenu (scene 0) and BuildGame (scene 1) run at each scene load.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.LWRP;

public static class Scenes
{
    // UI prefabs that src/ instantiates.
    public static GameObject curtain;
    /// <summary>
    /// Each of these fields is null until BuildPrefabs assigns it. BuildMenu reads playWorldButton
    /// and textBoxPrefab, and BuildGame reads the other six. Calling either scene builder before
    /// BuildPrefabs therefore hands null references to the components it configures.
    /// </summary>
    public static GameObject playWorldButton;
    public static GameObject textBoxPrefab;
    public static GameObject giveItemButtonPrefab;
    public static GameObject craftingSlot;
    public static GameObject storageSlot;
    public static GameObject ingredientSlot;
    public static GameObject containerPanelPrefab;

    // ---------------------------------------------------------------- helpers

    static GameObject Obj(string name, Transform parent)
    {
        // Creates a plain GameObject with an ordinary Transform. It is used for world objects such
        // as cameras, tilemaps and the player's parts, while UI below is used for everything
        // placed under a Canvas.
        GameObject go = new GameObject(name);
        // Passing false for worldPositionStays keeps the new object's local position, rotation and
        // scale at their defaults relative to the parent, instead of preserving a world placement.
        // A null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject UI(string name, Transform parent)
    {
        // Passing typeof(RectTransform) to the constructor gives the object a RectTransform from
        // the start. The Image, Text, Button and layout components added later work with that
        // RectTransform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static Text TextObj(string name, Transform parent, string text)
    {
        GameObject go = UI(name, parent);
        // TextObj and ImageObj return the component, not the GameObject. Callers that need to add
        // more components reach the object through .gameObject or .transform.
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image ImageObj(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        return go.AddComponent<Image>();
    }

    // A button: Image and Button on the object, its label in a child "Text".
    static Button ButtonObj(string name, Transform parent, string label)
    {
        // The object gets its Image before the Button. The label is created afterwards as the
        // button's only child, so it is child 0. Callers wire the returned Button's onClick.
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        TextObj("Text", go.transform, label);
        return b;
    }

    // Pointer enter / exit call the tooltip's MouseOver / MouseNotOver (the `hover` and `leave` actions).
    static void Hover(GameObject go, ToolTipScript tip)
    {
        // In every call in this class, the tooltip passed in sits on the same object that receives
        // the trigger. Hovering a slot therefore drives that slot's own tooltip.
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        trigger.AddListener(EventTriggerType.PointerEnter, tip, "MouseOver");
        trigger.AddListener(EventTriggerType.PointerExit, tip, "MouseNotOver");
    }

    // A storage slot: Image + Button (left click: ClickedSlot(false)), RightClickButtonScript
    // (right click: ClickedSlot(true)), StorageSlotScript, ToolTipScript with hover hooks,
    // child 0 "Image" and child 1 "Text".
    static GameObject SlotObj(string name, Transform parent, InventoryObject inventory, int rank)
    {
        // The tooltip and slot scripts are added before the lines that register listeners pointing
        // at them. The four children follow the fixed order described above, with Image first and
        // Text second.
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        ToolTipScript tip = go.AddComponent<ToolTipScript>();
        StorageSlotScript slot = go.AddComponent<StorageSlotScript>();
        // A null inventory is accepted here. BuildPrefabs passes null and rank 0 for the container
        // slot prefab, while BuildGame passes the shared inventory and the slot's rank.
        slot.inventory = inventory;
        slot.rank = rank;
        // Every slot starts as a plain storage slot. MakeEquipmentSlot is the only place in this
        // class that sets this flag to true.
        slot.isEquipmentSlot = false;
        RightClickButtonScript right = go.AddComponent<RightClickButtonScript>();
        right.rightClick.AddListener(slot, "ClickedSlot", true);
        button.onClick.AddListener(slot, "ClickedSlot", false);
        Hover(go, tip);
        // The clear colour hides the icon until something gives the slot a sprite and a visible
        // colour. The storage slot prefab is the one exception: BuildPrefabs turns its icon white
        // again afterwards.
        Image image = ImageObj("Image", go.transform);
        image.color = Color.clear;
        TextObj("Text", go.transform, "");
        return go;
    }

    // Makes a storage slot an equipment slot: rank 20 + i, its type, an "Underlay" child and an
    // EquipmentSlotScript (added after StorageSlotScript.inventory is set: its OnEnable reads it).
    static void MakeEquipmentSlot(GameObject go, EquipmentType type)
    {
        // GetComponent assumes the object already carries a StorageSlotScript. Both callers create
        // one first, either through SlotObj or through the explicit AddComponent in the equipment
        // hotbar loop. Without it, slot would be null and the next line would throw.
        StorageSlotScript slot = go.GetComponent<StorageSlotScript>();
        slot.isEquipmentSlot = true;
        slot.equipmentType = type;
        // This overwrites any earlier rank. For example, an EquipmentType whose integer value is 3
        // gets rank 23. The equipment hotbar slots never set a rank themselves, so this line is
        // their only rank assignment.
        slot.rank = 20 + (int)type;
        // The Underlay is added after the slot's Image and Text. In slots built by SlotObj it
        // becomes child 2, so the indices of Image (0) and Text (1) do not change.
        Image underlay = ImageObj("Underlay", go.transform);
        // The sprite name is "underlay" followed by the enum member's name, so Helmet looks up
        // "underlayHelmet".
        underlay.sprite = GameAssets.Sprite("underlay" + type);
        EquipmentSlotScript equipment = go.AddComponent<EquipmentSlotScript>();
        equipment.underlay = underlay.gameObject;
    }

    static Camera CameraObj(string name, Vector3 position, float size)
    {
        // Every camera built here starts at the scene root. Only its position and orthographicSize
        // are set; all other Camera settings keep Unity's defaults.
        GameObject go = Obj(name, null);
        go.transform.position = position;
        Camera cam = go.AddComponent<Camera>();
        // In orthographic mode this value is half the visible height. A size of 5 shows 10 world
        // units from top to bottom.
        cam.orthographicSize = size;
        return cam;
    }

    /// <summary>
    /// BuildGame walks this array three times: for the worn-sprite children of the player, the
    /// equipment hotbar and the inventory's equipment slots. All three groups therefore list the
    /// types in the same sibling order. The later Find("Shield") lookup also depends on Shield
    /// being in this array.
    /// </summary>
    static readonly EquipmentType[] EquipmentOrder =
    {
        EquipmentType.Helmet, EquipmentType.Chestplate, EquipmentType.Greaves, EquipmentType.Shield, EquipmentType.Cloak
    };

    // ---------------------------------------------------------------- prefabs

    public static void BuildPrefabs()
    {
        using (Engine.Prefabs())
        {
            // Loading curtain (GameEvents.DisplayLoadingCurtain): child 0 holds the message.
            curtain = UI("Curtain", null);
            // A black Image under a CanvasGroup at alpha 1 makes the curtain fully opaque as
            // built. The message Text is its only child.
            Image curtainImage = curtain.AddComponent<Image>();
            curtainImage.color = Color.black;
            CanvasGroup group = curtain.AddComponent<CanvasGroup>();
            group.alpha = 1;
            TextObj("Text", curtain.transform, "");

            // Main menu entry of one saved world (MainMenuScript reads children 0, 1 and 2).
            playWorldButton = UI("PlayWorldButton", null);
            // PlayWorldButton sits on the root, but the clickable Button is on the "Name" child,
            // so only the name calls PlayGame. The children come in this order: Name, Last Played,
            // Icon, Delete Button.
            PlayWorldButton play = playWorldButton.AddComponent<PlayWorldButton>();
            GameObject nameObj = UI("Name", playWorldButton.transform);
            Button playButton = nameObj.AddComponent<Button>();
            playButton.onClick.AddListener(play.PlayGame);
            // The Name child carries both the Button and its own Text, with no Image.
            nameObj.AddComponent<Text>().text = "";
            // The label starts with only its prefix. Whoever fills in the entry appends the time.
            TextObj("Last Played", playWorldButton.transform, "Last played: ");
            GameObject iconObj = UI("Icon", playWorldButton.transform);
            iconObj.AddComponent<RawImage>();
            Button deleteButton = ButtonObj("Delete Button", playWorldButton.transform, "Delete");
            deleteButton.onClick.AddListener(play.DeleteWorld);

            // Plain text line of the saved-worlds list.
            textBoxPrefab = UI("TextBox", null);
            // This prefab is a bare root holding a single empty Text, with no children.
            textBoxPrefab.AddComponent<Text>().text = "";

            // Give button of the command panel: one per obtainable item.
            giveItemButtonPrefab = UI("GiveItemButton", null);
            giveItemButtonPrefab.AddComponent<Image>();
            Button giveButton = giveItemButtonPrefab.AddComponent<Button>();
            // The same CommandPanelScript class also drives the command panel in BuildGame.
            // Setting isCommandPanel to false marks this instance as a give button rather than the
            // panel.
            CommandPanelScript give = giveItemButtonPrefab.AddComponent<CommandPanelScript>();
            give.isCommandPanel = false;
            ToolTipScript giveTip = giveItemButtonPrefab.AddComponent<ToolTipScript>();
            Hover(giveItemButtonPrefab, giveTip);
            giveButton.onClick.AddListener(give.GiveItem);
            // The icon is the give button's only child. Unlike slots, it has no Text child.
            ImageObj("Image", giveItemButtonPrefab.transform);

            // Recipe button of the recipe grid.
            craftingSlot = UI("CraftingSlot", null);
            craftingSlot.AddComponent<Image>();
            Button craftSlotButton = craftingSlot.AddComponent<Button>();
            // CraftButtonScript also sits on the Craft Button in BuildGame. This instance is wired
            // to SelectcraftButtonClick, while that one is wired to CraftButtonClick.
            CraftButtonScript craftSlotScript = craftingSlot.AddComponent<CraftButtonScript>();
            ToolTipScript craftTip = craftingSlot.AddComponent<ToolTipScript>();
            Hover(craftingSlot, craftTip);
            craftSlotButton.onClick.AddListener(craftSlotScript.SelectcraftButtonClick);
            ImageObj("Image", craftingSlot.transform);
            Text craftSlotText = TextObj("Text", craftingSlot.transform, "");
            // The Outline goes on the count Text only, not on the icon.
            craftSlotText.gameObject.AddComponent<Outline>();

            // Slot of an open container (its inventory is set by InventorySystem.DisplayContainer).
            storageSlot = SlotObj("StorageSlot", null, null, 0);
            // Shown by default: DisplayContainer sets the icons of filled slots and clears only the empty ones.
            storageSlot.transform.Find("Image").GetComponent<Image>().color = Color.white;

            // Ingredient of the selected recipe.
            ingredientSlot = UI("IngredientSlot", null);
            // The ingredient slot has no Button, so it reacts only to hover through its tooltip.
            // Its children are Image (0) and Text (1).
            ToolTipScript ingredientTip = ingredientSlot.AddComponent<ToolTipScript>();
            Hover(ingredientSlot, ingredientTip);
            ImageObj("Image", ingredientSlot.transform);
            TextObj("Text", ingredientSlot.transform, "");

            // Container panel: child 0 is the slot grid (no Text in it), then the title Text
            // (the first Text in depth order), then the close button.
            containerPanelPrefab = UI("ContainerPanel", null);
            containerPanelPrefab.AddComponent<Image>();
            // DestroyScript receives the prefab's own name. CloseMenuScript is marked deleteMe =
            // true here, while every panel built in BuildGame sets it to false.
            DestroyScript destroy = containerPanelPrefab.AddComponent<DestroyScript>();
            destroy.objectName = "ContainerPanel";
            CloseMenuScript containerClose = containerPanelPrefab.AddComponent<CloseMenuScript>();
            containerClose.deleteMe = true;
            UI("Slots", containerPanelPrefab.transform);
            TextObj("Title", containerPanelPrefab.transform, "");
            Button closeContainer = ButtonObj("Close Button", containerPanelPrefab.transform, "X");
            // The close button is wired to the DestroyScript on the panel root. Clicking X runs
            // DestroyObject on the panel itself rather than deactivating it.
            closeContainer.onClick.AddListener(destroy.DestroyObject);
        }
    }

    // ---------------------------------------------------------------- scene 0: main menu

    public static void BuildMenu()
    {
        // A camera at z = -10 faces +z, so it views the z = 0 plane where the 2D objects sit.
        Camera cam = CameraObj("Main Camera", new Vector3(0, 0, -10), 5);
        // Camera.main finds the camera through the "MainCamera" tag.
        cam.gameObject.tag = "MainCamera";
        // Both menu scripts live on the camera object. The buttons below call into them through
        // onClick.
        MainMenuScript menu = cam.gameObject.AddComponent<MainMenuScript>();
        QuitScript quit = cam.gameObject.AddComponent<QuitScript>();

        GameObject canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();

        TextObj("Title", canvas.transform, "Select a world");
        // The grid starts empty. Its only link to the menu is the saveFilesGrid field set at the
        // end of this method.
        GameObject grid = UI("Save Files Grid", canvas.transform);

        GameObject inputObj = UI("New World Input", canvas.transform);
        inputObj.AddComponent<Image>();
        InputField input = inputObj.AddComponent<InputField>();
        Text inputText = TextObj("Text", inputObj.transform, "");
        // An InputField shows and reads typed text through textComponent, so the Text child must
        // be assigned here.
        input.textComponent = inputText;

        Button create = ButtonObj("Create World Button", canvas.transform, "Create World");
        // Listeners run only on clicks, so it does not matter that they are added before the
        // menu's fields are assigned.
        create.onClick.AddListener(menu.CreateNewWorld);
        Button quitButton = ButtonObj("Quit Button", canvas.transform, "Quit");
        quitButton.onClick.AddListener(quit.QuitGame);

        menu.saveFilesGrid = grid;
        // Both prefab fields come from the statics that BuildPrefabs filled in.
        menu.playWorldButton = playWorldButton;
        // newWorldText receives the InputField's Text child, not the InputField itself.
        menu.newWorldText = inputText;
        menu.textBoxPrefab = textBoxPrefab;
    }

    // ---------------------------------------------------------------- scene 1: the game

    public static void BuildGame()
    {
        // One InventoryObject is handed to the slots, save manager, build, inventory, combat,
        // crafting and spotlight components below, so they all share the same inventory instance.
        InventoryObject inventory = GameAssets.Inventory;

        // GameEvents first: everything else subscribes to GameEvents.current in Awake or Start.
        GameObject eventsObj = Obj("Game Events", null);
        GameEvents events = eventsObj.AddComponent<GameEvents>();

        // Main Camera before the Player, so SaveFileManager.Start (loading the inventory) runs
        // before CombatSystem.Start (reading the worn equipment).
        Camera mainCam = CameraObj("Main Camera", new Vector3(0, 0, -10), 5);
        GameObject camObj = mainCam.gameObject;
        camObj.tag = "MainCamera";
        CameraMovement cameraMovement = camObj.AddComponent<CameraMovement>();
        SaveFileManager sfm = camObj.AddComponent<SaveFileManager>();
        TerrainScript terrain = camObj.AddComponent<TerrainScript>();
        DayNightCycle dayNight = camObj.AddComponent<DayNightCycle>();
        CommandScript command = camObj.AddComponent<CommandScript>();
        SpawningSystem spawning = camObj.AddComponent<SpawningSystem>();
        // No reference to ReplaceStructureTileIDs is kept, and nothing in this method configures
        // it.
        camObj.AddComponent<ReplaceStructureTileIDs>();

        // Tilemaps.
        GameObject gridObj = Obj("Grid", null);
        gridObj.AddComponent<Grid>();
        // Layer1, Layer2 and Background become children 0, 1 and 2 of Grid, and the Grid component
        // gives them their shared cell layout.
        Tilemap layer1 = Obj("Layer1", gridObj.transform).AddComponent<Tilemap>();
        Tilemap layer2 = Obj("Layer2", gridObj.transform).AddComponent<Tilemap>();
        Tilemap background = Obj("Background", gridObj.transform).AddComponent<Tilemap>();

        // This empty root is passed as entityParent to the save manager, the spawning system and
        // the build system.
        GameObject entityParent = Obj("Entity Parent", null);

        // Particle systems and the snow material.
        ParticleSystem healthParticles = Obj("Health Particle System", null).AddComponent<ParticleSystem>();
        ParticleSystem hungerParticles = Obj("Hunger Particle System", null).AddComponent<ParticleSystem>();
        ParticleSystem miningParticles = Obj("Mining Particle System", null).AddComponent<ParticleSystem>();
        ParticleSystem snowParticles = Obj("Snow Particle System", null).AddComponent<ParticleSystem>();
        // Shader.Find looks up the sprite shader by name when this line runs.
        Material snowMaterial = new Material(Shader.Find("Sprites/Default"));
        snowMaterial.name = "Snow";
        // An alpha of 0 makes the snow material start fully transparent.
        snowMaterial.color = new Color(1, 1, 1, 0);

        // Lights.
        GameObject globalLightObj = Obj("Global Light", null);
        Light2D globalLight = globalLightObj.AddComponent<Light2D>();
        // The global light starts at white with intensity 1. The base spotlight next to it starts
        // disabled.
        globalLight.intensity = 1;
        globalLight.color = Color.white;
        Light2D baseSpotlight = Obj("Base Spotlight", null).AddComponent<Light2D>();
        baseSpotlight.enabled = false;
        // GlobalLightScript shares an object with the global light. It receives both lights and
        // the save manager in the field section below.
        GlobalLightScript globalLightScript = globalLightObj.AddComponent<GlobalLightScript>();

        // Tile highlight under the mouse.
        GameObject highlight = Obj("Highlight", null);
        SpriteRenderer highlightRenderer = highlight.AddComponent<SpriteRenderer>();
        Sprite highlightSprite = GameAssets.Sprite("highlight");
        // This same Sprite instance is assigned below as build.highlightSpriteDefault.
        highlightRenderer.sprite = highlightSprite;
        highlightRenderer.color = Color.white;

        // ------------------------------------------------ Player
        GameObject player = Obj("Player", null);
        // Unity tag comparisons are case-sensitive, so code that checks this tag must use the
        // lowercase spelling. Assigning a tag that is not defined in the project throws.
        player.tag = "player";
        Sprite playerSprite = GameAssets.Sprite("player");
        Sprite playerSwimmingSprite = GameAssets.Sprite("playerSwimming");
        player.AddComponent<SpriteRenderer>().sprite = playerSprite;
        Rigidbody2D rb = player.AddComponent<Rigidbody2D>();
        BoxCollider2D box = player.AddComponent<BoxCollider2D>();
        box.isTrigger = false;
        // The collider is solid rather than a trigger and measures 0.8 by 0.8 units, smaller than
        // one unit square.
        box.size = new Vector2(0.8f, 0.8f);
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        BuildSystem build = player.AddComponent<BuildSystem>();
        InventorySystem inventorySystem = player.AddComponent<InventorySystem>();
        CombatSystem combat = player.AddComponent<CombatSystem>();
        SpotlightScript spotlightScript = player.AddComponent<SpotlightScript>();

        // This creates five children named after the enum members, each with an empty
        // SpriteRenderer. They become children 0 to 4 of the player, in EquipmentOrder order.
        foreach (EquipmentType type in EquipmentOrder)
        {
            GameObject worn = Obj(type.ToString(), player.transform);
            worn.AddComponent<SpriteRenderer>();
        }
        // Find matches the child created above by name. If EquipmentOrder lacked Shield, Find
        // would return null and .gameObject would throw.
        GameObject shield = player.transform.Find("Shield").gameObject;
        shield.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        shield.transform.localPosition = new Vector3(-0.4f, -0.1f, 1f);

        // Hand follows the five equipment children, making it child 5 of the player. Spotlight
        // comes next as child 6.
        GameObject handObj = Obj("Hand", player.transform);
        SpriteRenderer handRenderer = handObj.AddComponent<SpriteRenderer>();
        handRenderer.color = Color.clear;
        Animation hand = handObj.AddComponent<Animation>();
        foreach (string clipName in new[] { "Attack", "HoldingLeftClick" })
        {
            // Each clip is created empty, without curves, and registered under the same name it
            // carries.
            AnimationClip clip = new AnimationClip();
            clip.name = clipName;
            hand.AddClip(clip, clipName);
        }

        GameObject spotlightObj = Obj("Spotlight", player.transform);
        Light2D spotlight = spotlightObj.AddComponent<Light2D>();
        spotlight.enabled = false;

        // ------------------------------------------------ minimap and map
        Camera minimapCam = CameraObj("Minimap Camera", new Vector3(0, 0, -10), 16);
        // A 64x64 target gives the camera a square view. In orthographic mode, size 16 spans 32
        // world units each way, which is 2 texture pixels per unit.
        minimapCam.targetTexture = new RenderTexture(64, 64, 0);
        MinimapScript minimap = minimapCam.gameObject.AddComponent<MinimapScript>();
        // In orthographic mode, size 8 centred on (8, 8) with a square 16x16 target covers 0 to 16
        // on both axes, one texture pixel per world unit.
        Camera chunkCam = CameraObj("Chunk Camera", new Vector3(8, 8, -10), 8);
        chunkCam.targetTexture = new RenderTexture(16, 16, 0);

        GameObject map = Obj("Map", null);
        GameObject mapChunks = Obj("Chunks", map.transform);   // MinimapScript.UpdateMap empties this one
        // Pointer is the second child of Map, after Chunks. It is also handed to
        // MapNavigationScript below.
        GameObject pointer = Obj("Pointer", map.transform);
        pointer.AddComponent<SpriteRenderer>().sprite = GameAssets.Sprite("pointer");

        Camera mapCam = CameraObj("Map Camera", new Vector3(0, 0, -10), 100);
        MapNavigationScript mapNavigation = mapCam.gameObject.AddComponent<MapNavigationScript>();
        // A disabled MonoBehaviour gets no Update calls, so map navigation stays idle until
        // something enables it.
        mapNavigation.enabled = false;
        mapNavigation.zoomSpeed = 10;
        mapNavigation.minSize = 20;
        // The map camera's starting size of 100 lies inside the 20 to 200 range set here.
        mapNavigation.maxSize = 200;
        mapNavigation.cam = mapCam;
        mapNavigation.pointer = pointer;
        mapNavigation.panSpeed = 1;
        mapNavigation.cameraZ = -10;

        // ------------------------------------------------ Canvas
        GameObject canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        Transform c = canvas.transform;

        // This Text is later given to DayNightCycle as clockText.
        Text clockText = TextObj("Clock", c, "00:00");
        Text coordinatesText = TextObj("Coordinates", c, "");
        Text statsText = TextObj("Stats Text", c, "");
        // The Text starts disabled. StatsScript on the same object receives it as textBox.
        statsText.enabled = false;
        StatsScript stats = statsText.gameObject.AddComponent<StatsScript>();
        stats.textBox = statsText;
        stats.updateInterval = 0.5f;

        // Health and hunger bars: Image + child Text.
        Image healthbar = ImageObj("Health Bar", c);
        TextObj("Text", healthbar.transform, "");
        Image hungerbar = ImageObj("Hunger Bar", c);
        TextObj("Text", hungerbar.transform, "");
        List<Sprite> healthbarSprites = new List<Sprite>();
        // The loop runs for i = 0 to 10 inclusive, loading 11 sprites named "healthbar0" to
        // "healthbar10".
        for (int i = 0; i <= 10; i++) healthbarSprites.Add(GameAssets.Sprite("healthbar" + i));

        // Player stats (CombatSystem.statPanel: 4 children each holding a Text).
        GameObject statPanel = UI("Stats Panel", c);
        // The children are created in this order: Strength (0), Protection (1), Mobility (2),
        // Stealth (3).
        TextObj("Strength", statPanel.transform, "");
        TextObj("Protection", statPanel.transform, "");
        TextObj("Mobility", statPanel.transform, "");
        TextObj("Stealth", statPanel.transform, "");

        // Hotbar: slot 0 always shows the selected inventory slot.
        GameObject hotbar = UI("Hotbar", c);
        // Hotbar slots share the Image/Text child layout of inventory slots but have no Button,
        // StorageSlotScript or RightClickButtonScript.
        GameObject[] hotbarSlots = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject slot = UI("Hotbar Slot " + i, hotbar.transform);
            slot.AddComponent<Image>();
            ToolTipScript tip = slot.AddComponent<ToolTipScript>();
            Hover(slot, tip);
            Image image = ImageObj("Image", slot.transform);
            image.color = Color.clear;
            TextObj("Text", slot.transform, "");
            hotbarSlots[i] = slot;
        }
        // The slot index label starts out showing "<1>".
        Text slotIndexText = TextObj("Slot Index", c, "<1>");

        // Worn equipment display (ranks 20..24 = sibling index + 20).
        GameObject equipmentHotbar = UI("Equipment Hotbar", c);
        // These slots get no Button and no RightClickButtonScript. StorageSlotScript is added by
        // hand and its inventory set before MakeEquipmentSlot adds EquipmentSlotScript, as that
        // helper requires.
        foreach (EquipmentType type in EquipmentOrder)
        {
            GameObject slot = UI(type.ToString(), equipmentHotbar.transform);
            slot.AddComponent<Image>();
            ToolTipScript tip = slot.AddComponent<ToolTipScript>();
            Hover(slot, tip);
            StorageSlotScript storage = slot.AddComponent<StorageSlotScript>();
            storage.inventory = inventory;
            Image image = ImageObj("Image", slot.transform);
            image.color = Color.clear;
            TextObj("Text", slot.transform, "");
            MakeEquipmentSlot(slot, type);
        }

        // Inventory panel.
        GameObject inventoryPanel = UI("InventoryPanel", c);
        inventoryPanel.AddComponent<Image>();
        inventoryPanel.AddComponent<CloseMenuScript>().deleteMe = false;

        List<GameObject> inventorySlotsUI = new List<GameObject>();
        GameObject slotsParent = UI("Inventory Slots", inventoryPanel.transform);
        // Twenty slots with ranks 0 to 19. For these slots, the position in inventorySlotsUI
        // equals the rank.
        for (int i = 0; i < 20; i++)
            inventorySlotsUI.Add(SlotObj("Slot " + i, slotsParent.transform, inventory, i));
        GameObject equipmentParent = UI("Equipment Slots", inventoryPanel.transform);
        // Five equipment slots are appended, bringing the list to 25 entries. SlotObj gives each
        // one rank 20 + (int)type, and MakeEquipmentSlot sets the same value again.
        foreach (EquipmentType type in EquipmentOrder)
        {
            GameObject slot = SlotObj(type + " Slot", equipmentParent.transform, inventory, 20 + (int)type);
            MakeEquipmentSlot(slot, type);
            inventorySlotsUI.Add(slot);
        }

        // The crafting part, shown and hidden by OpenCrafting / CloseCrafting.
        GameObject craftingPanel = UI("CraftingPanel", inventoryPanel.transform);
        // Both crafting buttons are children of CraftingPanelButton, not of CraftingPanel, so they
        // stay visible while the crafting panel is inactive.
        GameObject craftingPanelButton = UI("CraftingPanelButton", inventoryPanel.transform);
        craftingPanelButton.AddComponent<Image>();
        Button openCrafting = ButtonObj("OpenCrafting", craftingPanelButton.transform, "Open Crafting");
        // The open button activates the crafting panel and calls OpenInventory. The close button
        // deactivates it and calls CloseInventory.
        openCrafting.onClick.AddListener(craftingPanel, "SetActive", true);
        Button closeCrafting = ButtonObj("CloseCrafting", craftingPanelButton.transform, "Close Crafting");
        closeCrafting.onClick.AddListener(craftingPanel, "SetActive", false);
        openCrafting.onClick.AddListener(inventorySystem.OpenInventory);
        closeCrafting.onClick.AddListener(inventorySystem.CloseInventory);

        GameObject recipeGrid = UI("Recipe Grid", craftingPanel.transform);
        GameObject selectedRecipePanel = UI("Selected Recipe Panel", craftingPanel.transform);
        GameObject selectedRecipeSlot = UI("Selected Recipe Slot", selectedRecipePanel.transform);
        ToolTipScript selectedTip = selectedRecipeSlot.AddComponent<ToolTipScript>();
        Hover(selectedRecipeSlot, selectedTip);
        ImageObj("Image", selectedRecipeSlot.transform).color = Color.clear;
        TextObj("Text", selectedRecipeSlot.transform, "");
        Sprite arrow = GameAssets.Sprite("arrow");
        ImageObj("Arrow", selectedRecipePanel.transform).sprite = arrow;
        GameObject ingredientsPanel = UI("Ingredients Panel", selectedRecipePanel.transform);
        // The craft button starts with the label "Items Required".
        Button craftButton = ButtonObj("Craft Button", craftingPanel.transform, "Items Required");
        // This CraftButtonScript instance gets the shared inventory and the CraftButtonClick
        // handler, unlike the craftingSlot prefab's instance.
        CraftButtonScript craftButtonScript = craftButton.gameObject.AddComponent<CraftButtonScript>();
        craftButtonScript.inventory = inventory;
        craftButton.onClick.AddListener(craftButtonScript.CraftButtonClick);
        // The panels are deactivated innermost first, ending with the inventory panel, so the
        // whole inventory UI starts hidden.
        selectedRecipePanel.SetActive(false);
        craftingPanel.SetActive(false);
        inventoryPanel.SetActive(false);

        // Item information panel (middle mouse button).
        GameObject infoPanel = UI("Item Of Interest Panel", c);
        infoPanel.AddComponent<Image>();
        // The info panel's children come in this order: Title (0), Icon Panel (1), Description
        // Panel (2), Close Button (3).
        TextObj("Title", infoPanel.transform, "");
        GameObject iconPanel = UI("Icon Panel", infoPanel.transform);
        ImageObj("Icon", iconPanel.transform);
        GameObject descriptionPanel = UI("Description Panel", infoPanel.transform);
        TextObj("Description", descriptionPanel.transform, "");
        Button closeInfo = ButtonObj("Close Button", infoPanel.transform, "X");
        // The close button does not deactivate infoPanel directly. It calls the GameEvents method
        // with false.
        closeInfo.onClick.AddListener(events, "SetItemOfInterestDisplayActive", false);
        infoPanel.SetActive(false);

        // No reference to this empty object is stored in this method.
        UI("ContainerPanelParent", c);

        // Command panel ("." opens it).
        GameObject commandPanel = UI("Command Panel", c);
        commandPanel.AddComponent<Image>();
        CommandPanelScript commandPanelScript = commandPanel.AddComponent<CommandPanelScript>();
        commandPanelScript.isCommandPanel = true;
        // The command panel receives the give-button prefab that BuildPrefabs created.
        commandPanelScript.giveItemButtonPrefab = giveItemButtonPrefab;
        commandPanel.AddComponent<CloseMenuScript>().deleteMe = false;
        // Grid is the panel's child 0 and starts empty.
        UI("Grid", commandPanel.transform);
        GameObject commandInputObj = UI("Input Field", commandPanel.transform);
        commandInputObj.AddComponent<Image>();
        InputField commandInput = commandInputObj.AddComponent<InputField>();
        Text commandInputText = TextObj("Text", commandInputObj.transform, "");
        commandInput.textComponent = commandInputText;
        // Unity's InputField raises onEndEdit when editing finishes, and that event is routed to
        // CommandScript's InputCommand.
        commandInput.onEndEdit.AddListener(command, "InputCommand");
        // CommandScript later receives the GameObjects of this Text and of the input Text, not the
        // components themselves.
        Text commandFeedback = TextObj("Feedback", commandPanel.transform, "");
        commandPanel.SetActive(false);

        // Options panel (Escape).
        GameObject optionsPanel = UI("Options Panel", c);
        optionsPanel.AddComponent<Image>();
        optionsPanel.AddComponent<CloseMenuScript>().deleteMe = false;
        Button resume = ButtonObj("Resume Button", optionsPanel.transform, "Resume");
        // The Resume button has two listeners: one resumes input through GameEvents and the other
        // hides the options panel.
        resume.onClick.AddListener(events.ResumeInput);
        resume.onClick.AddListener(optionsPanel, "SetActive", false);
        Button saveAndQuit = ButtonObj("Save And Quit Button", optionsPanel.transform, "Save and Quit");
        saveAndQuit.onClick.AddListener(sfm.SaveAndQuit);
        optionsPanel.SetActive(false);

        // Map panel (M).
        GameObject mapPanel = UI("Map Panel", c);
        mapPanel.AddComponent<CloseMenuScript>().deleteMe = false;
        Image mapImage = ImageObj("Map Image", mapPanel.transform);
        GameObject sliderObj = UI("Zoom Slider", mapPanel.transform);
        Slider slider = sliderObj.AddComponent<Slider>();
        slider.minValue = 0;
        slider.maxValue = 1;
        // InverseLerp(20, 200, 100) = (100 - 20) / 180 ≈ 0.444, so the slider starts at the map
        // camera's current size.
        slider.value = Mathf.InverseLerp(mapNavigation.minSize, mapNavigation.maxSize, mapCam.orthographicSize);
        SliderScript sliderScript = sliderObj.AddComponent<SliderScript>();
        sliderScript.cam = mapCam;
        // Slider changes go to SliderScript, which holds the same map camera that
        // MapNavigationScript drives.
        slider.onValueChanged.AddListener(sliderScript, "OnValueChanged");
        mapNavigation.slider = slider;
        mapNavigation.renderImage = mapImage;
        mapPanel.SetActive(false);

        // Death panel.
        GameObject deathPanel = UI("Death Panel", c);
        deathPanel.AddComponent<Image>().color = Color.black;
        // An alpha of 0 makes the death panel start fully transparent, and it is also inactive.
        deathPanel.AddComponent<CanvasGroup>().alpha = 0;
        TextObj("Text", deathPanel.transform, "You died");
        deathPanel.SetActive(false);

        GameObject attackCooldownIndicator = UI("Attack Cooldown Indicator", c);
        attackCooldownIndicator.AddComponent<Image>();
        attackCooldownIndicator.SetActive(false);

        // Cursor: child 0 the dragged item's icon, child 1 its count, child 2 the tooltip
        // background with a layout child holding the tooltip text.
        GameObject mouseSprite = UI("Mouse Sprite", c);
        ImageObj("Icon", mouseSprite.transform).color = Color.clear;
        TextObj("Count", mouseSprite.transform, "");
        // The tooltip background starts clear. Its layout child holds the tooltip Text.
        Image toolTipBackground = ImageObj("ToolTip", mouseSprite.transform);
        toolTipBackground.color = Color.clear;
        GameObject toolTipLayout = UI("Layout", toolTipBackground.transform);
        toolTipLayout.AddComponent<HorizontalLayoutGroup>();
        TextObj("Text", toolTipLayout.transform, "");

        // ------------------------------------------------ fields
        events.mapPanel = mapPanel;
        events.optionsPanel = optionsPanel;
        events.commandPanel = commandPanel;
        events.inventoryPanel = inventoryPanel;
        events.curtain = curtain;
        // The main camera starts at size 5, inside the range of 2 to 10 set here.
        events.cameraMaxSize = 10;
        events.cameraMinSize = 2;

        cameraMovement.target = player.transform;
        cameraMovement.smoothing = 0.1f;

        sfm.terrainScript = terrain;
        sfm.miniMapScript = minimap;
        sfm.player = player;
        // The save manager's Tilemaps list holds only Layer1 and Layer2. Background is assigned
        // separately.
        sfm.Tilemaps = new List<Tilemap> { layer1, layer2 };
        sfm.Background = background;
        sfm.Bedrock = GameAssets.Tile("bedrock");
        sfm.inventory = inventory;
        sfm.entityParent = entityParent;
        sfm.entityPrefabs = GameAssets.EntityPrefabs;
        sfm.dimension = "overworld";

        // SetTerrain receives the objects created above as arguments instead of looking them up.
        SetTerrain(terrain, sfm, player, coordinatesText, layer1, layer2, background, snowParticles, snowMaterial);

        dayNight.globalLight = globalLight;
        dayNight.sunrise = 360;
        dayNight.sunset = 1200;
        dayNight.secondsPerGameMinute = 1;
        dayNight.clockText = clockText;
        Color night = new Color(0.1f, 0.1f, 0.3f);
        Color dusk = new Color(0.2f, 0.2f, 0.35f);
        Color orange = new Color(1f, 0.6f, 0.3f);
        // The entries are in ascending time order. Night at 0 moves to dusk at 300, orange at 360
        // (the sunrise value), white from 420 to 1140, orange at 1200 (the sunset value), and
        // night again at 1260.
        dayNight.lightSchedule = new List<ColorAndTime>
        {
            new ColorAndTime { time = 0, color = night },
            new ColorAndTime { time = 300, color = dusk },
            new ColorAndTime { time = 360, color = orange },
            new ColorAndTime { time = 420, color = Color.white },
            new ColorAndTime { time = 1140, color = Color.white },
            new ColorAndTime { time = 1200, color = orange },
            new ColorAndTime { time = 1260, color = night },
        };

        command.player = player;
        command.commandInputField = commandInputText.gameObject;
        command.commandFeedback = commandFeedback.gameObject;

        spawning.minDistanceFromPlayer = 5;
        spawning.maxEntities = 20;
        spawning.collisionMap = layer2;
        // The spawning system treats Layer2 as the collision map and Layer1 as the floor.
        spawning.floorMap = layer1;
        spawning.entityParent = entityParent;
        spawning.terrainScript = terrain;
        spawning.sfm = sfm;
        spawning.dayNightCycle = dayNight;
        spawning.spawningRoutineUpdateInterval = 5;
        spawning.player = player;

        globalLightScript.globallight = globalLight;
        globalLightScript.baseSpotlight = baseSpotlight;
        globalLightScript.saveFileManager = sfm;

        minimap.chunkCamera = chunkCam;
        minimap.map = mapChunks;
        minimap.globalLight = globalLight;

        movement.rb = rb;
        // The water tile is fetched twice: once here as waterTile and once for its 0.5 speed entry
        // in the list below.
        movement.waterTile = GameAssets.Tile("water");
        movement.playerDefaultSprite = playerSprite;
        movement.playerSwimmingSprite = playerSwimmingSprite;
        // Only these four tiles get an entry. Path speeds movement up by 1.5, while sand and snow
        // slow it to 0.8.
        movement.TileAndSpeedList = new List<TileAndSpeed>
        {
            new TileAndSpeed { tile = GameAssets.Tile("path"), speed = 1.5f },
            new TileAndSpeed { tile = GameAssets.Tile("sand"), speed = 0.8f },
            new TileAndSpeed { tile = GameAssets.Tile("snow"), speed = 0.8f },
            new TileAndSpeed { tile = GameAssets.Tile("water"), speed = 0.5f },
        };

        build.highlight = highlight;
        build.player = player;
        build.tilemaps = new List<Tilemap> { layer1, layer2 };
        build.reach = 2;
        build.crackingSprites = new List<Sprite>();
        // Four sprites, "cracking0" to "cracking3".
        for (int i = 0; i < 4; i++) build.crackingSprites.Add(GameAssets.Sprite("cracking" + i));
        build.highlightSpriteDefault = highlightSprite;
        build.highlightDefaultColor = Color.white;
        build.entityParent = entityParent;
        build.groundItem = GameAssets.GroundItem;
        build.miningParticleSystem = miningParticles;
        build.inventory = inventory;
        // Build and combat receive the same Animation instance, the one holding the two empty
        // clips.
        build.hand = hand;

        inventorySystem.inventory = inventory;
        inventorySystem.inventorySlotsUI = inventorySlotsUI;
        inventorySystem.mouseSprite = mouseSprite;
        inventorySystem.craftingSlot = craftingSlot;
        inventorySystem.storageSlot = storageSlot;
        inventorySystem.ingredientSlot = ingredientSlot;
        inventorySystem.ingredientsPanel = ingredientsPanel;
        inventorySystem.recipeGrid = recipeGrid;
        inventorySystem.arrow = arrow;
        inventorySystem.selectedRecipeSlot = selectedRecipeSlot;
        inventorySystem.craftButton = craftButton.gameObject;
        inventorySystem.selectedRecipePanel = selectedRecipePanel;
        inventorySystem.recipeIconDictionaryList = new List<RecipeTypeIcon>();
        // One entry per RecipeType value, with a sprite named "recipeType" followed by the member
        // name.
        foreach (RecipeType type in Enum.GetValues(typeof(RecipeType)))
        {
            RecipeTypeIcon typeIcon = new RecipeTypeIcon();
            typeIcon.type = type;
            typeIcon.icon = GameAssets.Sprite("recipeType" + type);
            inventorySystem.recipeIconDictionaryList.Add(typeIcon);
        }
        inventorySystem.infoPanel = infoPanel;
        inventorySystem.containerPanelPrefab = containerPanelPrefab;
        // InventorySystem receives the Hand GameObject, while build and combat receive its
        // Animation component.
        inventorySystem.hand = handObj;
        inventorySystem.slotIndexText = slotIndexText;
        inventorySystem.equipmentHotbar = equipmentHotbar;
        inventorySystem.hotbarSlots = hotbarSlots;

        combat.deathPanel = deathPanel;
        combat.healthbarSprites = healthbarSprites;
        combat.healthbar = healthbar.gameObject;
        combat.hungerbar = hungerbar.gameObject;
        combat.healingInterval = 2;
        combat.gravestone = GameAssets.Tile("gravestone");
        combat.highlight = highlight;
        combat.hungerLossInterval = 30;
        combat.healthLossInterval = 5;
        combat.playerHealthMax = 20;
        // Health and hunger both start at their maximum of 20.
        combat.playerHealth = 20;
        combat.playerHungerMax = 20;
        combat.playerHunger = 20;
        combat.inventorySystem = inventorySystem;
        combat.inventory = inventory;
        // This is the Shield child that was found by name and rescaled earlier.
        combat.shieldGameObject = shield;
        combat.defaultCooldown = 0.5f;
        combat.attackPrefab = GameAssets.PlayerAttack;
        combat.hand = hand;
        combat.attackCooldownIndicator = attackCooldownIndicator;
        combat.healthParticleSystem = healthParticles;
        combat.hungerParticleSystem = hungerParticles;
        combat.statPanel = statPanel;

        spotlightScript.spotlight = spotlight;
        spotlightScript.inventory = inventory;
    }

    static void SetTerrain(TerrainScript t, SaveFileManager sfm, GameObject player, Text coordinatesText,
        Tilemap layer1, Tilemap layer2, Tilemap background, ParticleSystem snowParticles, Material snowMaterial)
    {
        t.saveFileManager = sfm;
        t.player = player;
        t.coordinatesDisplayText = coordinatesText;
        t.maxDFromOrigin = 32000;
        t.renderDistance = 2;

        // Noise scales.
        t.reliefmodifier = 60;
        t.temperaturemodifier = 80;
        t.rivermodifier = 50;
        t.cavemodifier = 20;
        t.coalOreModifier = 10;
        t.copperOreModifier = 10;
        t.ironOreModifier = 10;
        t.goldOreModifier = 10;

        // Bands are (x, y] intervals; each family covers every value from 1 to 99.
        t.desertBounds = new Vector2Int(0, 35);
        // These bands follow the (x, y] rule. For example, 35 falls in desert (0, 35] and 36 in
        // temperate (35, 65]. In the relief family, 30 is water and 31 is beach.
        t.temperateBounds = new Vector2Int(35, 65);
        t.snowBounds = new Vector2Int(65, 100);
        t.waterBounds = new Vector2Int(0, 30);
        t.beachBounds = new Vector2Int(30, 35);
        t.plainsBounds = new Vector2Int(35, 55);
        t.forestBounds = new Vector2Int(55, 70);
        t.mountainBounds = new Vector2Int(70, 100);
        // The river band (38, 42] lies inside the plains band (35, 55].
        t.riverBounds = new Vector2Int(38, 42);
        t.caveBounds = new Vector2Int(30, 40);
        // All six ore bands are the same interval, (75, 100].
        t.coalOreBounds = new Vector2Int(75, 100);
        t.tinOreBounds = new Vector2Int(75, 100);
        t.copperOreBounds = new Vector2Int(75, 100);
        t.ironOreBounds = new Vector2Int(75, 100);
        t.goldOreBounds = new Vector2Int(75, 100);
        t.silverOreBounds = new Vector2Int(75, 100);

        // Structures.
        t.pCaveEntrance = 0.3f;
        t.pVillage = 0.2f;
        t.pCastle = 0.1f;
        t.pTomb = 0.05f;
        t.pIgloo = 0.2f;
        t.pShip = 0.2f;
        // The cave entrance band matches the mountain band, the village and castle bands match the
        // plains band, and the tomb band spans the whole 0 to 100 range.
        t.caveEntranceBounds = new Vector2Int(70, 100);
        t.villageBounds = new Vector2Int(35, 55);
        t.castleBounds = new Vector2Int(35, 55);
        t.tombBounds = new Vector2Int(0, 100);
        t.structureDictionary = new List<TerrainScript.stringAndInt>();
        string[] structures =
        {
            "CaveEntrance", "CaveExit", "Village1", "Village2", "Village3",
            "Castle1", "Castle2", "Castle3", "Castle4", "Castle5",
            "TombSurface", "TombUnderground", "Igloo1", "Igloo2", "Ship"
        };
        for (int i = 0; i < structures.Length; i++)
            t.structureDictionary.Add(new TerrainScript.stringAndInt { myString = structures[i], myInt = 101 + i * 7 });

        t.Layer1 = layer1;
        t.Layer2 = layer2;
        t.Background = background;
        // This is a new list with the same two tilemaps as sfm.Tilemaps and build.tilemaps, not a
        // shared instance.
        t.tilemaps = new List<Tilemap> { layer1, layer2 };
        t.snowParticles = snowParticles;
        t.snowMaterial = snowMaterial;

        // The bedrock tile is also fetched in BuildGame for sfm.Bedrock.
        t.Bedrock = GameAssets.Tile("bedrock");
        t.ice = GameAssets.Tile("ice");
        t.water = GameAssets.Tile("water");
        t.rock = GameAssets.Tile("rock");
        t.grass = GameAssets.Tile("grass");
        t.sand = GameAssets.Tile("sand");
        t.tree = GameAssets.Tile("tree");
        t.snow = GameAssets.Tile("snow");
        t.dirt = GameAssets.Tile("dirt");
        t.coarseDirt = GameAssets.Tile("coarseDirt");
        t.cactus = GameAssets.Tile("cactus");
        t.caveEntrance = GameAssets.Tile("caveEntrance");
        t.caveExit = GameAssets.Tile("caveExit");
        t.longGrass = GameAssets.Tile("longGrass");
        t.coalOre = GameAssets.Tile("coalOre");
        t.ironOre = GameAssets.Tile("ironOre");
        t.copperOre = GameAssets.Tile("copperOre");
        t.clay = GameAssets.Tile("clay");
        t.tinOre = GameAssets.Tile("tinOre");
        t.goldOre = GameAssets.Tile("goldOre");
        t.silverOre = GameAssets.Tile("silverOre");
        t.Placeholder = GameAssets.Tile("placeholder");
    }
}
