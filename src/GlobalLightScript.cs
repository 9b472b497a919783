using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.LWRP;

public class GlobalLightScript : MonoBehaviour
{
    public Light2D globallight;
    public Light2D baseSpotlight;
    public SaveFileManager saveFileManager;
    string lastDim; // used to check if dimension has changed

    void Start()
    {
        // Warps apply the light at once; the Update check also catches dimension changes made by
        // other means.
        GameEvents.current.onWarpDimension += UpdateGlobalLight;
    }

    void Update()
    {
        string dim = saveFileManager.dimension;
        // Comparing with the last seen value keeps the lights from being reset every frame.
        if(lastDim != dim) //only update when dimension has changed
            UpdateGlobalLight(dim);
        lastDim = dim;
    }

    /// <summary> Turns on or off global light  and spotlight in caves </summary>
    public void UpdateGlobalLight(string dim)
    {
        switch(dim)
        {
            case "overworld":
                globallight.enabled = true;
                baseSpotlight.enabled = false;
                break;
            case "caves":
                globallight.enabled = false;
                baseSpotlight.enabled = true;
                break;
            default:
                // An unknown dimension leaves both lights as they were.
                Debug.LogError("global light script) dimension not recognised");
                break;
        }
    }
}
