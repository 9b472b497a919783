/*
 * Raises the rightClick UnityEvent when a pointer click on this UI object uses the right mouse
 * button, and ignores other buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class RightClickButtonScript : MonoBehaviour, IPointerClickHandler
{
    private Button button;
    public UnityEvent rightClick;

    void Start()
    {
        button = gameObject.GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            rightClick.Invoke();
        }
    }

}
