using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatsScript : MonoBehaviour
{
    /// <summary>
    /// Script that fetches and displays some statistics to the StatsTextBox
    /// Controlled by the F1 key, which toggles the stats visible/invisible
    /// </summary>
    public Text textBox;                    // The StatsTextBox text component
    public float updateInterval;            // How often the function that updates statistics should be called
    private bool showStats;                 // Whether the stats should be displayed
    private Transform entityParent;         // The parent containing the entities
    private SaveFileManager sfm;            // The save file manager

    void Start()
    {
        entityParent = GameObject.Find("Entity Parent").transform;
        sfm = Camera.main.GetComponent<SaveFileManager>();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Pressing F1 again clears the flag, so the running coroutine exits its loop and hides
            // the text; a new coroutine starts only when turning on.
            showStats = !showStats;
            if (showStats)
                StartCoroutine(DisplayStats());
        }
    }

    private IEnumerator DisplayStats()
    {
        textBox.enabled = true;
        while (showStats)
        {
            // Figures come from the single frame the coroutine wakes on, so they are a sample
            // every updateInterval, not an average; at 16.7 ms delta this gives about 60 fps.
            float deltaTime = Time.deltaTime * 1000.0f;                     // Delta time in ms
            float fps = 1 / Time.deltaTime;

            string text = deltaTime + " ms";                                // Set the delta time string
            text += "\n" + fps + " fps";                                    // Set the fps string
            text += "\nEntity count: " + entityParent.childCount;           // Set the entity count string
            // Set the "chunks to be loaded/saved" string
            text += "\nChunks to be loaded/saved: " + sfm.chunksToLoadOrSave.Count;
            textBox.text = text;

            // With updateInterval at zero this still waits a frame, so the loop never blocks.
            yield return new WaitForSeconds(updateInterval);
        }
        // Runs once the flag is off, after the current wait finishes, so the text can linger up to
        // one interval.
        textBox.enabled = false;
    }
}
