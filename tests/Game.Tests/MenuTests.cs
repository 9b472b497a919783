/*
 * Drives the main menu of scene 0 and the move into scene 1. Tests write save folders by hand,
 * rebuild the world list, click its entries, create worlds by name and quit. Each test uses a new
 * Session without starting a world, so the menu is what shows. Results are checked through the
 * save folders, PlayerPrefs, Engine.CurrentScene and the rendered screen text.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary> The main menu and the start of a new world, driven through Play's scenes. </summary>
public class MenuTests
{
    /// <summary>
    /// Writes a minimal save folder: a timestamp file with the text shown as last played on its
    /// first line and a tick count on its second, plus a 3 by 2 PNG icon whose width the listing
    /// test checks.
    /// </summary>
    static void WriteWorld(Session s, string name, string shown, long ticks)
    {
        var dir = s.SaveFile(name);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "timestamp"), shown + "\n" + ticks);
        var icon = new Texture2D(3, 2);
        File.WriteAllBytes(Path.Combine(dir, "icon"), icon.EncodeToPNG());
    }

    [Fact]
    public void MenuListsSavedWorldsNewestFirst()
    {
        using (var s = new Session())
        {
            // One frame lets the menu build its list before the empty-list message is checked.
            s.Do("wait 1");
            Assert.Contains("There are no saved world files", s.Screen());
            WriteWorld(s, "old", "01/01/2026 10:00", 100);
            WriteWorld(s, "new", "02/01/2026 10:00", 200);
            // The list is rebuilt by calling UpdateSelectWorldList directly once the folders
            // exist.
            Camera.main.GetComponent<MainMenuScript>().UpdateSelectWorldList();
            s.Do("wait 1");
            var screen = s.Screen("Canvas/Save Files Grid");
            // The world with the later timestamp comes first.
            Assert.True(screen.IndexOf(": new") < screen.IndexOf(": old"));
            Assert.Contains("Last played: 02/01/2026 10:00", screen);
            Assert.Contains("Found save files (2)", screen);
            var entry = GameObject.Find("Canvas/Save Files Grid").transform.GetChild(0);
            // The third child of an entry holds the icon; its width of 3 matches the texture
            // WriteWorld saved.
            Assert.Equal(3, ((Texture2D)entry.GetChild(2).GetComponentInChildren<UnityEngine.UI.RawImage>().texture).width);
        }
    }

    [Fact]
    public void CreateWorldRefusesAnEmptyNameAndLoadsTheGameForAName()
    {
        using (var s = new Session())
        {
            // Creating with an empty name only logs an error, and the scene stays 0.
            s.Do("wait 1", "ui Canvas/Create World Button", "wait 2");
            Assert.Contains("ERROR: World name can't be nothing!", s.Log);
            Assert.Equal(0, Engine.CurrentScene);
            s.Do("type Canvas/New World Input alpha", "ui Canvas/Create World Button", "wait 2");
            Assert.Equal(1, Engine.CurrentScene);
            // The chosen name reaches the game scene through the saveFileName preference.
            Assert.Equal("alpha", PlayerPrefs.GetString("saveFileName"));
        }
    }

    [Fact]
    public void WorldEntriesPlayAndDelete()
    {
        using (var s = new Session())
        {
            s.Do("wait 1");
            WriteWorld(s, "keep", "01/01/2026 10:00", 100);
            WriteWorld(s, "drop", "02/01/2026 10:00", 200);
            Camera.main.GetComponent<MainMenuScript>().UpdateSelectWorldList();
            s.Do("wait 1");
            var grid = GameObject.Find("Canvas/Save Files Grid").transform;
            // Entry 0 is "drop", the newer world, so its Delete Button removes that folder and the
            // list shrinks to one.
            s.Do("ui Canvas/Save Files Grid/" + grid.GetChild(0).name + "/Delete Button");
            Assert.False(Directory.Exists(s.SaveFile("drop")));
            var screen = s.Screen("Canvas/Save Files Grid");
            Assert.DoesNotContain("drop", screen);
            Assert.Contains("Found save files (1)", screen);
            // Entry 0 is now "keep", and clicking its name loads it into scene 1.
            s.Do("ui Canvas/Save Files Grid/" + grid.GetChild(0).name + "/Name", "wait 2");
            Assert.Equal(1, Engine.CurrentScene);
            Assert.Equal("keep", PlayerPrefs.GetString("saveFileName"));
        }
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        using (var s = new Session())
        {
            s.Do("wait 1", "ui Canvas/Quit Button");
            // The Quit button only sets the engine's quit request, which is the flag checked here.
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void NewWorldWritesSeedFindsSpawnAndStartsTheClock()
    {
        using (var s = new Session())
        {
            // Ten frames after creating, the world has its seed file, a spawn point and its first
            // chunks loaded.
            s.Do("wait 1", "type Canvas/New World Input fresh", "ui Canvas/Create World Button", "wait 10");
            Assert.True(File.Exists(s.SaveFile("fresh", "seed")));
            var terrain = Camera.main.GetComponent<TerrainScript>();
            Assert.True(terrain.hasFoundSuitableSpawn);
            var player = GameObject.Find("Player").transform.position;
            var ground = terrain.Layer1.GetTile(terrain.Layer1.WorldToCell(player)).name;
            // The spawn search leaves the player on a grass, sand or snow tile of Layer1.
            Assert.Contains(ground, new[] { "grass", "sand", "snow" });
            Assert.Equal(16, terrain.ActiveChunks.Count);
            var spawn = File.ReadAllLines(s.SaveFile("fresh", "playerdata", "spawnpoint"));
            // The spawnpoint file holds "x,y" on its first line and the dimension on its second.
            Assert.Equal(player.x + "," + player.y, spawn[0]);
            Assert.Equal("overworld", spawn[1]);
            int time = Camera.main.GetComponent<DayNightCycle>().time;
            // A new world starts at minute 541 or 542, and 100 frames later the clock is exactly
            // two minutes on.
            Assert.InRange(time, 541, 542);
            s.Do("wait 100");
            Assert.Equal(time + 2, Camera.main.GetComponent<DayNightCycle>().time);
            Assert.DoesNotContain("exception", s.Log);
        }
    }
}
