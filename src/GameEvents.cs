/*
 * Serves as the scene-wide event hub and input poller. Other scripts subscribe to its events
 * through the static current instance, and each raise method checks for null first, so raising an
 * event with no subscribers does nothing. Every frame, Update reads the mouse and keyboard. It
 * turns mouse clicks into world-space button events and turns key presses into menu changes. Menu
 * state is shared through three fields: menuOpen, pauseGame and isDisplayingItemOfInterest.
 * Whenever pausing changes, the change is broadcast through onSetPauseInput so listeners can block
 * or allow their own input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.LWRP;

public class GameEvents : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A subscriber must reach it later, for example in Start, or it will still be
    /// null. If more than one GameEvents wakes, the last one to wake replaces the others.
    /// </summary>
    public static GameEvents current;
    public GameObject mapPanel;
    public GameObject optionsPanel;
    public GameObject commandPanel;
    public GameObject inventoryPanel;
    /// <summary>
    /// Empty means no menu is open. Update compares this against the exact strings "inventory",
    /// "container", "commands", "map" and "options", so the spelling must match wherever it is set.
    /// </summary>
    public string menuOpen = "";

    /// <summary>
    /// When set, a middle click shows this item in preference to the player's selected item.
    /// </summary>
    public ItemObject itemOfInterest;
    public bool isDisplayingItemOfInterest;

    public GameObject curtain;
    private void Awake()
    {
        current = this;
    }

    /// <summary> Instantiates a blank black screen, blocker of ray casts </summary>
    public GameObject DisplayLoadingCurtain(string message)
    {
        // The curtain is parented under the object named "Canvas". With offsetMin and offsetMax at
        // zero, the rect fills its anchors. The message goes into the Text on the curtain's first
        // child. Nothing here removes the curtain, so the caller keeps the returned object in
        // order to remove it later.
        GameObject curtainObj = Instantiate(curtain);
        curtainObj.transform.SetParent(GameObject.Find("Canvas").transform);
        curtainObj.GetComponent<RectTransform>().right = new Vector3(0,0,0);
        curtainObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        curtainObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        curtainObj.transform.GetChild(0).gameObject.GetComponent<Text>().text = message;
        return curtainObj;
    }

    /// <summary>
    /// Clears the pause and the menu name without hiding any panel. Closing panels is left to
    /// CloseAllMenus or to the caller.
    /// </summary>
    public void ResumeInput()
    {
        SetPauseInput(false);
        pauseGame = false;
        menuOpen = "";
    }


    /// <summary>
    /// While true, Update will not open the inventory, commands, map or options, and it ignores
    /// Ctrl+scroll zoom. Escape then closes everything instead of opening options.
    /// </summary>
    public bool pauseGame = false;
    /// <summary>
    /// These bound Camera.main.orthographicSize. A larger size shows more of the world.
    /// </summary>
    public float cameraMaxSize = 10f;
    public float cameraMinSize = 2f;

    /// <summary>
    /// Pause is changed only when no menu is open. Hiding this panel while the inventory or
    /// commands menu is showing therefore keeps that menu's pause state. GameObject.Find only
    /// returns active objects, so the panel is looked up only while it is still visible.
    /// </summary>
    public void SetItemOfInterestDisplayActive(bool isDisplaying)
    {
        if(isDisplaying == false)
        {
            isDisplayingItemOfInterest = false;
            if(GameObject.Find("Item Of Interest Panel"))
            {   
                GameObject.Find("Item Of Interest Panel").SetActive(false);
            }
            if(menuOpen == "")
            {
                pauseGame = false;
                SetPauseInput(false);
            }
        }
        else
        {
            isDisplayingItemOfInterest = true;
            if(menuOpen == "")
            {
                pauseGame = true;
                SetPauseInput(true);
            }
        }
    }
#region Events
    /// <summary>
    /// Each event below has a raise method of the same name. The method invokes the event only when
    /// it has at least one subscriber.
    /// </summary>
    public event Action<SwapSlotData> onSwapSlot;
    public void SwapSlot(SwapSlotData data)
    {
        if(onSwapSlot != null)
            onSwapSlot(data);
    }

    public event Action onCloseAllMenus;
    /// <summary>
    /// The first child of ContainerPanelParent, the open container's panel, is destroyed only when
    /// something is subscribed to onCloseAllMenus. Only one child is removed per call.
    /// </summary>
    public void CloseAllMenus()
    {
        if(onCloseAllMenus != null)
        {
            onCloseAllMenus();
            if(GameObject.Find("ContainerPanelParent").transform.childCount != 0)
            {
                Destroy(GameObject.Find("ContainerPanelParent").transform.GetChild(0).gameObject);
            }
        }
    }

    public event Action<bool> onSetPauseInput;
    public void SetPauseInput(bool ispause)
    {
        if(onSetPauseInput != null)
            onSetPauseInput(ispause);
    }

    public event Action<RecipeType, bool> onOpenCraftingInterface;
    public void OpenCraftingInterface(RecipeType type, bool open)
    {
        if(onOpenCraftingInterface != null)
            onOpenCraftingInterface(type, open);
    }

    public event Action onStartingSave;
    public void StartingSave()
    {
        if(onStartingSave != null)
            onStartingSave();
    }

    public event Action<string> onWarpDimension;
    public void WarpDimension(string dim)
    {
        if(onWarpDimension != null)
            onWarpDimension(dim);
    }

    public event Action onPauseInput;
    public void PauseInput()
    {
        if(onPauseInput != null)
            onPauseInput();
    }

    public event Action<string, Vector3Int> onOpenContainer;
    public void OpenContainer(string containerType, Vector3Int cell)
    {
        if(onOpenContainer != null)
            onOpenContainer(containerType, cell);
    }

    public event Action<string, Vector3Int> onDestroyContainer;
    public void DestroyContainer(string containerType, Vector3Int cell)
    {
        if(onDestroyContainer != null)
            onDestroyContainer(containerType, cell);
    }

    public event Action<Vector3Int> onBreakTile;
    public void BreakTile(Vector3Int cell)
    {
        if(onBreakTile != null)
            onBreakTile(cell);
    }

    public event Action<string> onToolTip;
    public void ToolTip(string toolTip)
    {
        if(onToolTip != null)
            onToolTip(toolTip);
    }

    public event Action onCloseContainer;
    public void CloseContainer()
    {
        if(onCloseContainer != null)
            onCloseContainer();
    }

    public event Action<string> onPortalTrigger;
    public void PortalTrigger(string portaltype)
    {
        if(onPortalTrigger != null)
            onPortalTrigger(portaltype);
    }

    public event Action<TileBase> onUpdatePlayerSprite;
    public void UpdatePlayerSprite(TileBase tile)
    {
        if(onUpdatePlayerSprite != null)
            onUpdatePlayerSprite(tile);
    }

    public event Action<Vector3Int> onInteractWithTile;
    public void InteractWithTile(Vector3Int mousePos)
    {
        if(onInteractWithTile != null)
            onInteractWithTile(mousePos);
    }

    public event Action<InventoryObject> onUpdateInventoryDisplay;
    public void UpdateInventoryDisplay(InventoryObject inv)
    {
        if(onUpdateInventoryDisplay != null)
            onUpdateInventoryDisplay(inv);
    }

    public event Action onUpdateToolTips;
    public void UpdateToolTips()
    {
        if(onUpdateToolTips != null)
            onUpdateToolTips();
    }

    public event Action<Vector2Int> onUpdateMinimap;
    public void UpdateMinimap(Vector2Int pos)
    {
        if(onUpdateMinimap != null)
            onUpdateMinimap(pos);
    }

    public event Action<RecipeObject> onSetSelectedRecipe;
    public void SetSelectedRecipe(RecipeObject recipe)
    {
        if(onSetSelectedRecipe != null)
            onSetSelectedRecipe(recipe);
    }

        // left mouse down
    public event Action<Vector3> onLeftButtonDown;
    public void LeftButtonDown(Vector3 mousePos)
    {
        if(onLeftButtonDown != null)
            onLeftButtonDown(mousePos);
    }

        // left mouse up
    public event Action<Vector3> onLeftButtonUp;
    public void LeftButtonUp(Vector3 mousePos)
    {
        if(onLeftButtonUp != null)
            onLeftButtonUp(mousePos);
    }

    public event Action<ItemObject> onDisplayItemInfoPanel;
    public void DisplayItemInfoPanel(ItemObject item)
    {
        if(onDisplayItemInfoPanel != null)
            onDisplayItemInfoPanel(item);
    }

    public event Action<RecipeType> onSetSelectedRecipeType;
    public void SetSelectedRecipeType(RecipeType type)
    {
        if(onSetSelectedRecipeType != null)
            onSetSelectedRecipeType(type);
    }

    
    // right mouse down
    public event Action<Vector3> onRightButtonDown;
    public void RightButtonDown(Vector3 mousePos)
    {
        if(onRightButtonDown != null)
            onRightButtonDown(mousePos);
    }

    // right mouse up
    public event Action<Vector3> onRightButtonUp; 
    public void RightButtonUp(Vector3 mousePos)
    {
        if(onRightButtonUp != null)
            onRightButtonUp(mousePos);
    }

    #endregion



    #region Input
    /// <summary>
    /// The four mouse events are raised even while paused. Each subscriber decides whether to act,
    /// for example through onSetPauseInput. Screen positions are converted to world positions with
    /// Camera.main.
    /// </summary>
    public void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            LeftButtonDown(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        if(Input.GetMouseButtonUp(0))
        {
            LeftButtonUp(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        if(Input.GetMouseButtonDown(1))
        {
            RightButtonDown(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        if(Input.GetMouseButtonUp(1))
        {
            RightButtonUp(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        // Scrolling down multiplies the size by 1.1, which zooms out, and scrolling up divides it
        // by 1.1. For example, a size of 9.5 scrolled down becomes 10.45 and is clamped to 10. A
        // size of 2.1 scrolled up becomes about 1.91 and is clamped to 2.
        if(!pauseGame && Input.GetKey(KeyCode.LeftControl) && Input.mouseScrollDelta.y != 0)
        {
            if(Input.mouseScrollDelta.y < 0)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize * 1.1f;
            }
            else if(Input.mouseScrollDelta.y > 0)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize / 1.1f;
            }
                if(Camera.main.orthographicSize > cameraMaxSize || Camera.main.orthographicSize < cameraMinSize)
                {
                    if(Camera.main.orthographicSize > cameraMaxSize)
                    {
                        Camera.main.orthographicSize = cameraMaxSize;
                    }
                    else
                    {
                        Camera.main.orthographicSize = cameraMinSize;
                    }
                }
        }
        // Middle click works with no menu open, or over the inventory or commands. If no panel is
        // showing, it shows itemOfInterest, or else the Player's BuildSystem selectedItem, or
        // nothing if both are empty. If the panel is showing, passing !true hides it.
        if(Input.GetMouseButtonDown(2)) // mouse wheel button
        {
            if(menuOpen == "" || menuOpen == "inventory" || menuOpen == "commands")
            {
                if(!isDisplayingItemOfInterest)
                {
                    if(itemOfInterest)
                    {
                        DisplayItemInfoPanel(itemOfInterest);
                        SetItemOfInterestDisplayActive(true);
                    }
                    else if(GameObject.Find("Player").GetComponent<BuildSystem>().selectedItem)
                    {
                        DisplayItemInfoPanel(GameObject.Find("Player").GetComponent<BuildSystem>().selectedItem);
                        SetItemOfInterestDisplayActive(true);
                    }

                }
                else
                {
                    SetItemOfInterestDisplayActive(!isDisplayingItemOfInterest);
                }
            }
        }

        // E closes the inventory or a container. Otherwise it opens the inventory, but only when
        // not paused. The inventory path sets only menuOpen and raises the crafting event with
        // RecipeType.None and false; it leaves pauseGame unchanged.
        if(Input.GetKeyDown(KeyCode.E))
        {
            if(menuOpen == "inventory" || menuOpen == "container")
            {
                CloseAllMenus();
                ToolTip("");
                menuOpen = "";
                pauseGame = false;
                SetPauseInput(false);
            }
            else if(!pauseGame)
            {
                menuOpen = "inventory";
                OpenCraftingInterface(RecipeType.None, false);
            }
        }

        // Period only opens the commands panel. Because this sets pauseGame, the panel is later
        // closed by Escape.
        if(Input.GetKeyDown(KeyCode.Period) && !pauseGame)
        {
            menuOpen = "commands";
            commandPanel.SetActive(true);
            pauseGame = true;
            SetPauseInput(true);
        }

        // Closing the map disables navigation on the Map Camera. Opening it first redraws the
        // minimap through UpdateMap and then enables navigation.
        if(Input.GetKeyDown(KeyCode.M)) // map
        {
            if(menuOpen == "map")
            {
                CloseAllMenus();
                ToolTip("");
                GameObject.Find("Map Camera").GetComponent<MapNavigationScript>().enabled = false;
                menuOpen = "";
                pauseGame = false;
                SetPauseInput(false);
            }
            else if(!pauseGame)
            {
                pauseGame = true;
                SetPauseInput(true);
                menuOpen = "map";
                mapPanel.SetActive(true);
                GameObject.Find("Minimap Camera").GetComponent<MinimapScript>().UpdateMap();
                GameObject.Find("Map Camera").GetComponent<MapNavigationScript>().enabled = true;
            }
        }

        // While paused, whatever menu is open, Escape closes everything and resumes input.
        // Otherwise it opens the options panel and pauses.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(pauseGame)
            {
                CloseAllMenus();
                ToolTip("");
                menuOpen = "";
                pauseGame = false;
                SetPauseInput(false);
            }
            else if(!pauseGame)
            {
                menuOpen = "options";
                optionsPanel.SetActive(true);
                pauseGame = true;
                SetPauseInput(true);
            }
        }
    }
    #endregion
}
