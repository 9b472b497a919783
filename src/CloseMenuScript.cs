/*
 * On the close-all-menus event, destroys this object once if deleteMe is set and otherwise only
 * deactivates it; the handler is removed when the object is destroyed.
 */
using UnityEngine;

public class CloseMenuScript : MonoBehaviour
{
	private bool deleted = false;
	public bool deleteMe;
    void Start()
    {
		GameEvents.current.onCloseAllMenus += CloseAllMenus;
    }

    void OnDestroy()
    {
		GameEvents.current.onCloseAllMenus -= CloseAllMenus;
    }

	public void CloseAllMenus()
	{
		if(deleteMe)
		{
			if(!deleted)
			{
				deleted = true;
				Object.Destroy(gameObject);
			}
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
}
