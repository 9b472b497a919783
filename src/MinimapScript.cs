/*
 * Draws the minimap from per-chunk screenshots saved beside each chunk's data, and saves the
 * world's menu icon. UpdateMap renders each active chunk not waiting to load into its folder's
 * capture.png. It then rebuilds the map from all chunk folders of the current dimension, one image
 * per chunk at its coordinates times chunkSpacing, and centres the pointer and map camera on the
 * player.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Unity.Burst;
using UnityEngine.Experimental.Rendering.LWRP;

[BurstCompile]
public class MinimapScript : MonoBehaviour
{
    public Camera chunkCamera;
	public GameObject map;
	/// <summary>
	/// Map units per world unit; chunk images, the pointer and the map camera are all scaled by it.
	/// </summary>
	public float chunkSpacing = 6.3f;

    public Light2D globalLight; // For map capturing

    private void Start()
    {
        GameEvents.current.onUpdateMinimap += UpdateMinimap;

        UpdateMinimap(GameObject.Find("Main Camera").GetComponent<TerrainScript>().nearestChunk);
    }

    private void UpdateMinimap(Vector2Int pos) {
        transform.position = new Vector3(pos.x, pos.y, -10);
    }

    /// <summary>
    /// Rounds a to the nearest multiple of b: a = 37, b = 16 gives 37/16 = 2.31, rounded to 2,
    /// result 32; halfway values round to the even multiple.
    /// </summary>
    int roundToNearestN(float a, int b) {
        return b * Mathf.RoundToInt(a / b);
    }
    

	public void UpdateMap() {
        List<Texture2D> images = new List<Texture2D>();
        List<Vector2Int> positions = new List<Vector2Int>();

        SaveFileManager fileManager = Camera.main.GetComponent<SaveFileManager>();
        TerrainScript terrain = Camera.main.GetComponent<TerrainScript>();

		for (int i = 0; i < terrain.ActiveChunks.Count; i++) {
            // A chunk still waiting in the load queue is not captured: the capture would create
            // its folder, and LoadChunk would then read it as a saved chunk.
            if (fileManager.chunksToLoadOrSave.Exists(c => c.isLoad && c.coordinates == terrain.ActiveChunks[i])) continue;
            // Chunk folders are named by the coordinate's string form, such as (16, 32), under the
            // save and dimension folders.
            string contentPath = Application.dataPath + "/SaveFiles/" + fileManager.SaveFileName + "/" + fileManager.dimension + "/" + terrain.ActiveChunks[i];
            Capture(terrain.ActiveChunks[i], contentPath + "/capture.png");
        }

        DirectoryInfo dirInfo = new DirectoryInfo(Application.dataPath + "/SaveFiles/" + fileManager.SaveFileName + "/" + fileManager.dimension);
        DirectoryInfo[] chunkFilesList = dirInfo.GetDirectories();

        images.Clear();
        foreach (DirectoryInfo info in chunkFilesList) {
            if (info.Name.Contains(",")) {
                string imagePath = info.FullName + "/capture.png";
                Texture2D imageTexture = null;
                if (File.Exists(imagePath)) {
                    var data = File.ReadAllBytes(imagePath);
                    imageTexture = new Texture2D(2,2);
                    imageTexture.LoadImage(data);
                }
                // A null is added when there is no capture, so images and positions stay paired by
                // index; that chunk's image then has no texture.
                images.Add(imageTexture);
                string chunkDirName = info.Name;
                // Stripping the brackets from (16, 32) leaves 16, 32; the second part keeps a
                // leading space, which int.Parse accepts.
                chunkDirName = chunkDirName.Substring(1, chunkDirName.Length - 2);
                string[] chunkDirSplit = chunkDirName.Split(',');

                positions.Add(new Vector2Int(int.Parse(chunkDirSplit[0]), int.Parse(chunkDirSplit[1])));
            }
        }

        // Each map image holds its own loaded texture, so the texture is destroyed along with it.
        foreach (Transform child in map.transform) {
            Destroy(child.GetComponent<RawImage>().texture);
            Destroy(child.gameObject);
        }

        for (int i = 0; i < images.Count; i++) {
            GameObject quad = new GameObject();
            quad.layer = 8;
            quad.name = positions[i].ToString();
            quad.transform.SetParent(map.transform);
            quad.transform.position = new Vector3(
                positions[i].x * (chunkSpacing),
                positions[i].y * (chunkSpacing),
                0.0f
            );
            quad.AddComponent<RawImage>();
            quad.GetComponent<RawImage>().texture = images[i];
        }

        CentreOnPlayer();
	}

    public void CentreOnPlayer() {
        GameObject player = GameObject.Find("Player");
        // Subtracting 8 undoes the half-chunk offset used by Capture: with chunkSpacing 6.3, a
        // player at (24, 40), the centre of chunk (16, 32), lands on that chunk's image at (100.8,
        // 201.6).
        GameObject.Find("Map/Pointer").transform.position = new Vector3((player.transform.position.x - 8) * chunkSpacing, (player.transform.position.y - 8) * chunkSpacing, 0f);
        GameObject.Find("Map Camera").transform.position = new Vector3(
        (player.transform.position.x - 8) * chunkSpacing,
        (player.transform.position.y - 8) * chunkSpacing,
        GameObject.Find("Map Camera").transform.position.z);
    }

    public void CaptureFileIcon() {
        // The icon goes to the save folder root, the same file the main menu loads for each
        // world's button.
        string contentPath = Application.dataPath + "/SaveFiles/" + GameObject.Find("Main Camera").GetComponent<SaveFileManager>().SaveFileName + "/icon";

        RenderTexture activeRenderTexture = RenderTexture.active;
        // ReadPixels copies from the active render texture, so the camera's target is made active
        // and the previous one restored afterwards.
        RenderTexture.active = GetComponent<Camera>().targetTexture;

        GetComponent<Camera>().Render();

        Texture2D image = new Texture2D(GetComponent<Camera>().targetTexture.width, GetComponent<Camera>().targetTexture.height);
        image.ReadPixels(new Rect(0, 0, GetComponent<Camera>().targetTexture.width, GetComponent<Camera>().targetTexture.height), 0, 0);
        image.Apply();
        RenderTexture.active = activeRenderTexture;

        byte[] bytes = image.EncodeToPNG();

        // Texture2D is not freed by garbage collection alone, so it is destroyed once encoded.
        Destroy(image);

        new FileInfo(contentPath).Directory.Create();
        File.WriteAllBytes(contentPath, bytes);
    }
    public void Capture(Vector2Int chunkCoordinates, string path)
    {
        int chunkSize = 16;

        // chunkSize / 2 is integer 8, so the camera sits on the chunk's centre: chunk (16, 32) is
        // shot from (24, 40).
        chunkCamera.transform.position = new Vector3(chunkCoordinates.x + (chunkSize / 2), chunkCoordinates.y + (chunkSize / 2), chunkCamera.transform.position.z);

        RenderTexture activeRenderTexture = RenderTexture.active;
        RenderTexture.active = chunkCamera.targetTexture;

        // Set global lighting to a neutral colour
        Color current = globalLight.color;
        globalLight.color = Color.white;

        chunkCamera.Render();
        
        // Reverse capture conditions
        globalLight.color = current;

        // Create a new texture, with the current image from the camera
        Texture2D image = new Texture2D(chunkCamera.targetTexture.width, chunkCamera.targetTexture.height);
        image.ReadPixels(new Rect(0, 0, chunkCamera.targetTexture.width, chunkCamera.targetTexture.height), 0, 0);
        image.Apply();
        RenderTexture.active = activeRenderTexture;

        // Encode captured texture as PNG image
        byte[] bytes = image.EncodeToPNG();

        Destroy(image);

        // Create directory if necessary
        new FileInfo(path).Directory.Create();
        File.WriteAllBytes(path, bytes);
    }
}
