/*
 * Feeds the shared GameEvents tooltip from one item. MouseOver and MouseNotOver set isMouseOver
 * and publish or clear the tooltip text and itemOfInterest. The onUpdateToolTips event republishes
 * them while the item is hovered, and onSetPauseInput clears hover state whatever its argument.
 */
using UnityEngine;

public class ToolTipScript : MonoBehaviour
{

    //Variables
    public bool isMouseOver;
    public ItemObject item;
    public string toolTip;


    void Start()
    {
        GameEvents.current.onUpdateToolTips += UpdateTooltips;
        GameEvents.current.onSetPauseInput += SetPauseInput;


    }

    void OnDestroy()
    {
        GameEvents.current.onUpdateToolTips -= UpdateTooltips;
        GameEvents.current.onSetPauseInput -= SetPauseInput;
    }


    //Functions
    void UpdateTooltips()
    {
        if (isMouseOver)
        {
            GameEvents.current.itemOfInterest = item;
            GameEvents.current.ToolTip(toolTip);
        }
    }
    void SetPauseInput(bool isPause)
    {
        isMouseOver = false;
        GameEvents.current.ToolTip("");

        // Clears itemOfInterest only while it still holds this component's item, so an item that
        // another component set is left alone.
        if (GameEvents.current.itemOfInterest == item)
        {
            GameEvents.current.itemOfInterest = null;
        }
    }
    public void MouseOver()
    {
        isMouseOver = true;

        GameEvents.current.itemOfInterest = item;
        GameEvents.current.ToolTip(toolTip);
    }
    public void MouseNotOver()
    {
        isMouseOver = false;
        GameEvents.current.ToolTip("");


        if (GameEvents.current.itemOfInterest == item)
        {
            GameEvents.current.itemOfInterest = null;
        }
    }
}
