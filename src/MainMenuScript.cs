/*
 * Builds the main menu's list of saved worlds from the folders under SaveFiles and starts play on
 * a new world. UpdateSelectWorldList clears the grid and makes one button per world folder from
 * its timestamp and icon files. It then orders the buttons by last play time and appends a status
 * line with the count. CreateNewWorld and PlayWorldButton both pass the chosen name on through the
 * same PlayerPrefs key before loading scene index 1.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
    /// <summary>
    /// Parent for the world buttons and the status text; everything under it is destroyed and
    /// rebuilt on each refresh.
    /// </summary>
    public GameObject saveFilesGrid;
    public GameObject playWorldButton;
    public Text newWorldText;
    public GameObject textBoxPrefab;

    // Start is called before the first frame update
    public void Start()
    {
        UpdateSelectWorldList();
    }

    public void UpdateSelectWorldList()
    {
        string worldList = "";

        foreach (Transform child in saveFilesGrid.transform)
        {
            // The icon textures were made for these entries, so they go with them.
            foreach (RawImage icon in child.GetComponentsInChildren<RawImage>())
                Destroy(icon.texture);
            Destroy(child.gameObject);
        }

        DirectoryInfo directoryToCheck;
        string path = Application.dataPath + "/SaveFiles";
        // With no SaveFiles folder at all, only the red status text is shown and nothing else is
        // read.
        if (!Directory.Exists(path))
        {
            GameObject textObject = Instantiate(textBoxPrefab);
            textObject.transform.SetParent(saveFilesGrid.transform);
            textObject.GetComponentInChildren<Text>().text = "There are no saved world files";
            textObject.GetComponentInChildren<Text>().color = Color.red;
            // SetParent keeps world scale by default, which can change the local scale under a
            // scaled canvas, so it is reset to 1.
            textObject.transform.localScale = new Vector3(1, 1, 1);

            Debug.Log("No save files found");
            return;
        }
        
        directoryToCheck = new DirectoryInfo(path);

        // Setup sorting between save files here
        List<GameObject> gameObjectsList = new List<GameObject>();
        List<long> unixTimesList = new List<long>();

        foreach (System.IO.DirectoryInfo file in directoryToCheck.GetDirectories())
        {
            worldList = worldList + file.Name + "\n";

            GameObject buttonObject = Instantiate(playWorldButton);
            buttonObject.GetComponent<PlayWorldButton>().saveFileName = file.Name;
            buttonObject.transform.GetChild(0).GetComponentInChildren<Text>().text = file.Name;

            string [] lines = File.ReadAllLines(path + "/" + file.Name + "/timestamp");
            buttonObject.transform.GetChild(1).GetComponentInChildren<Text>().text = "Last played: " + lines[0];

            // The 2x2 size is only a starting size; LoadImage resizes the texture to the stored
            // image.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(File.ReadAllBytes(path + "/" + file.Name + "/icon"));
            buttonObject.transform.GetChild(2).GetComponentInChildren<RawImage>().texture = tex;

            gameObjectsList.Add(buttonObject);
            unixTimesList.Add(long.Parse(lines[1]));
        }

        // Sort the save files by the lastest played
        bool sorted = false;
        // Bubble sort into ascending time, swapping both lists together so each button keeps its
        // time; 300, 100, 200 becomes 100, 200, 300 after one swapping pass and one clean pass.
        while (!sorted)
        {
            sorted = true;
            for (int i = 0; i < gameObjectsList.Count - 1; i++)
            {
                if (unixTimesList[i] > unixTimesList[i + 1])
                {
                    long tempLong = unixTimesList[i];
                    GameObject tempGameObject = gameObjectsList[i];

                    unixTimesList[i] = unixTimesList[i + 1];
                    gameObjectsList[i] = gameObjectsList[i + 1];

                    unixTimesList[i + 1] = tempLong;
                    gameObjectsList[i + 1] = tempGameObject;
                    sorted = false;
                }
            }
        }

        // Add the save files to the canvas
        for (int i = (unixTimesList.Count - 1); i >= 0; i--)
        {
            // Parenting from the end of the ascending list puts the most recently played world
            // first in the grid.
            gameObjectsList[i].transform.SetParent(saveFilesGrid.transform);
            gameObjectsList[i].transform.localScale = new Vector3(1, 1, 1);
        }

        // Each name was appended with a trailing newline, so Split gives one more piece than there
        // are worlds: two worlds give three pieces and a count of 2, none gives one piece and 0.
        if ((worldList.Split('\n').Length) - 1 < 1)
        {
            GameObject textObject = Instantiate(textBoxPrefab);
            textObject.transform.SetParent(saveFilesGrid.transform);
            textObject.GetComponentInChildren<Text>().text = "There are no saved world files";
            textObject.GetComponentInChildren<Text>().color = Color.red;
            textObject.transform.localScale = new Vector3(1, 1, 1);

            Debug.Log("No save files found");
            return;
        } else
        {
            // The status text is parented after the buttons, so it ends up as the grid's last
            // child.
            GameObject textObject = Instantiate(textBoxPrefab);
            textObject.transform.SetParent(saveFilesGrid.transform);
            textObject.GetComponentInChildren<Text>().text = "Found save files (" + ((worldList.Split('\n').Length) - 1) + ")";
            textObject.GetComponentInChildren<Text>().color = Color.green;
            textObject.transform.localScale = new Vector3(1, 1, 1);


            Debug.Log("Found save files (" + ((worldList.Split('\n').Length) - 1) + ")");
        }
    }

    public void CreateNewWorld()
    {
        string newWorldPath = newWorldText.text;

        // Only the empty string is rejected; a name made of spaces passes and is stored as is.
        if (newWorldPath == "")
        {
            Debug.LogError("World name can't be nothing!");
            return;
        }

        PlayerPrefs.SetString("saveFileName", newWorldPath);
        Debug.Log("Playing world: " + newWorldPath);
        SceneManager.LoadScene(1);
    }
}
