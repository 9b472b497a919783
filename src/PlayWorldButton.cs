/*
 * Per-world menu button that plays the world named by saveFileName, which the main menu sets, or
 * deletes its save folder and has the menu rebuild its list.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class PlayWorldButton : MonoBehaviour
{

    public string saveFileName;

    public void PlayGame()
    {
        if (saveFileName == "") {
            Debug.LogError("World name can't be nothing!");
            return;
        }

        PlayerPrefs.SetString("saveFileName", saveFileName);
        Debug.Log("Playing world: " + saveFileName);
        SceneManager.LoadScene(1);
    }

    public void DeleteWorld()
    {
        DirectoryInfo directoryToCheck = new DirectoryInfo(Application.dataPath + "/SaveFiles");
        foreach (System.IO.DirectoryInfo file in directoryToCheck.GetDirectories())
        {
            if (file.Name == saveFileName) {
                file.Delete(true);
                // The rebuild also destroys this button, at the end of the frame.
                GameObject.Find("Main Camera").GetComponent<MainMenuScript>().UpdateSelectWorldList();
            }
        }
    }
}
