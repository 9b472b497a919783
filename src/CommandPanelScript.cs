/*
 * Builds an item panel and gives items through the command line. When isCommandPanel is set, Start
 * adds one button per obtainable item. GiveItem, run from such a button, writes a give command for
 * that button's item and submits it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommandPanelScript : MonoBehaviour
{
    public GameObject giveItemButtonPrefab;
    public bool isCommandPanel;
    void Start()
    {
        if(isCommandPanel == false) { return; }
        foreach (ItemObject item in Camera.main.GetComponent<SaveFileManager>().itemList)
        {
            if(item.unobtainable == false)
            {
                GameObject giveItemButton = Instantiate(giveItemButtonPrefab);
                giveItemButton.transform.SetParent(GameObject.Find("Canvas/Command Panel/Grid").transform);
                giveItemButton.GetComponent<ToolTipScript>().item = item;
                giveItemButton.GetComponent<ToolTipScript>().toolTip = item.name;
                // Reparenting keeps world scale by default, so the local scale under the canvas
                // grid is reset to 1.
                giveItemButton.transform.localScale = new Vector3(1, 1, 1);
                giveItemButton.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = item.icon;
            }
        }
    }
    public void GiveItem()
    {
        Debug.Log("Click");
        // The command takes the form give.<item name>.<amount>, with the amount here always 1.
        GameObject.Find("Canvas/Command Panel/Input Field").GetComponent<InputField>().text = "give." + gameObject.GetComponent<ToolTipScript>().item.name + ".1";
        Camera.main.GetComponent<CommandScript>().InputCommand();
    }
}
