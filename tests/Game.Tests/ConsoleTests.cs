/*
 * Exercises the in-game command console from end to end. Each test starts in a fresh Session,
 * presses Period to open the console, types commands through Say and compares the colour and text
 * of the last feedback line with the game state the command should change. Actions are strings
 * passed to Session.Do, such as "key", "type", "ui", "wait" and "scroll". Assertions read scene
 * objects found by hierarchy path or the rendered text from Screen. The console and the options
 * panel pause the game, so several tests hold movement or zoom keys while a panel is open and
 * check that nothing changed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary> The command console, its give buttons, the options panel, the stats text and the zoom, driven through Play's scene 1. </summary>
public class ConsoleTests
{
    /// <summary>
    /// Every test gets its own Session with world "w" and seed 1234 already started, so commands
    /// act on a loaded player and terrain in scene 1.
    /// </summary>
    static Session Start()
    {
        var s = new Session();
        s.StartWorld("w", 1234);
        return s;
    }

    /// <summary> Types a command into the open console; returns its last feedback line as "colour text". </summary>
    static string Say(Session s, string command)
    {
        // The "type" action enters the text into the console's input field, and the feedback is
        // read straight after, so a command's reply must appear within this one Do call.
        s.Do("type Canvas/Command Panel/Input Field " + command);
        // TrimEnd drops the trailing newline first; otherwise Last would return an empty string
        // instead of the newest line.
        var line = GameObject.Find("Canvas/Command Panel/Feedback").GetComponent<Text>().text.TrimEnd('\n').Split('\n').Last();
        // Feedback lines have the form <color=NAME>[...]message</color>. "<color=" is seven
        // characters, so the colour is the text from index 7 up to the first '>'. For
        // <color=red>[...]Command not recognised</color> this gives "red", and the next line
        // appends " Command not recognised".
        string colour = line.Substring(7, line.IndexOf('>') - 7);
        return colour + " " + line.Substring(line.IndexOf(']') + 1).Replace("</color>", "");
    }

    static Vector3 PlayerAt() { return GameObject.Find("Player").transform.position; }

    [Fact]
    public void PeriodOpensPausedConsoleEscapeClosesItAndUnknownCommandsAreRefused()
    {
        using (var s = Start())
        {
            var start = PlayerAt();
            // Both actions run in one Do. D is held for 10 frames while the console is open, and
            // the position check below shows that the pause stops movement.
            s.Do("key Period", "key D 10");
            Assert.Contains("Canvas/Command Panel/Grid/GiveItemButton(Clone)/Image [sword]", s.Screen());
            Assert.True(GameEvents.current.pauseGame);
            Assert.Equal(start, PlayerAt());
            // An unknown word is refused in red and is also written to the log as an error.
            Assert.Equal("red Command not recognised", Say(s, "dance"));
            Assert.Contains("ERROR: Command not recognised", s.Log);
            var collider = GameObject.Find("Player").GetComponent<Collider2D>();
            Assert.Equal("white Collider turned (off)", Say(s, "collider.off"));
            Assert.False(collider.enabled);
            Assert.Equal("white Collider turned (on)", Say(s, "collider.on"));
            Assert.True(collider.enabled);
            // collider accepts only .on or .off; any other suffix is refused like an unknown
            // command.
            Assert.Equal("red Command not recognised", Say(s, "collider.maybe"));
            // Escape closes the console and lifts the pause, so the same D press now moves the
            // player right.
            s.Do("key Escape");
            Assert.DoesNotContain("Command Panel", s.Screen());
            Assert.False(GameEvents.current.pauseGame);
            s.Do("key D 10");
            Assert.True(PlayerAt().x > start.x);
        }
    }

    [Fact]
    public void SpawnChecksNameAndCoordinatesAndClearRemovesEveryEntity()
    {
        using (var s = Start())
        {
            var entities = GameObject.Find("Entity Parent").transform;
            s.Do("key Period");
            // Clearing first and waiting one frame before spawning empties Entity Parent of what
            // the world spawned, so the count below is exactly the one spider.
            Say(s, "clear");
            s.Do("wait 1");
            // Coordinates are parsed as numbers and echoed as a Vector3 with one decimal, so 5 and
            // 5 print as (5.0, 5.0, 0.0).
            Assert.Equal("white Spawned entity: (Spider) at position: (5.0, 5.0, 0.0)", Say(s, "spawn.Spider.5.5"));
            // Neither a bad name nor a non-numeric coordinate spawns anything, so the child count
            // stays at 1.
            Assert.Equal("red Invalid entity name", Say(s, "spawn.Dragon.5.5"));
            Assert.Equal("red Invalid spawning coordinates", Say(s, "spawn.Spider.a.5"));
            Assert.Equal(1, entities.childCount);
            Assert.NotNull(entities.GetChild(0).GetComponent<SpiderScript>());
            // clear reports how many entities it removed, here the single spider.
            Assert.Equal("white Removed (1) entities", Say(s, "clear"));
            Assert.Equal(0, entities.childCount);
        }
    }

    [Fact]
    public void ExploreSavesUnvisitedChunksAndCaptureChunkWritesAnImage()
    {
        using (var s = Start())
        {
            s.Do("key Period");
            // explore needs two integer arguments; a letter and a missing y are both refused.
            Assert.Equal("red Please input valid x and y values", Say(s, "explore.a.1"));
            Assert.Equal("red Please input valid x and y values", Say(s, "explore.2"));
            var origin = Camera.main.GetComponent<TerrainScript>().nearestChunk;
            // A chunk offset by -48 on each axis from the chunk nearest the camera. It has no save
            // folder before exploring, and explore.6.6 must create one.
            var far = new Vector2Int(origin.x - 48, origin.y - 48).ToString();
            Assert.False(Directory.Exists(s.SaveFile("w", "overworld", far)));
            Assert.Equal("white Exploring chunks...", Say(s, "explore.6.6"));
            // Exploring runs over many frames, so the test waits 45 before checking.
            s.Do("wait 45");
            // The far chunk is saved with its Layer1 file but is not left in ActiveChunks, so
            // exploring writes chunks to disk without keeping them loaded.
            Assert.True(File.Exists(Path.Combine(s.SaveFile("w", "overworld", far), "Layer1")));
            Assert.DoesNotContain(new Vector2Int(origin.x - 48, origin.y - 48), Camera.main.GetComponent<TerrainScript>().ActiveChunks);
            // This larger request adds a warning line, so the test searches the whole feedback
            // text rather than using Say's result.
            Say(s, "explore.11.1");
            Assert.Contains("This will take a while", GameObject.Find("Canvas/Command Panel/Feedback").GetComponent<Text>().text);

            // The capture goes to the working directory under a name starting with command(3, 4).
            // Leftovers from earlier runs are removed so that Single below finds exactly the new
            // file.
            foreach (var old in Directory.GetFiles(Directory.GetCurrentDirectory(), "command(3, 4)*")) File.Delete(old);
            Assert.Equal("white Captured chunk with coordinates: (3, 4)", Say(s, "captureChunk.3.4"));
            var capture = Directory.GetFiles(Directory.GetCurrentDirectory(), "command(3, 4)*").Single();
            var image = new Texture2D(1, 1);
            // The PNG is decoded to check its size: a captured chunk is 16 pixels wide.
            image.LoadImage(File.ReadAllBytes(capture));
            File.Delete(capture);
            Assert.Equal(16, image.width);
        }
    }

    [Fact]
    public void TimeSetsTheClockAndResetsOutOfRangeToMidnight()
    {
        using (var s = Start())
        {
            var cycle = Camera.main.GetComponent<DayNightCycle>();
            s.Do("key Period");
            // 1439 is the last minute accepted. 1440 and -1 are not refused but reset the clock to
            // 0, while a word is refused and leaves the time as it was.
            Assert.Equal("white time set to: 1439", Say(s, "time.1439"));
            Assert.Equal(1439, cycle.time);
            Assert.Equal("white time set to: 0", Say(s, "time.1440"));
            Assert.Equal(0, cycle.time);
            // 600 minutes is 10:00, and 50 frames later the clock shows 10:01, so one game minute
            // passes in those frames.
            Say(s, "time.600");
            s.Do("wait 50");
            Assert.Contains("Canvas/Clock: 10:01", s.Screen());
            Assert.Equal("white time set to: 0", Say(s, "time.-1"));
            Assert.Equal("red Time must be integer between 0 and 1440", Say(s, "time.noon"));
            Assert.Equal(0, cycle.time);
        }
    }

    [Fact]
    public void HealthAndHungerSetTheBarsAndRefuseNonNumbers()
    {
        using (var s = Start())
        {
            s.Do("key Period");
            // Both commands set the value shown on a bar out of 20. A non-integer argument is
            // refused, and the screen check shows that the bars keep 5 and 7.
            Assert.Equal("white Health set to: 5", Say(s, "health.5"));
            Assert.Equal("red Health must be a valid integer", Say(s, "health.full"));
            Assert.Equal("white Hunger set to: 7", Say(s, "hunger.7"));
            Assert.Equal("red Hunger must be a valid integer", Say(s, "hunger.full"));
            var screen = s.Screen();
            Assert.Contains("Canvas/Health Bar/Text: 5/20", screen);
            Assert.Contains("Canvas/Hunger Bar/Text: 7/20", screen);
        }
    }

    [Fact]
    public void TeleportStaysInsideTheWorldAndSpeedIsCappedAt100()
    {
        using (var s = Start())
        {
            s.Do("key Period");
            // The reply prints x with an explicit + sign. The player lands exactly on the integer
            // coordinates, and z is left as it was.
            Assert.Equal("white Teleported to (x: +10, y:-20)", Say(s, "tp.10.-20"));
            Assert.Equal(new Vector3(10, -20, PlayerAt().z), PlayerAt());
            // 32000 on either axis is refused and the player stays put, while 31999 is accepted,
            // so the bound lies between them.
            Assert.Equal("red Coordinates are too far away", Say(s, "tp.0.32000"));
            Assert.Equal("red Coordinates are too far away", Say(s, "tp.-32000.0"));
            Assert.Equal(new Vector3(10, -20, PlayerAt().z), PlayerAt());
            Say(s, "tp.31999.-31999");
            Assert.Equal(new Vector3(31999, -31999, PlayerAt().z), PlayerAt());

            var movement = GameObject.Find("Player").GetComponent<PlayerMovement>();
            // 100 is the highest speed accepted, and it also becomes defaultMoveSpeed; 101 is
            // refused without changing it.
            Assert.Equal("white Speed set to (100)", Say(s, "speed.100"));
            Assert.Equal(100, movement.moveSpeed);
            Assert.Equal("red Speed selected is too fast! Max speed is 100", Say(s, "speed.101"));
            Assert.Equal(100, movement.defaultMoveSpeed);
            // A negative speed is taken as its absolute value: -7 gives 7.
            Say(s, "speed.-7");
            Assert.Equal(7, movement.moveSpeed);
        }
    }

    [Fact]
    public void LdstructPaintsAStructureAndStostructWritesItUnderTheDataPath()
    {
        using (var s = Start())
        {
            var p = PlayerAt();
            // The target is three tiles up and right of the player, truncated to integers, and the
            // reply echoes these integers.
            int x = (int)p.x + 3, y = (int)p.y + 3;
            s.Do("key Period");
            Assert.Equal("white Loaded Structure: (Igloo1) at (x:" + x + ", y:" + y + ")", Say(s, "ldstruct.Igloo1." + x + "." + y));
            var layer2 = GameObject.Find("Grid/Layer2").GetComponent<UnityEngine.Tilemaps.Tilemap>();
            // Igloo1 has a chest at offset (8, 8) from the load point on Layer2, which shows that
            // the tiles were actually painted.
            Assert.Equal("chest", layer2.GetTile(new Vector3Int(x + 8, y + 8, 0)).name);
            // Storing at the same point writes the tiles into files under
            // DataPath/Resources/Structures/Copy, one file per layer.
            Assert.Equal("white Stored Structure as: (Copy) at (x:" + x + ", y:" + y + ")", Say(s, "stostruct.Copy." + x + "." + y));
            foreach (var layer in new[] { "Layer1", "Layer2" })
            {
                var stored = File.ReadAllLines(Path.Combine(s.DataPath, "Resources", "Structures", "Copy", layer));
                var igloo = File.ReadAllLines(Path.Combine(s.DataPath, "Resources", "Structures", "Igloo1", layer));
                // Except checks only that every Igloo1 line appears in the stored copy; the copy
                // may have extra lines.
                Assert.Empty(igloo.Except(stored));
            }
        }
    }

    [Fact]
    public void GiveAddsKnownItemsWithFullDurabilityAndWarpKnowsTwoDimensions()
    {
        using (var s = Start())
        {
            var inventory = GameObject.Find("Player").GetComponent<InventorySystem>().inventory;
            s.Do("key Period");
            Assert.Equal("white Given: (sword x 1)", Say(s, "give.sword.1"));
            Assert.Equal("white Given: (stone x 5)", Say(s, "give.stone.5"));
            Assert.Equal("red Item not recognised. You have misspelled the item name or the item does not exist", Say(s, "give.dragon.1"));
            var sword = inventory.Container.First(slot => slot.item != null && slot.item.name == "sword");
            // A given tool starts at its item's full durability, as read from the ToolObject.
            Assert.Equal(((ToolObject)sword.item).durability, sword.durability);
            // Stone is summed across slots, so the check holds however the five are stacked.
            Assert.Equal(5, inventory.Container.Where(slot => slot.item != null && slot.item.name == "stone").Sum(slot => slot.amount));

            var sfm = Camera.main.GetComponent<SaveFileManager>();
            // An unknown dimension leaves SaveFileManager.dimension at overworld. caves is
            // accepted and takes effect within the 5 frames waited below.
            Assert.Equal("red Dimension not recognised", Say(s, "warp.moon"));
            Assert.Equal("overworld", sfm.dimension);
            Assert.Equal("white Warping to dimension: (caves)", Say(s, "warp.caves"));
            s.Do("wait 5");
            Assert.Equal("caves", sfm.dimension);
        }
    }

    [Fact]
    public void EachGiveButtonGivesOneOfItsItem()
    {
        using (var s = Start())
        {
            s.Do("key Period");
            var grid = GameObject.Find("Canvas/Command Panel/Grid").transform;
            // There is one button for each item in itemList that is not unobtainable, in the same
            // order, so the sword's list index is also its button index.
            var items = Camera.main.GetComponent<SaveFileManager>().itemList.Where(item => !item.unobtainable).ToList();
            Assert.Equal(items.Count, grid.childCount);
            int sword = items.FindIndex(item => item.name == "sword");
            Assert.Equal("sword", grid.GetChild(sword).GetComponent<ToolTipScript>().item.name);
            // Clicking the button at the sword's index fills the input field with give.sword.1 and
            // runs it, as the feedback and the inventory show.
            s.Do("ui Canvas/Command Panel/Grid/GiveItemButton(Clone)#" + sword);
            Assert.Contains("Canvas/Command Panel/Input Field/Text: give.sword.1", s.Screen());
            Assert.Contains("]Given: (sword x 1)", s.Screen("Canvas/Command Panel/Feedback"));
            var inventory = GameObject.Find("Player").GetComponent<InventorySystem>().inventory;
            // Exactly one sword is added, matched by item reference.
            Assert.Equal(1, inventory.Container.Where(slot => slot.item == items[sword]).Sum(slot => slot.amount));
        }
    }

    [Fact]
    public void EscapeOpensPausedOptionsAndResumeClosesThem()
    {
        using (var s = Start())
        {
            var start = PlayerAt();
            // Escape opens the options panel instead of the console. As with the console, the game
            // is paused and D does not move the player.
            s.Do("key Escape", "key D 10");
            Assert.Contains("Canvas/Options Panel/Resume Button/Text: Resume", s.Screen());
            Assert.Equal(start, PlayerAt());
            // Resume closes the panel and unpauses, so D moves the player again.
            s.Do("ui Canvas/Options Panel/Resume Button");
            Assert.DoesNotContain("Options Panel", s.Screen());
            Assert.False(GameEvents.current.pauseGame);
            s.Do("key D 10");
            Assert.True(PlayerAt().x > start.x);
        }
    }

    [Fact]
    public void F1ShowsTheStatsTextAndF1AgainHidesIt()
    {
        using (var s = Start())
        {
            s.Do("key Period");
            // clear followed by one spawn makes the entity count in the stats line exactly 1.
            Say(s, "clear");
            Say(s, "spawn.Spider.5.5");
            // Escape closes the console before F1 shows the stats. 20 ms and 50 fps are the same
            // frame time expressed two ways.
            s.Do("key Escape", "key F1", "wait 1");
            Assert.Contains("Canvas/Stats Text: 20 ms | 50 fps | Entity count: 1 | Chunks to be loaded/saved: 0", s.Screen());
            // F1 again hides the stats, and the test waits 25 frames before checking that they are
            // gone.
            s.Do("key F1", "wait 25");
            Assert.DoesNotContain("Stats Text", s.Screen());
        }
    }

    [Fact]
    public void ControlWheelZoomsTheCameraBetweenItsLimits()
    {
        using (var s = Start())
        {
            var cam = Camera.main;
            // With LeftControl held, one notch down zooms out by 0.5 from the starting size of 5.
            // Without the control key the wheel leaves the zoom alone.
            s.Do("scroll -1 LeftControl");
            Assert.Equal(5.5f, cam.orthographicSize, 3);
            s.Do("scroll 1");
            Assert.Equal(5.5f, cam.orthographicSize, 3);
            s.Do("scroll 1 LeftControl");
            Assert.Equal(5f, cam.orthographicSize, 3);
            // Ten more steps out from 5.5 would pass 10, and the size stops at 10. Twenty steps in
            // stop at 2, the lower limit.
            for (int i = 0; i < 10; i++) s.Do("scroll -1 LeftControl");
            Assert.Equal(10f, cam.orthographicSize);
            for (int i = 0; i < 20; i++) s.Do("scroll 1 LeftControl");
            Assert.Equal(2f, cam.orthographicSize);
            // While the options panel is open, the zoom is ignored, so the size stays at 2.
            s.Do("key Escape", "scroll -1 LeftControl");
            Assert.Equal(2f, cam.orthographicSize);
        }
    }
}
