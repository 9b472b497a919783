/*
 * Counts a 1440-minute game clock up by one minute every secondsPerGameMinute seconds and shows it
 * as HH:MM. The global 2D light is tinted by blending between entries of lightSchedule. Start
 * fades out a loading curtain and starts the clock; SleepThroughNight jumps to sunrise behind a
 * fading curtain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;
using UnityEngine.UI;

public class DayNightCycle : MonoBehaviour
{
    public Light2D globalLight;

    public float lightLevel;

    public int time;

    public int sunrise;
    public int sunset;

    public List<ColorAndTime> lightSchedule = new List<ColorAndTime>();

    public float secondsPerGameMinute;

    public Text clockText;

    /// <summary>
    /// Minute 605 gives hours 10 and minutes 5, shown as "10:05"; both parts are padded to two
    /// digits.
    /// </summary>
    void UpdateClockDisplay(int time)
    {
        int hours = Mathf.FloorToInt(time / 60);
        int minutes = time - hours * 60;
        string text;

        if (hours < 10)
        {
            text = "0" + hours + ":";
        }
        else
        {
            text = hours + ":";
        }
        if (minutes < 10)
        {
            text = text + "0" + minutes;
        }
        else
        {
            text = text + minutes;
        }
        clockText.text = text;
    }

    /// <summary>
    /// Both checks are strict, so exactly sunrise or sunset counts as night.
    /// </summary>
    public  bool isDay()
    {
        if(time > sunrise && time < sunset)
        {
            return true;
        }
        return false;
    }
    public void SleepThroughNight()
    {
        time = sunrise;
        GameObject obj = GameEvents.current.DisplayLoadingCurtain("Sleeping...");
        StartCoroutine(FadeIn(obj));
    }
    /// <summary>
    /// Lowers the curtain's alpha by 0.01 per frame, then destroys it.
    /// </summary>
    IEnumerator FadeIn(GameObject obj)
    {
        while (obj.GetComponent<CanvasGroup>().alpha > 0)
        {
            obj.GetComponent<CanvasGroup>().alpha -= 0.01f;
            yield return null;
        }
        Destroy(obj);
    }
    // Start is called before the first frame update
    void Start()
    {
        GameObject loadingCurtain = GameEvents.current.DisplayLoadingCurtain("");
        StartCoroutine(FadeIn(loadingCurtain));
        StartCoroutine(WorldClock());
    }
    IEnumerator WorldClock()
    {
        while (true)
        {
            // After minute 1439 (23:59) the clock wraps to 0.
            if (time < 1439)
            {
                time++;
            }
            else
            {
                time = 0;
            }
            UpdateClockDisplay(time);

            yield return new WaitForSeconds(secondsPerGameMinute);
        }
    }
    // Update is called once per frame
    void LateUpdate()
    {
        // Picks the last entry whose time has been reached, so entries must be in ascending time;
        // before the first entry, index stays 0.
        int index = 0;
        ColorAndTime colorAndTime;

        for (int i = 0; i < lightSchedule.Count; i++)
        {
            colorAndTime = lightSchedule[i];
            if(time >= colorAndTime.time)
            {
                index = i;
            }
        }
        // The last entry, or two neighbours with the same colour, is shown as a flat colour.
        if(lightSchedule.Count == index + 1 || lightSchedule[index].color == lightSchedule[index+1].color)
        {
            globalLight.color = lightSchedule[index].color;
            return;
        }
       
        ColorAndTime current = lightSchedule[index];
        ColorAndTime next = lightSchedule[index+1];
        // Entries at 360 and 480 with time 420 give (420 - 360) / 120 = 0.5, halfway between their
        // colours.
        float lerpFactor = (time - current.time) / (next.time - current.time);
        globalLight.color = Color.Lerp(current.color, next.color, lerpFactor);




    }
}
[System.Serializable]
public class ColorAndTime{
    public Color color;
    public float time;
}
