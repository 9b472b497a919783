/*
 * Zooms a map camera with the scroll wheel and pans by dragging with the left mouse button. Each
 * zoom step rescales the pointer to match the orthographic size and writes the zoom as a 0 to 1
 * fraction between minSize and maxSize into the slider. Panning moves this object relative to
 * where the drag began, unless isFrozen is set. Freeze sets that flag, and a zoom step or a button
 * release clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNavigationScript : MonoBehaviour
{
    public int zoomSpeed;
    public int maxSize;
    public int minSize;
    public Image renderImage;
    public Camera cam;
    public float panSpeed;
    Vector3 panOrigin;
    Vector3 oldPos;
    public int cameraZ = -10;
    public GameObject pointer;
    public float pointerScale = 1000f;
    public bool isFrozen;

    public Slider slider;
    public void Freeze()
    {
        isFrozen = true;
    }

    private void OnEnable()
    {
        // Pointer scale is orthographicSize / pointerScale, e.g. a size of 500 with pointerScale
        // 1000 gives 0.5, so the pointer keeps a steady size on screen.
        pointer.transform.localScale = new Vector3(cam.orthographicSize / pointerScale, cam.orthographicSize / pointerScale, pointer.transform.localScale.z);
    }
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && cam.orthographicSize > minSize)  
        {
            cam.orthographicSize -= zoomSpeed;
            pointer.transform.localScale = new Vector3(cam.orthographicSize / pointerScale, cam.orthographicSize / pointerScale, pointer.transform.localScale.z);

            slider.value = Mathf.InverseLerp(minSize, maxSize, cam.orthographicSize);
            isFrozen = false;
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && cam.orthographicSize < maxSize ) 
        {
            cam.orthographicSize += zoomSpeed;
            pointer.transform.localScale = new Vector3(cam.orthographicSize / pointerScale, cam.orthographicSize / pointerScale, pointer.transform.localScale.z);

            slider.value = Mathf.InverseLerp(minSize, maxSize, cam.orthographicSize);
            isFrozen = false;
        }
        if (Input.GetMouseButton(0))
        {
            if (Input.GetMouseButtonDown(0))
            {
                oldPos = transform.position;
                panOrigin = cam.ScreenToViewportPoint(Input.mousePosition);
            }

            if (Input.GetMouseButton(0))
            {
                Vector3 pos = cam.ScreenToViewportPoint(Input.mousePosition) - panOrigin;

                

                // Viewport deltas run from 0 to 1, so x is scaled by the aspect ratio and both
                // axes by orthographicSize to turn the drag into world units.
                pos.x = pos.x * panSpeed * cam.pixelWidth / cam.pixelHeight * cam.orthographicSize;
                pos.y = pos.y * panSpeed * cam.orthographicSize;

                oldPos.z = cameraZ;

                if (!isFrozen)
                {
                    transform.position = oldPos + -pos;
                }

            }


        }
        if (Input.GetMouseButtonUp(0))
        {
            isFrozen = false;
        }
    }
}
