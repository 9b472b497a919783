/*
 * Exercises loading, chunk streaming, saving, dimension warps, the map and the minimap through a
 * Session. Each check reads state back from the main camera's SaveFileManager and TerrainScript,
 * from the Player object, from the Grid tilemaps and from the save files on disk. Files, Terrain
 * and Player search the scene on every access, so they stay valid after Save and Quit or reopening
 * a world replaces the scene objects. Tiles flattens one 16 by 16 chunk of both layers into a
 * single array of names, so a chunk can be compared before it is unloaded and after it is loaded
 * back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary> The world: loading, chunk streaming, saving, dimensions and the map, driven through Play's scene 1. </summary>
public class WorldTests
{
    static SaveFileManager Files { get { return Camera.main.GetComponent<SaveFileManager>(); } }
    static TerrainScript Terrain { get { return Camera.main.GetComponent<TerrainScript>(); } }
    static Transform Player { get { return GameObject.Find("Player").transform; } }

    /// <summary> Tile names of a chunk, "-" for none: Layer2's 256 cells, then Layer1's. </summary>
    static string[] Tiles(Vector2Int chunk)
    {
        var layer = GameObject.Find("Grid/Layer2").GetComponent<Tilemap>();
        // The block starts at the chunk's corner cell, so chunk (-16, 0) covers x from -16 to -1
        // and y from 0 to 15.
        var tiles = layer.GetTilesBlock(new BoundsInt(new Vector3Int(chunk.x, chunk.y, 0), new Vector3Int(16, 16, 1)));
        var ground = GameObject.Find("Grid/Layer1").GetComponent<Tilemap>();
        // Layer2's 256 names come first, so Take(256) on the result keeps only the upper layer.
        return tiles.Concat(ground.GetTilesBlock(new BoundsInt(new Vector3Int(chunk.x, chunk.y, 0), new Vector3Int(16, 16, 1))))
            .Select(t => t == null ? "-" : t.name).ToArray();
    }


    [Fact]
    public void LoadingAWorldRestoresSeedPlayerDimensionTimeStatsAndInventory()
    {
        using (var s = new Session())
        {
            // Builds a save folder by hand, so loading depends only on the files written here and
            // not on an earlier save.
            s.WriteSeed("saved", 4321);
            var dir = Directory.CreateDirectory(s.SaveFile("saved", "playerdata")).FullName;
            File.WriteAllText(s.SaveFile("saved", "timestamp"), "01/01/2026 10:00\n100");
            File.WriteAllBytes(s.SaveFile("saved", "icon"), new Texture2D(2, 2).EncodeToPNG());
            // The lines are position, dimension, then three numbers. The assertions below tie the
            // fourth line, 13, to health and the fifth, 11, to hunger.
            File.WriteAllText(Path.Combine(dir, "playerstats"), "40.5,-20.5,0\ncaves\n700\n13\n11\n");
            // An inventory line refers to an item by its position in Resources.LoadAll's array.
            // Each of the 25 slots starts as "-1,0,0", and slot 1 gets the sword with 1 and
            // durability 37.
            int sword = Array.FindIndex(Resources.LoadAll<ItemObject>("Items"), i => i.name == "sword");
            var slots = Enumerable.Repeat("-1,0,0", 25).ToArray();
            slots[1] = sword + ",1,37";
            File.WriteAllLines(Path.Combine(dir, "inventory"), slots);

            // Clicks the name on the only save entry and waits for the world to load.
            s.Do("wait 1", "ui Canvas/Save Files Grid/PlayWorldButton(Clone)/Name", "wait 5");

            Assert.Equal(4321, Terrain.seed);
            Assert.Equal(new Vector3(40.5f, -20.5f, 0), Player.position);
            Assert.Equal("caves", Files.dimension);
            // The position 40.5,-20.5 lies in cell (40, -21), because -20.5 rounds down to -21.
            // The caves dimension puts coarseDirt there.
            Assert.Equal("coarseDirt", Terrain.Layer1.GetTile(new Vector3Int(40, -21, 0)).name);
            // The global light is off in the caves dimension, as in the cave warp test.
            Assert.False(GameObject.Find("Global Light").GetComponent<Light2D>().enabled);
            var screen = s.Screen();
            Assert.Contains("Canvas/Clock: 11:41", screen);
            Assert.Contains("Canvas/Health Bar/Text: 13/20", screen);
            Assert.Contains("Canvas/Hunger Bar/Text: 11/20", screen);
            Assert.Contains("Canvas/Hotbar/Hotbar Slot 0/Image [sword]", s.Do("key 2").Screen());
            var slot = GameAssets.Inventory.Container[1];
            Assert.Equal("sword", slot.item.name);
            Assert.Equal(37, slot.durability);
            Assert.DoesNotContain("ERROR", s.Log);
        }
    }

    [Fact]
    public void WalkingIntoAnotherChunkSavesTheChunksLeftAndLoadsThoseEntered()
    {
        using (var s = new Session())
        {
            s.StartWorld("walk", 1234);
            s.Command("clear");
            var left = new Vector2Int(-16, 0);
            var tiles = Tiles(left);
            // The sword and the dog are both placed inside chunk (-16, 0), so unloading it has to
            // save them.
            Player.GetComponent<BuildSystem>().DropItem(Files.itemList.First(i => i.name == "sword"), 37, new Vector3(-8, 8, 0));
            s.Command("spawn.Dog.-8.4");
            var dog = GameObject.Find("Entity Parent").GetComponentsInChildren<EntityScript>().Last();
            dog.SetHealth(7);

            s.Do("key D 80");
            // The queue empties by exactly one entry per wait unit, so chunk work is spread over
            // frames rather than done at once.
            var queued = Files.chunksToLoadOrSave.Count;
            Assert.InRange(queued, 1, 7);
            s.Do("wait 1");
            Assert.Equal(queued - 1, Files.chunksToLoadOrSave.Count);
            s.Do("wait 8");
            Assert.Equal(32, Terrain.nearestChunk.x);
            Assert.DoesNotContain(left, Terrain.ActiveChunks);
            // Because clear ran first, the unloaded chunk's Entities folder holds exactly two
            // files: the sword and the dog.
            Assert.Equal(2, Directory.GetFiles(s.SaveFile("walk", "overworld", left.ToString(), "Entities")).Length);
            // Unloading also removes the chunk's cells from the tilemap, while cells in the chunk
            // just entered at x 50 are present.
            Assert.Null(Terrain.Layer1.GetTile(new Vector3Int(-8, 8, 0)));
            Assert.NotNull(Terrain.Layer1.GetTile(new Vector3Int(50, 8, 0)));

            // Adds an entity file naming the item "nothing". Single below needs exactly one ground
            // item after the reload, so this file must not add a second one.
            File.WriteAllText(s.SaveFile("walk", "overworld", left.ToString(), "Entities", "Lost"), "GroundItem\n-8,8\nnothing\n0\n");
            s.Do("key A 80", "wait 10");
            Assert.Contains(left, Terrain.ActiveChunks);
            // The chunk's tiles must come back exactly as they were before it was unloaded.
            Assert.Equal(tiles, Tiles(left));
            var entities = GameObject.Find("Entity Parent").GetComponentsInChildren<EntityScript>();
            Assert.Contains(entities, e => e.prefabName == "Dog" && e.health == 7);
            var item = GameObject.Find("Entity Parent").GetComponentsInChildren<GroundItemScript>().Single();
            Assert.Equal("sword", item.item.name);
            Assert.Equal(37, item.durability);
        }
    }

    [Fact]
    public void SaveAndQuitGoesToTheMenuAndQuitSavesToo()
    {
        using (var s = new Session())
        {
            s.StartWorld("keep", 1234);
            s.Command("give.sword.1");
            s.Command("hunger.9");
            s.Do("key D 10", "key Escape");
            var position = Player.position;
            var chunks = Terrain.ActiveChunks.ToList();
            s.Do("ui Canvas/Options Panel/Save And Quit Button", "wait 2");

            // Scene 0 is the save menu, which now lists the world.
            Assert.Equal(0, Engine.CurrentScene);
            Assert.Contains("Name: keep", s.Screen("Canvas/Save Files Grid"));
            int sword = Resources.LoadAll<ItemObject>("Items").ToList().FindIndex(i => i.name == "sword");
            Assert.StartsWith(sword + ",1,", File.ReadAllLines(s.SaveFile("keep", "playerdata", "inventory"))[0]);
            var stats = File.ReadAllLines(s.SaveFile("keep", "playerdata", "playerstats"));
            // The position is written with default float formatting, so the expected string is
            // built the same way. The third item compared is the fifth line, where hunger 9 should
            // be.
            Assert.Equal(new[] { position.x + "," + position.y + ",0", "overworld", "9" }, new[] { stats[0], stats[1], stats[4] });
            var stamp = File.ReadAllLines(s.SaveFile("keep", "timestamp"));
            // The second timestamp line is DateTime ticks and must fall within the minute before
            // the check.
            Assert.InRange(long.Parse(stamp[1]), DateTime.Now.Ticks - TimeSpan.TicksPerMinute, DateTime.Now.Ticks);
            Assert.Equal(0x89, File.ReadAllBytes(s.SaveFile("keep", "icon"))[0]);
            // All 16 chunks that were active at the moment of saving get a Layer2 file.
            Assert.All(chunks, c => Assert.True(File.Exists(s.SaveFile("keep", "overworld", c.ToString(), "Layer2"))));
            Assert.Equal(16, chunks.Count);

            s.Do("ui Canvas/Save Files Grid/PlayWorldButton(Clone)/Name", "wait 5");
            s.Command("hunger.4");
            // Quitting without the menu also writes the stats, so the later hunger value of 4
            // replaces the earlier 9.
            s.Do("quit");
            Assert.Equal("4", File.ReadAllLines(s.SaveFile("keep", "playerdata", "playerstats"))[4]);
        }
    }

    [Fact]
    public void ObjectPositionIsSavedAndLoadedBack()
    {
        using (var s = new Session())
        {
            s.StartWorld("marks", 1234);
            var player = Player.gameObject;
            // The path is relative to the world folder, and the file holds "x,y,z" followed by a
            // newline.
            Files.SaveObjectPosition(player, "playerdata/marker");
            Assert.Equal("16.5,16.5,0\n", File.ReadAllText(s.SaveFile("marks", "playerdata", "marker")));
            s.Command("tp.3.4");
            Files.LoadObjectPosition(player, "playerdata/marker");
            Assert.Equal(new Vector3(16.5f, 16.5f, 0), Player.position);
            // A missing file loads as Vector3.zero rather than leaving the player where it was.
            Files.LoadObjectPosition(player, "playerdata/nothing");
            Assert.Equal(Vector3.zero, Player.position);
        }
    }

    [Fact]
    public void PositionsSavedUnderACultureWithDecimalCommasLoadBackTheSame()
    {
        var culture = CultureInfo.CurrentCulture;
        // A copy of the invariant culture with a comma as the decimal separator. The finally block
        // puts the old culture back so later tests are unaffected.
        var commas = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        commas.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = commas;
        try
        {
            using (var s = new Session())
            {
                s.StartWorld("commas", 1234);
                s.Command("clear");
                Player.GetComponent<BuildSystem>().DropItem(Files.itemList.First(i => i.name == "apple"), 0, new Vector3(28, 28, 0));
                var dropped = GameObject.Find("Entity Parent").GetComponentInChildren<GroundItemScript>().transform.position;
                Files.SetSpawnPoint(new Vector3(17.5f, 16.5f, 0));
                s.Do("key Escape", "ui Canvas/Options Panel/Save And Quit Button", "wait 2");
                s.Do("ui Canvas/Save Files Grid/PlayWorldButton(Clone)/Name", "wait 5");

                // Under this culture, 16.5 would print as "16,5" and clash with the comma between
                // fields. The assertions require positions, the dropped item and the spawn point
                // to read back unchanged anyway.
                Assert.Equal(new Vector3(16.5f, 16.5f, 0), Player.position);
                Assert.Equal(dropped, GameObject.Find("Entity Parent").GetComponentsInChildren<GroundItemScript>().Single().transform.position);
                Assert.Equal(new Vector3(17.5f, 16.5f, 0), Files.GetSpawnPoint(out _));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CaveEntranceWarpsToTheCavesAndCaveExitBack()
    {
        using (var s = new Session())
        {
            // Seed 1234 has a cave entrance over a cave exit in chunk (208, -272), both at its cell (8, 8).
            s.StartWorld("deep", 1234);
            // Chunk (208, -272) plus its cell (8, 8) gives the cell 216,-264, where the cave
            // entrance is.
            s.Command("tp.216.-264");
            s.Do("wait 40", "mouse 216.5 -263.5", "click 1");

            var cell = new Vector3Int(216, -264, 0);
            var light = GameObject.Find("Global Light").GetComponent<Light2D>();
            var spot = GameObject.Find("Base Spotlight").GetComponent<Light2D>();
            Assert.Equal("caves", Files.dimension);
            // Warping saves the overworld chunk, with the entrance recorded at the cell.
            Assert.Contains("216,-264,caveEntrance", File.ReadAllText(s.SaveFile("deep", "overworld", "(208, -272)", "Layer1")));
            Assert.Equal("caveExit", Terrain.Layer1.GetTile(cell).name);
            // Layer2 of the loaded cave chunks must mix rock, at least one ore and empty cells.
            var rock = Terrain.ActiveChunks.SelectMany(c => Tiles(c).Take(256)).ToList();
            Assert.Contains("rock", rock);
            Assert.Contains(rock, t => t.EndsWith("Ore"));
            Assert.Contains("-", rock);
            Assert.False(light.enabled);
            Assert.True(spot.enabled);
            Assert.Contains("Biome: underground, underground", s.Screen());

            // Right-clicking the cave exit at the same cell warps back, saves the caves chunk and
            // swaps the two lights again.
            s.Do("click 1");
            Assert.Equal("overworld", Files.dimension);
            Assert.Equal("caveEntrance", Terrain.Layer1.GetTile(cell).name);
            Assert.True(File.Exists(s.SaveFile("deep", "caves", "(208, -272)", "Layer1")));
            Assert.True(light.enabled);
            Assert.False(spot.enabled);
        }
    }

    [Fact]
    public void MapOpensZoomsPansFollowsTheSliderAndCloses()
    {
        using (var s = new Session())
        {
            s.StartWorld("atlas", 1234);
            s.Do("wait 150", "key M");
            var chunks = GameObject.Find("Map/Chunks").transform;
            Assert.Equal(16, chunks.GetComponentsInChildren<RawImage>().Length);
            Assert.NotNull(GameObject.Find("Map/Chunks/(16, 16)"));
            Assert.Equal(new Vector3(8.5f * 6.3f, 8.5f * 6.3f, 0), GameObject.Find("Map/Pointer").transform.position);
            var cam = GameObject.Find("Map Camera").GetComponent<Camera>();
            Assert.Equal(new Vector3(8.5f * 6.3f, 8.5f * 6.3f, -10), cam.transform.position);
            var slider = GameObject.Find("Canvas/Map Panel/Zoom Slider").GetComponent<Slider>();

            // The sizes checked here show 10 per scroll step within 20 to 200, starting from 100,
            // with the slider at (size - 20) / 180. One step gives 90 and (90 - 20) / 180 =
            // 70/180. Nine more steps stop at 20.
            s.Do("scroll 1");
            Assert.Equal(90, cam.orthographicSize);
            Assert.Equal(70f / 180f, slider.value, 4);
            for (int i = 0; i < 9; i++) s.Do("scroll 1");
            Assert.Equal(20, cam.orthographicSize);
            s.Do("scroll -1");
            Assert.Equal(30, cam.orthographicSize);
            s.Do("slide Canvas/Map Panel/Zoom Slider 1");
            Assert.Equal(200, cam.orthographicSize);
            Assert.Equal(0.2f, GameObject.Find("Map/Pointer").transform.localScale.x, 4);
            s.Do("scroll -1");
            // At the largest size, scrolling out leaves 200 unchanged.
            Assert.Equal(200, cam.orthographicSize);

            var before = cam.transform.position;
            // A 2-unit drag to the right moves the camera 40 to the left at size 200, and y does
            // not change.
            s.Do("mouse 16 16", "drag 0 18 16");
            Assert.Equal(before.x - 40, cam.transform.position.x, 3);
            Assert.Equal(before.y, cam.transform.position.y, 3);

            var textures = chunks.GetComponentsInChildren<RawImage>().Select(image => image.texture).ToList();
            s.Do("key M");
            Assert.Null(GameObject.Find("Canvas/Map Panel"));
            Assert.False(cam.GetComponent<MapNavigationScript>().enabled);
            s.Do("key M");
            Assert.Equal(16, chunks.childCount);
            // Unity's == reports destroyed objects as null, so closing the map destroys its chunk
            // textures. Reopening builds 16 new chunk images.
            Assert.All(textures, texture => Assert.True(texture == null));
        }
    }

    [Fact]
    public void MinimapFollowsTheNearestChunkAndCoordinatesShowPositionAndBiome()
    {
        using (var s = new Session())
        {
            s.StartWorld("mini", 1234);
            // The minimap camera sits over the nearest chunk corner, (16, 16), and moves to (32,
            // 16) once the player walks east.
            Assert.Equal(new Vector3(16, 16, -10), GameObject.Find("Minimap Camera").transform.position);
            Assert.Contains("Canvas/Coordinates: (16, 16) | Biome: temperate, plains", s.Screen());
            s.Do("key D 80");
            Assert.Equal(new Vector3(32, 16, -10), GameObject.Find("Minimap Camera").transform.position);
            Assert.Contains("Canvas/Coordinates: (25, 16) | Biome: temperate, plains", s.Screen());
        }
    }

    [Fact]
    public void QueuedChunkWorkIsFinishedBeforeAWarpAndBeforeQuitting()
    {
        using (var s = new Session())
        {
            s.StartWorld("rush", 1234);
            s.Command("tp.215.-264");
            // The player ends up next to the entrance with chunk work still queued, so the warp
            // click happens before the queue has drained.
            s.Do("wait 40", "key D 12", "mouse 216.5 -263.5");
            Assert.NotEmpty(Files.chunksToLoadOrSave);
            s.Do("click 1");
            Assert.Equal("caves", Files.dimension);
            s.Do("key A 3");
            Assert.NotEmpty(Files.chunksToLoadOrSave);
            // Quits while chunks are still queued. Each chunk folder name contains a comma, and
            // every such folder in both dimensions must have a non-empty Layer1, so queued work is
            // finished rather than dropped.
            s.Do("quit");
            foreach (var dimension in new[] { "overworld", "caves" })
                foreach (var chunk in Directory.GetDirectories(s.SaveFile("rush", dimension)).Where(d => d.Contains(",")))
                    Assert.NotEmpty(File.ReadAllLines(Path.Combine(chunk, "Layer1")));
        }
    }

    [Fact]
    public void MapOpenedWhileChunksAreQueuedLeavesLoadingAndSavingAsTheyAre()
    {
        using (var s = new Session())
        {
            s.StartWorld("glance", 1234);
            s.Command("tp.300.300");
            // Opens and closes the map while the far teleport still has chunks queued. The queue
            // must still drain and the start chunk must still be saved.
            s.Do("key M", "wait 5", "key M", "wait 50");
            Assert.Empty(Files.chunksToLoadOrSave);
            Assert.NotEmpty(File.ReadAllLines(s.SaveFile("glance", "overworld", "(16, 16)", "Layer1")));
            s.Do("quit");
            Assert.DoesNotContain("ERROR", s.Log);
            Assert.True(File.Exists(s.SaveFile("glance", "timestamp")));
        }
    }
}
