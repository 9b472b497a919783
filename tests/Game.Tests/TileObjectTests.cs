/*
 * Drives a fresh game Session per test, always starting world "w" with seed 1234, and checks tile
 * objects by reading tile names back from the Layer1 and Layer2 tilemaps, from saved chunk files
 * and from components on objects under those maps. Map and Under search the live scene on every
 * call, so they only work after StartWorld has loaded a world. Each Session sits in a using block,
 * so it is disposed when its test ends, even if an assertion fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Experimental.Rendering.LWRP;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// Tile objects and world details, driven through Play's game scene: doors, water, crops, trees,
/// torches, snow and the structure file rewrite. Seed 1234 spawns the player at (16.5, 16.5) on
/// grass with free cells around, and has snow around (-32, -32).
/// </summary>
public class TileObjectTests
{
    /// <summary>
    /// GameObject.Find returns null when nothing matches, so calling this before a world is loaded
    /// throws a NullReferenceException instead of returning null.
    /// </summary>
    static Tilemap Map(string name) { return GameObject.Find("Grid/" + name).GetComponent<Tilemap>(); }

    /// <summary>
    /// Looks only at direct children of the tilemap's transform, because enumerating a Transform
    /// does not recurse. A child whose name matches but has no T component adds a null entry rather
    /// than being skipped.
    /// </summary>
    static List<T> Under<T>(string map, string prefix) where T : Component
    {
        var list = new List<T>();
        foreach (Transform child in Map(map).transform)
            if (child.name.StartsWith(prefix)) list.Add(child.GetComponent<T>());
        return list;
    }

    [Fact]
    public void RightClickingADoorSwitchesOnlyThatDoorBetweenClosedAndOpen()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            // Two doors let the test tell a toggle of the clicked cell apart from a change that
            // spreads to the neighbour at 18,16.
            s.Command("give.door.2");
            s.Do("mouse 17.5 16.5", "click 1", "mouse 18.5 16.5", "click 1");
            Assert.Equal("doorClosed", Session.TileAt("Layer2", 17, 16));
            Assert.Equal("doorClosed", Session.TileAt("Layer2", 18, 16));
            // The first right click on each cell places a closed door. Right-clicking the placed
            // door at 17,16 opens it, while the door at 18,16 must stay closed.
            s.Do("mouse 17.5 16.5", "click 1");
            Assert.Equal("doorOpen", Session.TileAt("Layer2", 17, 16));
            Assert.Equal("doorClosed", Session.TileAt("Layer2", 18, 16));
            s.Do("click 1");
            Assert.Equal("doorClosed", Session.TileAt("Layer2", 17, 16));
            // One more click reopens 17,16 before saving, so the file has to record doorOpen there
            // and doorClosed for the untouched neighbour.
            s.Do("click 1", "key Escape", "ui Canvas/Options Panel/Save And Quit Button", "wait 2");
            // Cells 17 and 18 on row 16 both lie in the chunk keyed "(16, 16)", whose 16 by 16
            // block starts at that corner cell.
            var saved = File.ReadAllLines(s.SaveFile("w", "overworld", "(16, 16)", "Layer2"));
            Assert.Contains("17,16,doorOpen", saved);
            Assert.Contains("18,16,doorClosed", saved);
        }
    }

    [Fact]
    public void WaterFlowsIntoAnEmptiedFloorCellAfterItsDelayOnlyWhileThePlayerIsNear()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            s.Command("give.water.1");
            // Dig out a grass cell (1 s), pour the water into it, then dig the cell beside it.
            s.Do("mouse 17.5 16.5", "wait 1", "click 0 55", "click 1");
            Assert.Equal("water", Session.TileAt("Layer1", 17, 16));
            s.Do("mouse 18.5 16.5", "wait 1", "click 0 55");
            Assert.Null(Session.TileAt("Layer1", 18, 16));
            // After 40 more wait units the dug neighbour is still empty, and it is water after 10
            // more, so the flow delay ends between those two waits.
            s.Do("wait 40");
            Assert.Null(Session.TileAt("Layer1", 18, 16));
            s.Do("wait 10");
            Assert.Equal("water", Session.TileAt("Layer1", 18, 16));

            // More than 10 units away (still in the same chunk) the water stays put.
            s.Command("tp.9.9");
            // Emptying 17,15 straight on the tilemap gives the water at 17,16 a new empty
            // neighbour without any digging.
            Map("Layer1").SetTile(new Vector3Int(17, 15, 0), null);
            s.Do("wait 100");
            Assert.Null(Session.TileAt("Layer1", 17, 15));
            // Back at the spawn the same empty cell now fills, so the player's distance, not the
            // cell, kept the water back.
            s.Command("tp.16.16");
            s.Do("wait 60");
            Assert.Equal("water", Session.TileAt("Layer1", 17, 15));

            // A tile put into the cell during the delay (as a chunk load does) is left alone.
            Map("Layer1").SetTile(new Vector3Int(19, 16, 0), null);
            s.Do("wait 10");
            // The sand tile is looked up by name in the SaveFileManager's Tiles list. If no tile
            // has that name, Find returns null and the final assertion fails.
            Map("Layer1").SetTile(new Vector3Int(19, 16, 0), Camera.main.GetComponent<SaveFileManager>().Tiles.Find(t => t.name == "sand"));
            s.Do("wait 60");
            Assert.Equal("sand", Session.TileAt("Layer1", 19, 16));
        }
    }

    [Fact]
    public void APlantedCropGrowsThroughItsStageTiles()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            s.Command("give.hoe.1", "give.seeds.1");
            // Key 1 selects the hoe, which turns the grass at 16,17 into farmland. Key 2 then
            // selects the seeds, which are planted on the same cell.
            s.Do("mouse 16.5 17.5", "key 1", "click 1");
            Assert.Equal("farmland", Session.TileAt("Layer1", 16, 17));
            s.Do("key 2", "click 1");
            var stages = new List<string> { Session.TileAt("Layer2", 16, 17) };
            // Polls every 5 wait units, for at most 4000, and appends a name only when the tile
            // changes, so stages records each distinct tile once, in order. For example, if crop1
            // appeared at 800 and crop2 at 1600, the list would become crop0, crop1, crop2 and the
            // loop would stop at 1600.
            for (int frame = 0; frame < 4000 && stages[stages.Count - 1] != "crop2"; frame += 5)
            {
                s.Do("wait 5");
                if (Session.TileAt("Layer2", 16, 17) != stages[stages.Count - 1]) stages.Add(Session.TileAt("Layer2", 16, 17));
            }
            Assert.Equal(new[] { "crop0", "crop1", "crop2" }, stages);
            // crop2 must be the last stage, so it stays unchanged after a further wait.
            s.Do("wait 100");
            Assert.Equal("crop2", Session.TileAt("Layer2", 16, 17));
        }
    }

    [Fact]
    public void TreesTakeTheSpriteOfTheirTemperatureBiome()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            s.Command("tp.-32.-32");
            // The wait gives the chunks around the new position time to load, so their trees exist
            // under Layer2.
            s.Do("wait 40");
            var terrain = Camera.main.GetComponent<TerrainScript>();
            var seen = new HashSet<string>();
            foreach (var tree in Under<SpriteRenderer>("Layer2", "tree"))
            {
                var p = tree.transform.position;
                // Tree objects sit at cell centres, so subtracting 0.5 gives a whole number and
                // the int cast truncates nothing, even below zero. For example, (-27.5, -30.5)
                // gives cell (-28, -31).
                string biome = terrain.GetTemperatureBiome(new Vector2Int((int)(p.x - 0.5f), (int)(p.y - 0.5f)));
                Assert.Equal("tree_" + biome, tree.sprite.name);
                seen.Add(biome);
            }
            // Requiring both biomes makes the check cover more than one tree sprite.
            Assert.Contains("snow", seen);
            Assert.Contains("temperate", seen);
        }
    }

    [Fact]
    public void TorchLightFollowsPerlinNoiseOverTimeBetweenItsMinimumAndMaximum()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            s.Command("give.torch.2");
            s.Do("mouse 17.5 16.5", "click 1", "mouse 15.5 16.5", "click 1", "wait 1");
            var torches = Under<LightFlickerScript>("Layer2", "torch");
            Assert.Equal(2, torches.Count);
            // The private per-torch offset is read by reflection so the test can compute the
            // intensity it expects.
            var offset = typeof(LightFlickerScript).GetField("random", BindingFlags.NonPublic | BindingFlags.Instance);
            var seen = new HashSet<float>();
            for (int i = 0; i < 50; i++)
            {
                s.Do("wait 3");
                foreach (var torch in torches)
                {
                    // The expected intensity is Perlin noise sampled at (offset, Time.time *
                    // speed), mapped into 0.5 to 1. For example, noise 0.4 gives 0.5 + 0.4 * 0.5 =
                    // 0.7. Exact equality holds only while Time.time matches the time of the
                    // torch's own update.
                    float noise = Mathf.PerlinNoise((float)offset.GetValue(torch), Time.time * torch.speed);
                    Assert.Equal(Mathf.Lerp(0.5f, 1, noise), torch.myLight.intensity);
                    Assert.InRange(torch.myLight.intensity, 0.5f, 1);
                }
                seen.Add(torches[0].myLight.intensity);
            }
            // More than 40 distinct values across 50 samples shows that the light keeps changing
            // over time.
            Assert.True(seen.Count > 40);
            // The two torches have different offsets, so their intensities must differ at the same
            // moment.
            Assert.NotEqual(torches[0].myLight.intensity, torches[1].myLight.intensity);
        }
    }

    [Fact]
    public void EnteringSnowStartsTheParticlesAndFadesInLeavingFadesOut()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            var terrain = Camera.main.GetComponent<TerrainScript>();
            Assert.Equal(0, terrain.snowParticles.particleCount);
            s.Command("tp.-32.-32");
            Assert.Contains("Biome: snow", s.Screen("Canvas/Coordinates"));
            // Entering snow at once emits at least 200 particles and starts the material's alpha
            // low, between 0.005 and 0.05.
            Assert.True(terrain.snowParticles.particleCount >= 200);
            float alpha = terrain.snowMaterial.color.a;
            Assert.InRange(alpha, 0.005f, 0.05f);
            s.Do("wait 20");
            // 20 wait units raise alpha by exactly 0.2 (to 3 decimals), so the fade-in is linear.
            // A further 100 units brings it close to 1.
            Assert.Equal(alpha + 0.2f, terrain.snowMaterial.color.a, 3);
            s.Do("wait 100");
            Assert.InRange(terrain.snowMaterial.color.a, 0.98f, 1);

            s.Command("tp.16.16");
            Assert.DoesNotContain("Biome: snow", s.Screen("Canvas/Coordinates"));
            s.Do("wait 120");
            Assert.InRange(terrain.snowMaterial.color.a, 0, 0.01f);
            s.Do("wait 250");
            // The particles only drop to zero a long time after alpha has reached zero.
            Assert.Equal(0, terrain.snowParticles.particleCount);

            // Leaving during a fade-in turns that fade round at the same pace.
            s.Command("tp.-32.-32");
            s.Do("wait 30");
            alpha = terrain.snowMaterial.color.a;
            s.Command("tp.16.16");
            s.Do("wait 10");
            // Ten units after leaving, alpha is 0.1 to 0.2 below its value at the turn. That
            // matches the fade-in rate of 0.2 per 20 units, now running backwards.
            Assert.InRange(terrain.snowMaterial.color.a, alpha - 0.2f, alpha - 0.1f);
        }
    }

    [Fact]
    public void OKeyRewritesStructureTileIndicesIntoTileNames()
    {
        using (var s = new Session())
        {
            s.StartWorld("w", 1234);
            var tiles = Camera.main.GetComponent<SaveFileManager>().Tiles;
            var named = new Dictionary<string, string[]>();
            // Rewrites every structure file from x,y,name lines into x,y,index lines, using
            // positions in the Tiles list. The original lines are kept in named, so pressing O
            // must restore each file exactly.
            foreach (var file in Directory.GetFiles(Path.Combine(s.DataPath, "Resources", "Structures"), "*", SearchOption.AllDirectories))
            {
                named[file] = File.ReadAllLines(file);
                var lines = (string[])named[file].Clone();
                for (int i = 0; i < lines.Length; i++)
                {
                    var split = lines[i].Split(',');
                    int index = tiles.FindIndex(t => t.name == split[2]);
                    // FindIndex gives -1 for a name missing from Tiles, and the assertion message
                    // then shows that name.
                    Assert.True(index >= 0, split[2]);
                    lines[i] = split[0] + "," + split[1] + "," + index;
                }
                File.WriteAllLines(file, lines);
            }
            // The .meta file is written after the loop, so it is not in named. It has no x,y,tile
            // fields, and the rewrite has to leave its text unchanged.
            string meta = Path.Combine(s.DataPath, "Resources", "Structures", "Igloo1", "Layer1.meta");
            File.WriteAllText(meta, "fileFormatVersion: 2\n");

            s.Do("key O");
            foreach (var file in named.Keys) Assert.Equal(named[file], File.ReadAllLines(file));
            Assert.Equal("fileFormatVersion: 2\n", File.ReadAllText(meta));
            Assert.DoesNotContain("ERROR", s.Log);
        }
    }
}
