using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;

/// <summary>
/// Drives a 2D light's intensity with Perlin noise so each light flickers on its own.
/// </summary>
public class LightFlickerScript : MonoBehaviour
{

    //Variables
    public Light2D myLight;
    public float maxIntensity = 1.0f;
    public float minIntensity;
    public float speed = 1.0f;
    private float random;

    void Start()
    {
        //Create a random offset for our perlin noise. No need for a seed. 
        random = Random.Range(0.0f, 10000.0f);
    }

    private void FixedUpdate()
    {
        //Generate a noise value based on the random offset, time and speed. 
        float noise = Mathf.PerlinNoise(random, Time.time * speed);

        //Apply result to the light's intensity based on the min and max. 
        myLight.intensity = Mathf.Lerp(minIntensity, maxIntensity, noise);
    }
}
