/*
 * Pressing O rewrites every structure file under Resources/Structures, replacing the tile index in
 * each line's third field with that tile's name from SaveFileManager's Tiles list.
 */
using System.Collections.Generic;
using UnityEngine;

using System.IO;

public class ReplaceStructureTileIDs : MonoBehaviour
{
    public List<string> nameList;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O)) {
            Rename();
        }
    }

    public void Rename()
    {
        // Rebuilt on each run so list positions match the current Tiles order.
        nameList.Clear();
        for (int i = 0; i < GetComponent<SaveFileManager>().Tiles.Count; i++) {
            nameList.Add(GetComponent<SaveFileManager>().Tiles[i].name);
        }

        DirectoryInfo[] structureFolders = new DirectoryInfo(Application.dataPath + "/Resources/Structures").GetDirectories();
        int count = 0;

        foreach (DirectoryInfo info in structureFolders) {
            foreach (FileInfo finfo in info.GetFiles()) {
                if (finfo.Extension == ".meta") {
                    continue;
                }

                string[] lines = File.ReadAllLines(finfo.FullName);
                
                for (int i = 0; i < lines.Length; i++) {
                    string[] split = lines[i].Split(',');
                    string tile = "ERROR";
                    Debug.Log(split[2]);
                    tile = nameList[int.Parse(split[2])];
                    // For example, 3,5,2 with Tiles[2] named Stone becomes 3,5,Stone; a file
                    // already converted has a name there, which int.Parse rejects with an
                    // exception.
                    lines[i] = split[0] + "," + split[1] + "," + tile;
                }

                File.WriteAllLines(finfo.FullName, lines);
                Debug.Log("Completed file: " + finfo.FullName);
            }
            // The count is of folders, not files.
            count++;
        }
        Debug.Log("Completed files: " + count);
    }
}
