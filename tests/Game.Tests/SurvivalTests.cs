/*
 * Tests combat, creatures, spawning, hunger, health, death and the day cycle by running the whole
 * game through a Session. Each test starts a world with seed 1234, waits 20 frames, and usually
 * stops the spawning coroutines. It then drives the game with console commands, keys, mouse moves
 * and frame waits. Results are read from scene objects, the player's CombatSystem, the UI text
 * returned by Screen, the log and the save files. Every session sits in a using block, so its
 * temporary data folder and engine state are discarded when the test ends.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary> Combat, creatures, spawning, hunger and health, death, day and night, driven through Play's scene 1. </summary>
public class SurvivalTests
{
    /// <summary>
    /// These properties look objects up by name on each access instead of holding references.
    /// </summary>
    static GameObject Player { get { return GameObject.Find("Player"); } }
    static CombatSystem Combat { get { return Player.GetComponent<CombatSystem>(); } }
    static InventorySlot[] Slots { get { return Combat.inventory.Container; } }
    static Tilemap Layer2 { get { return GameObject.Find("Grid/Layer2").GetComponent<Tilemap>(); } }
    static Transform Entities { get { return GameObject.Find("Entity Parent").transform; } }

    // The world of seed 1234: the player starts at (16.5, 16.5) on open grass.
    static Session Start(string world, bool spawning = false)
    {
        var s = new Session();
        s.StartWorld(world, 1234);
        s.Do("wait 20");
        // Stopping the spawning coroutines keeps random creatures out of tests that did not ask
        // for spawning.
        if (!spawning) Camera.main.GetComponent<SpawningSystem>().StopAllCoroutines();
        return s;
    }


    [Fact]
    public void SpaceFiresTowardTheMouseWithToolDamageDurabilityArrowsAndCooldown()
    {
        using (var s = Start("attack"))
        {
            s.Command("give.sword.1");
            // The mouse sits 4 units right of the player at (16.5, 16.5), so the attack must
            // appear to the right at the same height.
            s.Do("mouse 20.5 16.5", "key Space");
            var attack = GameObject.Find("Attack(Clone)");
            Assert.True(attack.transform.position.x > 16.6f);
            Assert.Equal(16.5f, attack.transform.position.y, 3);
            Assert.Equal(4, attack.GetComponent<AttackScript>().damage);
            Assert.Equal("swordAttack", attack.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(99, Slots[0].durability);
            Assert.NotNull(GameObject.Find("Canvas/Attack Cooldown Indicator"));
            // A second press inside the cooldown does not attack, so durability stays at 99.
            s.Do("key Space");
            Assert.Equal(99, Slots[0].durability);
            s.Do("wait 20");
            Assert.Null(GameObject.Find("Canvas/Attack Cooldown Indicator"));
            // Strength scales the damage: (1 + 3) * 150 / 100.
            Combat.strength = 150;
            s.Do("key Space");
            Assert.Equal(6, GameObject.Find("Attack(Clone)").GetComponent<AttackScript>().damage);
            Assert.Equal(98, Slots[0].durability);
            Combat.strength = 100;

            // Key 2 selects the second hotbar slot. The bow is given into slot 1 and the arrow
            // into slot 2.
            s.Do("wait 20", "key 2");
            s.Command("give.bow.1", "give.arrow.1");
            Assert.Equal("bow", Slots[1].item.name);
            s.Do("key Space");
            // The arrow raises the damage to 3 and is used up, which leaves slot 2 empty.
            Assert.Equal(3, GameObject.Find("Attack(Clone)").GetComponent<AttackScript>().damage);
            Assert.Null(Slots[2].item);
            Assert.Equal(99, Slots[1].durability);
            // Without arrows the bow still swings, but only for the base damage and no durability.
            s.Do("wait 30", "key Space");
            var shot = GameObject.Find("Attack(Clone)");
            Assert.Equal(1, shot.GetComponent<AttackScript>().damage);
            Assert.Equal(99, Slots[1].durability);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void HitCreatureLosesHealthDiesAfterItsDelayAndDropsLoot()
    {
        using (var s = Start("hunt"))
        {
            s.Command("give.sword.1", "spawn.Dog.18.16");
            var dog = GameObject.Find("Entity Parent/Dog(Clone)");
            var entity = dog.GetComponent<EntityScript>();
            // The first sword hit leaves the dog at 6 health.
            s.Do("mouse 18 16", "key Space", "wait 8");
            Assert.Equal(6, entity.health);
            // The dog moves, so each shot re-aims at its current position and waits up to 20
            // frames, stopping early once it is dead.
            for (int shot = 0; shot < 10 && !entity.isDead; shot++)
            {
                var p = dog.transform.position;
                s.Do("mouse " + p.x + " " + p.y, "key Space");
                for (int f = 0; f < 20 && !entity.isDead; f++) s.Do("wait 1");
            }
            Assert.Equal(-2, entity.health);
            Assert.True(entity.animator.GetBool("isDying"));
            var drop = GameObject.Find("Entity Parent/GroundItem(Clone)");
            Assert.Equal("rawMeat", drop.GetComponent<GroundItemScript>().item.name);
            // A hit while it is dying drops nothing more.
            s.Do("wait 20", "mouse " + dog.transform.position.x + " " + dog.transform.position.y, "key Space", "wait 15");
            Assert.Equal(-6, entity.health);
            // The player may already have picked up the meat, so ground items and inventory are
            // counted together, and the total must stay at 1.
            Assert.Equal(1, Count("GroundItem") + Combat.inventory.GetAmount(drop.GetComponent<GroundItemScript>().item));
            // The dead dog still exists 8 frames later and is gone 5 frames after that, which pins
            // its removal delay.
            s.Do("wait 8");
            Assert.True(dog != null);
            s.Do("wait 5");
            Assert.True(dog == null);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    /// <summary>
    /// Counts only direct children of Entity Parent whose name is the prefab name plus "(Clone)".
    /// </summary>
    static int Count(string name) { int n = 0; foreach (Transform e in Entities) if (e.name == name + "(Clone)") n++; return n; }

    /// <summary>
    /// Runs one frame at a time until the condition holds or max frames pass, and returns the
    /// number of frames run. When it returns max, the condition may never have been met.
    /// </summary>
    static int WaitFor(Session s, System.Func<bool> done, int max)
    {
        int n = 0;
        while (!done() && n < max) { s.Do("wait 1"); n++; }
        return n;
    }

    [Fact]
    public void SpawningFillsActiveChunksByDayAndNightUnderTheCaps()
    {
        using (var s = Start("spawn", spawning: true))
        {
            var terrain = Camera.main.GetComponent<TerrainScript>();
            var floor = GameObject.Find("Grid/Layer1").GetComponent<Tilemap>();
            WaitFor(s, () => Count("Dog") > 0, 300);
            // By day only dogs spawn, and their number settles at 5.
            Assert.Equal(5, Count("Dog"));
            Assert.Equal(0, Count("Spider"));
            foreach (Transform e in Entities)
            {
                var cell = floor.WorldToCell(e.position);
                Assert.Equal(cell.x + 0.5f, e.position.x);
                // The chunk origin is found by floor division by 16, so cell (-3, 20) belongs to
                // chunk (-16, 16). That chunk must be active.
                Assert.Contains(new Vector2Int(Mathf.FloorToInt(cell.x / 16f) * 16, Mathf.FloorToInt(cell.y / 16f) * 16), terrain.ActiveChunks);
                Assert.Null(Layer2.GetTile(cell));
                Assert.DoesNotContain(floor.GetTile(cell).name, new[] { "water", "ice" });
                Assert.True(Vector3.Distance(e.position, Player.transform.position) >= 5);
            }
            s.Command("time.0");
            // After the clock is set to 0, the first spider appears between 200 and 260 frames
            // later.
            Assert.InRange(WaitFor(s, () => Count("Spider") > 0, 300), 200, 260);
            Assert.Equal(5, Count("Spider"));
            Assert.Equal(5, Count("Dog"));

            // Past the overall cap of 20 the oldest entities are removed, one a frame.
            var oldest = Entities.GetChild(0).gameObject;
            var second = Entities.GetChild(1).gameObject;
            var third = Entities.GetChild(2).gameObject;
            int before = Entities.childCount;
            s.Do("key Period");
            // Enough spiders are spawned to bring the count to 22, two over the cap of 20. The two
            // oldest children must go and the third must stay.
            for (int i = 0; i < 22 - before; i++) s.Do("type Canvas/Command Panel/Input Field spawn.Spider.20.20");
            s.Do("key Escape");
            Assert.True(oldest == null && second == null);
            Assert.True(third != null);
            Assert.Equal(20, Entities.childCount);

            // Both kinds belong to the overworld: none spawn in the caves.
            s.Command("warp.caves", "clear");
            // After warping to the caves and clearing, 600 frames pass with no spiders or dogs.
            s.Do("wait 600");
            Assert.Equal(0, Count("Spider") + Count("Dog"));
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void AnimalWandersOnFreeCellsSpiderChasesBitesAndIsPushedBackByTheShield()
    {
        using (var s = Start("creatures"))
        {
            s.Command("spawn.Dog.20.20");
            var dog = GameObject.Find("Entity Parent/Dog(Clone)").transform;
            // For 1000 frames the dog may only stand on cells whose Layer2 tile is empty or long
            // grass.
            for (int i = 0; i < 1000; i++)
            {
                s.Do("wait 1");
                var tile = Layer2.GetTile(Layer2.WorldToCell(dog.position));
                Assert.True(tile == null || tile.name == "longGrass", "dog on " + tile);
            }
            Assert.True(Vector3.Distance(new Vector3(20.5f, 20.5f, 0), dog.position) >= 1);

            s.Command("give.woodenShield.1");
            // Opening the inventory moves the shield from slot 0 to the shield slot, and the panel
            // is then closed.
            s.Do("key E", "ui Canvas/InventoryPanel/Inventory Slots/Slot 0", "ui Canvas/InventoryPanel/Equipment Slots/Shield Slot", "key E");
            s.Command("spawn.Spider.22.16");
            var spider = GameObject.Find("Entity Parent/Spider(Clone)");
            // The test waits up to 200 frames for the spider's first bite.
            WaitFor(s, () => Combat.playerHealth < 20, 200);
            // The bite of 2 is scaled by the worn shield's protection 105 to 1.9: 2 or 1.
            int health = Combat.playerHealth;
            Assert.InRange(health, 18, 19);
            Assert.Contains("Canvas/Health Bar/Text: " + health + "/20", s.Screen());
            // After biting, the spider sits next to the player at x 18, having come from x 22.
            Assert.InRange(spider.transform.position.x, 17.9f, 18.1f);
            // Holding LeftShift for 50 frames blocks further bites, costs the shield's slot 23
            // durability down to 49, and pushes the spider away with positive x velocity.
            s.Do("key LeftShift 50");
            Assert.Equal(health, Combat.playerHealth);
            Assert.Equal(49, Slots[23].durability);
            Assert.True(spider.GetComponent<Rigidbody2D>().velocity.x > 1);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void HungerFallsStarvesAndFullHungerHealsAndSpaceEatsFood()
    {
        using (var s = Start("hunger"))
        {
            s.Command("give.apple.2", "hunger.10", "health.15");
            // Eating one of the two apples raises hunger from 10 to 15. Health has risen from 15
            // to 17 by then.
            s.Do("wait 150", "key Space");
            Assert.Equal(1, Slots[0].amount);
            Assert.Equal(15, Combat.playerHunger);
            Assert.Equal(17, Combat.playerHealth);
            Assert.Contains("Canvas/Hunger Bar/Text: 15/20", s.Screen());
            Assert.Contains("Canvas/Health Bar/Text: 17/20", s.Screen());

            s.Command("hunger.20");
            // At full hunger Space eats nothing, so both counts stay the same.
            s.Do("key Space");
            Assert.Equal(1, Slots[0].amount);
            // With full hunger, health climbs to 18 within 110 frames and reaches the maximum of
            // 20 within 200 more.
            s.Do("wait 110");
            Assert.Equal(18, Combat.playerHealth);
            s.Do("wait 200");
            Assert.Equal(20, Combat.playerHealth);

            s.Command("hunger.1");
            // Hunger is waited down to 0. The starvation damage of 1 lands between 245 and 255
            // frames later.
            WaitFor(s, () => Combat.playerHunger == 0, 1500);
            s.Do("wait 245");
            Assert.Equal(20, Combat.playerHealth);
            s.Do("wait 10");
            Assert.Equal(19, Combat.playerHealth);
            Assert.Contains("Canvas/Hunger Bar/Text: 0/20", s.Screen());
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void CactusHurtsWhileTouchedOnceAnInterval()
    {
        using (var s = Start("cactus"))
        {
            // A hunger of 19 keeps the full-hunger healing seen in the hunger test from undoing
            // the cactus damage.
            s.Command("hunger.19");
            Layer2.SetTile(new Vector3Int(18, 16, 0), GameAssets.Tile("cactus"));
            // The cactus is at cell (18, 16), right of the player. Walking right one frame at a
            // time stops at the first hurt.
            for (int i = 0; i < 40 && Combat.playerHealth == 20; i++) s.Do("key D");
            Assert.Equal(19, Combat.playerHealth);
            // While the player still touches the cactus, the next damage lands between 45 and 55
            // frames after the first.
            s.Do("wait 45");
            Assert.Equal(19, Combat.playerHealth);
            s.Do("wait 10");
            Assert.Equal(18, Combat.playerHealth);
            // Walking left for 20 frames breaks contact, and 150 frames pass with no further
            // damage.
            s.Do("key A 20", "wait 150");
            Assert.Equal(18, Combat.playerHealth);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void DeathLeavesAGravestoneHoldingTheInventoryAndRespawnsRested()
    {
        using (var s = Start("death"))
        {
            // The player dies at cell (20, 16), holding a sword and 3 apples, with hunger at 5.
            s.Command("give.sword.1", "give.apple.3", "tp.20.16", "hunger.5", "health.0");
            s.Do("wait 1");
            Assert.Contains("Canvas/Death Panel/Text: You died", s.Screen());
            Assert.Equal("gravestone", Layer2.GetTile(new Vector3Int(20, 16, 0)).name);
            Assert.All(Slots, slot => Assert.Null(slot.item));
            Assert.DoesNotContain("[sword]", s.Screen("Canvas/Hotbar"));
            // The player respawns at the start point with health and hunger both reset to 20.
            Assert.Equal(new Vector3(16.5f, 16.5f, 0), Player.transform.position);
            Assert.Equal(20, Combat.playerHealth);
            Assert.Equal(20, Combat.playerHunger);
            Assert.Contains("Canvas/Health Bar/Text: 20/20", s.Screen());
            var saved = File.ReadAllLines(s.SaveFile("death", "overworld", "Containers", "(20, 16, 0)"));
            // The last comma-separated field of the first two saved lines is 100, then 3.
            Assert.Equal(new[] { "100", "3" }, saved.Take(2).Select(line => line.Split(',').Last()));
            s.Command("tp.19.16");
            // Right beside the gravestone, clicking it opens a container panel that lists the
            // saved sword and apples.
            s.Do("mouse 20.5 16.5", "click 1");
            var panel = s.Screen("Canvas/ContainerPanelParent");
            Assert.Contains("ContainerPanel(Clone)/Title: gravestone", panel);
            Assert.Contains("StorageSlot(Clone)/Image [sword]", panel);
            Assert.Contains("StorageSlot(Clone)/Text: 3", panel);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void DeathBesideAnOccupiedCellWarpsToABedInTheOtherDimension()
    {
        using (var s = Start("warp"))
        {
            s.Command("warp.caves");
            s.Do("wait 20");
            // Clicking a bed in the caves writes the bed's cell center and the dimension to the
            // spawnpoint file.
            Layer2.SetTile(new Vector3Int(17, 16, 0), GameAssets.Tile("bed"));
            s.Do("mouse 17.5 16.5", "click 1");
            Assert.Equal(new[] { "17.5,16.5", "caves" }, File.ReadAllLines(s.SaveFile("warp", "playerdata", "spawnpoint")));
            s.Command("warp.overworld");
            s.Do("wait 20");
            // Long grass on the player's cell at (16, 16) occupies it, so the gravestone goes to
            // (15, 15) and the player respawns at the cave bed.
            Layer2.SetTile(new Vector3Int(16, 16, 0), GameAssets.Tile("longGrass"));
            s.Command("health.0");
            Assert.False(File.Exists(s.SaveFile("warp", "overworld", "Containers", "(16, 16, 0)")));
            Assert.True(File.Exists(s.SaveFile("warp", "overworld", "Containers", "(15, 15, 0)")));
            Assert.Equal("caves", Camera.main.GetComponent<SaveFileManager>().dimension);
            Assert.Equal(new Vector3(17.5f, 16.5f, 0), Player.transform.position);
            s.Do("wait 20");
            Assert.Equal("bed", Layer2.GetTile(new Vector3Int(17, 16, 0)).name);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    [Fact]
    public void DeathAmongTilesThatNoItemListsStillLeavesAGravestoneAndRespawns()
    {
        using (var s = Start("walled"))
        {
            var wall = ScriptableObject.CreateInstance<Tile>();
            // Every cell from (15, 15) to (17, 17) gets a tile that no item lists. The gravestone
            // must still replace the one at (16, 16).
            for (int x = 15; x <= 17; x++)
                for (int y = 15; y <= 17; y++) Layer2.SetTile(new Vector3Int(x, y, 0), wall);
            s.Command("give.apple.3", "health.0");
            Assert.Equal("gravestone", Layer2.GetTile(new Vector3Int(16, 16, 0)).name);
            Assert.True(File.Exists(s.SaveFile("walled", "overworld", "Containers", "(16, 16, 0)")));
            Assert.Equal(20, Combat.playerHealth);
            Assert.DoesNotContain("exception", s.Log);
        }
    }

    // Runs frames until the clock ticks, so that the next frames stay within one game minute.
    static void Tick(Session s)
    {
        // Waits up to 60 frames for the clock to change, so the steps that follow begin just after
        // a tick.
        int time = Camera.main.GetComponent<DayNightCycle>().time;
        WaitFor(s, () => Camera.main.GetComponent<DayNightCycle>().time != time, 60);
    }

    [Fact]
    public void ClockAndLightFollowTheDayAndABedSetsSpawnAndSleepsOnlyAtNight()
    {
        using (var s = Start("day"))
        {
            var clock = Camera.main.GetComponent<DayNightCycle>();
            var light = GameObject.Find("Global Light").GetComponent<UnityEngine.Experimental.Rendering.LWRP.Light2D>();
            Tick(s);
            s.Command("time.390");
            Assert.Equal(390, clock.time);
            // At time 390 the light's green channel is 0.8. The clock shows 06:31 at 391 minutes,
            // that is 6 hours and 31 minutes.
            Assert.Equal(0.8f, light.color.g, 3);
            Tick(s);
            Assert.Equal(391, clock.time);
            Assert.Contains("Canvas/Clock: 06:31", s.Screen());
            s.Command("time.720");
            Assert.Equal(Color.white, light.color);

            Layer2.SetTile(new Vector3Int(17, 16, 0), GameAssets.Tile("bed"));
            Tick(s);
            // At 1199 the bed click refuses sleep but still sets the spawnpoint.
            s.Command("time.1199");
            s.Do("mouse 17.5 16.5", "click 1");
            Assert.Contains("Can only sleep at night", s.Log);
            Assert.Equal(1199, clock.time);
            Assert.Equal(new[] { "17.5,16.5", "overworld" }, File.ReadAllLines(s.SaveFile("day", "playerdata", "spawnpoint")));

            Tick(s);
            // At 1200 the green channel drops to 0.6, and a bed click now sleeps and moves the
            // time to 360.
            s.Command("time.1200");
            Assert.Equal(0.6f, light.color.g, 3);
            s.Do("click 1");
            Assert.Contains("Sleeping...", s.Log);
            Assert.Equal(360, clock.time);
            Assert.Contains("Sleeping...", s.Screen());
            s.Command("time.1300");
            // At 1300 the light is the fixed night color (0.1, 0.1, 0.3).
            Assert.Equal(new Color(0.1f, 0.1f, 0.3f), light.color);
            Assert.DoesNotContain("exception", s.Log);
        }
    }
}
