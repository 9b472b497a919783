/*
 * Drives the map camera's zoom from a slider. Start copies minSize and maxSize from the camera's
 * MapNavigationScript. OnValueChanged lerps the orthographic size between those limits and
 * rescales the pointer of the object named Map Camera in the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderScript : MonoBehaviour
{
    public Camera cam;

    int min;
    int max;

    void Start()
    {
        MapNavigationScript script = cam.gameObject.GetComponent<MapNavigationScript>();
        min = script.minSize;
        max = script.maxSize;
    }
    public void OnValueChanged(float newValue)
    {
        GameObject pointer = GameObject.Find("Map Camera").GetComponent<MapNavigationScript>().pointer;
        float pointerScale = GameObject.Find("Map Camera").GetComponent<MapNavigationScript>().pointerScale;
        // For example, min 10, max 110 and a value of 0.5 give a size of 60.
        cam.orthographicSize = Mathf.Lerp(min, max, newValue);
        pointer.transform.localScale = new Vector3(cam.orthographicSize / pointerScale, cam.orthographicSize / pointerScale, pointer.transform.localScale.z);
    }

   
}
