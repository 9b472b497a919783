/*
 * Closes the open container through GameEvents when DestroyObject runs.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour
{
    public string objectName;
    public void DestroyObject()
    {

        GameEvents.current.CloseContainer();
    }
}
