/*
 * Drives the running game in play-mode tests. Each test boots the level through the splash, then
 * advances frames with EngineLoop and TestWorld.FramesUntil while EventBus handlers record what
 * happened, and checks the ship, spawn points, chests, castaways, bosses and stash against that
 * record. Helpers look up spawn points by name under the level's world cell, read what a point
 * spawned, and total the player's coins. The game state sits in static instances (Level.current,
 * PlayerData.Instance, EventBus.Instance, SpawnSystem.Current), so each test calls Boot or closes
 * the splash first and owns a TestWorld that is disposed after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;
using UnityEngine;
using Xunit;

// The gameplay jobs (issue 6), in the level the start builds after the splash: the ship sails its
// cell's path, spawn points spawn what they hold, a summoned boss spawns, and tapped chests and
// castaways go through their flows to their rewards; then the rules those jobs rest on.
public class GameplayTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for every fact and calls Dispose after it, so each test
    /// gets its own world and disposes it.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    // As the player starts: the boot scene, the splash closed, the loading into the level; done
    // once the ship has its path. A rigged config is the level's, e.g. to fix its chest.
    internal static Level Boot(LevelConfig rigged = null)
    {
        // Set before the splash is closed so it is in place when the level loads; passing null
        // clears any rig left by an earlier boot.
        Level.riggedLevelConfig = rigged;
        TestWorld.CloseSplash();
        // Allows at most 600 frames for a current level whose ship mover already holds a path; if
        // that never happens, the assertion fails the test.
        Assert.True(TestWorld.FramesUntil(() => Level.current != null && Level.current.TheShip.Actor.Mover.GetPath() != null, 600));
        return Level.current;
    }

    // Level 1 with every chest point spawning the given preset.
    static LevelConfig ChestLevel(string preset)
    {
        // Instantiate makes a copy, so changing the chest spawn below leaves the loaded Level1
        // asset untouched for later loads.
        LevelConfig config = UnityEngine.Object.Instantiate(Resources.Load<LevelConfig>("Data/Levels/Level1"));
        // A set with a single entry of weight 1 makes every weighted pick return this preset.
        ValWeightChest entry = new ValWeightChest() { val = Preset(preset), weight = 1 };
        config.chestSpawn = new ValWeightSetPreset() { set = new ValWeightChest[] { entry } };
        return config;
    }

    static ChestSpawnPreset Preset(string name)
    {
        return Resources.Load<ChestSpawnPreset>("Data/Chests/Presets/" + name);
    }

    static SpawnPoint Point(string name)
    {
        // Spawn points are found by child name under the cell's Spawns object; an unknown name
        // makes Find return null and the GetComponent call throw.
        return Level.current.WorldCell.transform.Find("Spawns/" + name).GetComponent<SpawnPoint>();
    }

    static T Spawned<T>(string point) where T : Component
    {
        GameObject go = Point(point).Spawned;
        // Returns null when the point holds nothing, instead of throwing.
        return go == null ? null : go.GetComponent<T>();
    }

    static int Coins()
    {
        return PlayerData.Instance.currency.GetAmount(CcyType.Coins);
    }

    // Every coin amount of the reward (a price may hold more than one of a type).
    static int CoinsIn(Reward reward)
    {
        // E.g. entries of 10 and 5 coins give 15.
        return reward.currency.Amounts.FindAll(x => x.type == CcyType.Coins).Sum(x => x.amount);
    }

    //_____________________________________________________________________________________________
    // Jobs

    [Fact]
    public void TheShipSailsItsCellsPathWaypointByWaypointRoundToTheFirst()
    {
        Level level = Boot();
        Ship ship = level.TheShip;
        // Raised speed so the ship can finish a lap within the loop's 2000 frames.
        ship.Speed = 30f;
        BaseMover mover = ship.Actor.Mover;
        WaypointPath path = level.WorldCell.ShipPath;
        Assert.Same(path, mover.GetPath());

        List<Waypoint> reached = new List<Waypoint>();
        Waypoint heading = mover.GetCurrentWaypoint();
        Vector3 last = ship.transform.position;
        float moved = 0f;
        // Stops once one more waypoint than the path holds has been reached, which means the ship
        // came back round to where it started, or after 2000 frames.
        for (int i = 0; i < 2000 && reached.Count <= path.waypoints.Count; i++)
        {
            EngineLoop.Frame();
            moved += Vector3.Distance(last, ship.transform.position);
            last = ship.transform.position;
            // A change of target waypoint marks the previous heading as reached.
            if (mover.GetCurrentWaypoint() != heading)
            {
                // A waypoint is handed over only once the ship is at it.
                Assert.True(Vector3.Distance(ship.transform.position, heading.Position) <= 5.01f);
                reached.Add(heading);
                heading = mover.GetCurrentWaypoint();
            }
        }

        // The ship may start heading at any waypoint, so the expected order is counted from the
        // first one it reached.
        int first = path.waypoints.IndexOf(reached[0]);
        for (int i = 0; i < reached.Count; i++)
        {
            // E.g. with 5 waypoints and first = 3, the reached list must read 3, 4, 0, 1, 2, 3.
            Assert.Same(path.waypoints[(first + i) % path.waypoints.Count], reached[i]);
        }
        // Count + 1 entries means the lap closed on the waypoint it began with.
        Assert.Equal(path.waypoints.Count + 1, reached.Count);
        // The summed frame-to-frame distance shows the ship covered more than 500 units along the
        // lap.
        Assert.True(moved > 500f);
    }

    [Fact]
    public void ASpawnPointTheShipNearsSpawnsItsEnemyChestCastawayOrMerman()
    {
        Level level = Boot();
        level.TheShip.Speed = 30f;
        List<BaseEnemy> enemies = new List<BaseEnemy>();
        List<CrewRescueObject> castaways = new List<CrewRescueObject>();
        // The handlers collect every spawned enemy and castaway, so the test can later check that
        // the objects found at the points were announced.
        EventBus.Instance.OnEnemySpawned += enemies.Add;
        EventBus.Instance.OnCrewSpawned += castaways.Add;
        bool bossSpawned = false;
        EventBus.Instance.OnBossSpawned += x => bossSpawned = true;

        // What each point spawned, where, as it appears (the pool reuses objects later).
        string[] names = { "Chest1", "Enemy2", "Passenger", "Merman", "Boss" };
        Dictionary<string, GameObject> spawned = new Dictionary<string, GameObject>();
        Dictionary<string, Vector3> at = new Dictionary<string, Vector3>();
        // Stores each point's first object and its position when first seen, and reports whether
        // the Merman point, the one the test waits for last, has spawned.
        Func<bool> watch = () =>
        {
            foreach (string name in names)
            {
                GameObject go = Point(name).Spawned;
                if (go != null && !spawned.ContainsKey(name))
                {
                    spawned[name] = go;
                    at[name] = go.transform.position;
                }
            }
            return spawned.ContainsKey("Merman");
        };

        // The points far along the path wait for the ship.
        Assert.True(TestWorld.FramesUntil(() => watch() || spawned.ContainsKey("Chest1"), 30));
        Assert.Null(Point("Enemy3").Spawned);
        Assert.False(spawned.ContainsKey("Merman"));

        // Then up to 1500 frames for the ship to reach the Merman point.
        Assert.True(TestWorld.FramesUntil(watch, 1500));
        foreach (string name in names)
        {
            if (name != "Boss")
            {
                // Each object appeared exactly at its point's position; the boss is skipped
                // because it never spawned.
                Assert.Equal(Point(name).transform.position, at[name]);
            }
        }

        IngameChestObject chest = spawned["Chest1"].GetComponent<IngameChestObject>();
        Assert.NotNull(chest.PlayerChest);

        BaseEnemy enemy = spawned["Enemy2"].GetComponent<BaseEnemy>();
        Assert.Contains(enemy, enemies);
        Assert.Equal(ActorType.Critter, enemy.Actor.Type);

        CrewRescueObject castaway = spawned["Passenger"].GetComponent<CrewRescueObject>();
        // Exactly one castaway was announced, and it is the one at the Passenger point.
        Assert.Equal(new[] { castaway }, castaways);
        Assert.Equal(CrewRescueObject.Type.Passenger, castaway.type);
        Assert.NotNull(castaway.info);

        Assert.NotNull(spawned["Merman"].GetComponent<MermanObject>());

        // The boss point passed on the way spawns nothing while no boss is summoned.
        Assert.False(spawned.ContainsKey("Boss"));
        Assert.False(bossSpawned);
        Assert.Equal(Level.State.Map, level.CurrentState);
    }

    // Issues 19 and 23: a gunner in the crew deck brings its drone into the next stage, armed with
    // its skill; the drone keeps up with the sailing ship and shoots from its muzzle at an enemy in
    // its sight, at the speed that brings the ball down at the enemy's range.
    [Fact]
    public void AGunnerInTheCrewDeckBringsItsDroneWhichFollowsTheShipAndShoots()
    {
        Level first = Boot();
        // The contract is added after boot, so the drone can only come with the next stage that
        // loads.
        PlayerData.Instance.crewDeck.AddContract("gunner");
        first.StartLoadNextLevel();
        // Waits up to 900 frames for a new current level and the drone's clone to exist.
        Assert.True(TestWorld.FramesUntil(() => Level.current != first && GameObject.Find("GunnerDrone(Clone)") != null, 900));
        Actor drone = GameObject.Find("GunnerDrone(Clone)").GetComponent<Actor>();
        // Single throws unless the drone carries exactly one skill.
        Assert.Equal("drone_shot", drone.Skills.Single().Config.id);
        // The spawn position is kept to show later that the drone moved along with the ship.
        Vector3 spawn = drone.transform.position;
        Transform muzzle = drone.transform.Find("CannonSlot/DroneCannon/Muzzle");
        bool shot = false;
        float miss = float.NaN;
        EventBus.Instance.OnSkillExecutionMoment += (source, target, skill) =>
        {
            // The ball just fired is taken to be the projectile sitting exactly at the muzzle at
            // the skill's execution moment.
            Projectile ball = UnityEngine.Object.FindObjectsOfType<Projectile>().FirstOrDefault(p => p.transform.position == muzzle.position);
            // Only the first shot by the drone with a real target and a found ball is measured;
            // later calls return at once.
            if (shot || source != drone || target == null || ball == null)
                return;
            shot = true;
            // Sent at the cannon's least elevation (5 degrees) with the speed given, the ball
            // comes down to the target's height at the target's range.
            Vector3 to = target.transform.position - muzzle.position;
            float v = ball.GetComponent<Rigidbody>().velocity.magnitude, d = new Vector2(to.x, to.z).magnitude, a = 5f * Mathf.Deg2Rad;
            // The ball's height at horizontal range d is d·tan(a) − g·d²/(2·v²·cos²a); subtracting
            // the target's height above the muzzle leaves the miss, which is zero when the arc
            // passes through the target.
            miss = d * Mathf.Tan(a) - to.y - 9.81f * d * d / (2f * v * v * Mathf.Cos(a) * Mathf.Cos(a));
        };

        Assert.True(TestWorld.FramesUntil(() => shot, 3000));
        // The arc must land within 0.0005 units of the target's height.
        Assert.InRange(miss, -0.0005f, 0.0005f);
        Vector3 ship = Level.current.TheShip.transform.position;
        // The ship has sailed more than 40 units from where the drone appeared, yet the drone
        // stays within 20 units of it.
        Assert.True(Vector3.Distance(ship, spawn) > 40);
        Assert.True(Vector3.Distance(ship, drone.transform.position) < 20);
    }

    // Issue 19: a boss ticket left summons the next stage's boss at its start; the ship, started
    // before the level, takes the boss speed.
    [Fact]
    public void ABossTicketLeftSummonsTheNextStagesBossAndTheShipTakesTheBossSpeed()
    {
        Level first = Boot();
        // Tickets are set before the next load, so the new stage starts with tickets available.
        PlayerData.Instance.consumables.bossTicketsLeft = 2;
        first.StartLoadNextLevel();
        // The wait ends only when the new level reports boss mode active, or fails after 900
        // frames.
        Assert.True(TestWorld.FramesUntil(() => Level.current != first && Level.current.IsBossModeActive(), 900));
        PathMover mover = Level.current.TheShip.GetComponent<PathMover>();
        // fullSpeed is private, so it is read by reflection; renaming that field breaks this test.
        object speed = typeof(PathMover).GetField("fullSpeed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mover);
        Assert.Equal(GlobalConfig.GetInstance().shipBossSpeed, (float)speed);
    }

    [Fact]
    public void ASummonedBossSpawnsAtTheBossPointAndNormalPointsStopSpawning()
    {
        Level level = Boot();
        List<BaseEnemy> enemies = new List<BaseEnemy>();
        List<BaseEnemy> bosses = new List<BaseEnemy>();
        EventBus.Instance.OnEnemySpawned += enemies.Add;
        EventBus.Instance.OnBossSpawned += bosses.Add;

        // Summoning through the UI sets the summoned state at once, before any boss exists.
        UIBase.current.GoToBoss();
        Assert.Equal(Level.State.BossSummoned, level.CurrentState);

        // The boss may take up to 2000 frames to appear as the ship sails to its point.
        Assert.True(TestWorld.FramesUntil(() => bosses.Count > 0, 2000));
        // Single also fails if more than one boss was announced.
        BaseEnemy boss = Assert.Single(bosses);
        Assert.Same(boss.gameObject, Point("Boss").Spawned);
        Assert.Equal(ActorType.Boss, boss.Actor.Type);
        Assert.True(boss.Actor.IsAlive);
        Assert.Same(boss, level.LastSpawnedBoss);
        Assert.Contains(boss, level.activeEnemies);
        Assert.Equal(Level.State.BossSpawned, level.CurrentState);

        // Enemy2 lies nearer than the boss point: it was reached, and spawned nothing.
        Assert.Empty(enemies);
        Assert.Null(Point("Enemy2").Spawned);
    }

    [Fact]
    public void ATappedChestOpensIntoItsRewardOnceAndLeavesTheLevel()
    {
        // Every chest point spawns the open wooden preset, so Chest1 is known to hold an open
        // chest.
        Boot(ChestLevel("WoodenOpen"));
        Assert.True(TestWorld.FramesUntil(() => Point("Chest1").Spawned != null, 30));
        IngameChestObject chest = Spawned<IngameChestObject>("Chest1");
        List<string> events = new List<string>();
        Reward given = null;
        EventBus bus = EventBus.Instance;
        bus.OnChestTap += x => events.Add("tap");
        bus.OnChestOpen += x => events.Add("open");
        bus.OnChestAddToStash += x => events.Add("stash");
        bus.OnChestOpenRewardsEnd += (x, reward) => { events.Add("rewards end"); given = reward; };
        int coins = Coins();

        // The second tap comes straight after the first and must be ignored: only one tap and one
        // open event are raised.
        chest.gameObject.SendMessage("OnTap");
        chest.gameObject.SendMessage("OnTap");
        Assert.Equal(new[] { "tap", "open" }, events);
        // The rewards-end event follows within 90 frames; no stash event appears because an open
        // chest does not go to the stash.
        Assert.True(TestWorld.FramesUntil(() => events.Count == 3, 90));

        Assert.Equal(new[] { "tap", "open", "rewards end" }, events);
        int reward = CoinsIn(given);
        Assert.True(reward > 0);
        // One coin entry, as the loot stat and analytics read it.
        Assert.Equal(reward, given.currency.GetAmount(CcyType.Coins));
        // The reward's coins were credited to the player.
        Assert.Equal(coins + reward, Coins());
        // The chest leaves the spawn system's list at once, but its object is deactivated only a
        // frame later.
        Assert.DoesNotContain(chest, SpawnSystem.Current.chestSpawns);
        EngineLoop.Frame();
        Assert.False(chest.gameObject.activeSelf);
        // Every stash slot is still empty.
        Assert.True(PlayerData.Instance.chests.slots.TrueForAll(x => x.empty));
    }

    [Fact]
    public void ATappedCastawayIsRescuedThroughUIRescueForItsReward()
    {
        Level level = Boot();
        level.TheShip.Speed = 30f;
        // The Passenger point lies along the path, so the ship at speed 30 reaches it within 600
        // frames.
        Assert.True(TestWorld.FramesUntil(() => Point("Passenger").Spawned != null, 600));
        CrewRescueObject castaway = Spawned<CrewRescueObject>("Passenger");
        int rescued = 0;
        int destroyed = 0;
        EventBus.Instance.OnCastawayRescued += x => rescued++;
        EventBus.Instance.OnCrewDestroy += x => destroyed++;
        int coins = Coins();

        // The tap opens UIRescue, and the castaway counts as rescued once the window opens, but no
        // coins are paid yet.
        castaway.gameObject.SendMessage("OnTap");
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UIRescue.uiName), 120));
        Assert.Equal(1, rescued);
        int reward = CoinsIn(castaway.CachedReward);
        Assert.True(reward > 0);
        Assert.Equal(coins, Coins());

        // Hiring pays the cached reward and closes the window in the same call.
        GameObject.Find(UIRescue.uiName).SendMessage("OnHire");
        Assert.False(UIMgr.IsOpen(UIRescue.uiName));
        Assert.Equal(coins + reward, Coins());
        // The castaway is destroyed within 120 frames and deactivated a frame later, while the
        // rescue event has still fired only once.
        Assert.True(TestWorld.FramesUntil(() => destroyed == 1, 120));
        EngineLoop.Frame();
        Assert.False(castaway.gameObject.activeSelf);
        Assert.Equal(1, rescued);
    }

    //_____________________________________________________________________________________________
    // Rules

    [Fact]
    public void AWeightedPickNeverTakesAZeroWeightAndFollowsTheShares()
    {
        ValWeightEnemy[] set = new ValWeightEnemy[3];
        set[0] = new ValWeightEnemy() { weight = 0f };
        set[1] = new ValWeightEnemy() { weight = 1f };
        set[2] = new ValWeightEnemy() { weight = 3f };
        BaseEnemy[] enemies = new BaseEnemy[3];
        for (int i = 0; i < 3; i++)
        {
            // Real components, so each pick can be traced back to its entry by identity.
            enemies[i] = new GameObject("E" + i).AddComponent<BaseEnemy>();
            set[i].val = enemies[i];
        }

        int[] picks = new int[3];
        // With weights 0, 1 and 3 over 4000 picks the expected counts are 0, 1000 and 3000; each
        // range allows 150 either way.
        for (int i = 0; i < 4000; i++)
        {
            picks[Array.IndexOf(enemies, set.GetRandom())]++;
        }
        Assert.Equal(0, picks[0]);
        Assert.InRange(picks[1], 850, 1150);
        Assert.InRange(picks[2], 2850, 3150);

        // With only one weight left above zero, every pick must return it.
        set[1].weight = 0f;
        for (int i = 0; i < 200; i++)
        {
            Assert.Same(enemies[2], set.GetRandom());
        }
        set[2].weight = 0f;
        // All weights zero, an empty array and a null array each return null rather than throwing.
        Assert.Null(set.GetRandom());
        Assert.Null(new ValWeightEnemy[0].GetRandom());
        Assert.Null(((ValWeightEnemy[])null).GetRandom());
    }

    [Fact]
    public void AHitNeverTakesHealthBelowZeroAndThePercentStaysInRange()
    {
        Boot();
        // Spawned directly so the test needn't sail to the point.
        EventBus.Instance.SpawnEnemy(Point("Enemy3"));
        ActorHealth health = Spawned<BaseEnemy>("Enemy3").Actor.Health;
        float max = health.MaxHP();
        Assert.True(max > 0f);
        Assert.Equal(1f, health.HPPercent());

        // A quarter of max HP leaves 0.75, compared to 4 decimal places.
        health.Hit(max / 4f);
        Assert.Equal(0.75f, health.HPPercent(), 4);
        Assert.True(health.IsAlive());
        // Ten times the maximum clamps hp at exactly zero instead of taking it negative.
        health.Hit(max * 10f);
        Assert.Equal(0f, health.hp);
        Assert.Equal(0f, health.HPPercent());
        Assert.False(health.IsAlive());

        health.RefillHP();
        Assert.Equal(max, health.hp);
        // A health built with null reports a percent of 0.
        Assert.Equal(0f, new ActorHealth(null).HPPercent());
    }

    [Fact]
    public void LockedFeaturesStopChestCastawayAndMermanSpawns()
    {
        Boot();
        PlayerData data = PlayerData.Instance;
        PlayerFeature gated = PlayerFeature.ChestSpawn | PlayerFeature.Passenger | PlayerFeature.Merman;
        // Clears only the three gated flags and leaves every other unlocked feature as it was.
        data.unlockedFeatures &= ~gated;
        int chests = SpawnSystem.Current.chestSpawns.Count;
        EventBus bus = EventBus.Instance;

        bus.SpawnChest(Point("Chest2"));
        bus.SpawnPassenger(Point("Passenger"));
        bus.SpawnMerman(Point("Merman"));
        Assert.Null(Point("Chest2").Spawned);
        Assert.Null(Point("Passenger").Spawned);
        Assert.Null(Point("Merman").Spawned);
        // A refused chest adds nothing to the spawn system's chest list.
        Assert.Equal(chests, SpawnSystem.Current.chestSpawns.Count);

        // After the same flags are unlocked, the same three calls spawn, and exactly one chest
        // joins the list.
        data.UnlockFeature(gated);
        bus.SpawnChest(Point("Chest2"));
        bus.SpawnPassenger(Point("Passenger"));
        bus.SpawnMerman(Point("Merman"));
        Assert.NotNull(Spawned<IngameChestObject>("Chest2"));
        Assert.NotNull(Spawned<CrewRescueObject>("Passenger"));
        Assert.NotNull(Spawned<MermanObject>("Merman"));
        Assert.Equal(chests + 1, SpawnSystem.Current.chestSpawns.Count);
    }

    [Fact]
    public void ALockedChestGoesToTheStashAndWithTheStashFullIsDiscardedOnClose()
    {
        Boot(ChestLevel("SilverLocked"));
        Assert.True(TestWorld.FramesUntil(() => Point("Chest1").Spawned != null, 30));
        PlayerChests stash = PlayerData.Instance.chests;
        EventBus bus = EventBus.Instance;
        List<string> events = new List<string>();
        bus.OnChestAddToStash += x => events.Add("stash");
        bus.OnLockedChestPickup += x => events.Add("full");
        bus.OnStashChestDiscarded += x => events.Add("discarded");
        bus.OnChestOpenRewardsEnd += (x, reward) => events.Add(reward == null ? "no reward" : "reward");
        int coins = Coins();

        IngameChestObject chest = Spawned<IngameChestObject>("Chest1");
        // Called directly rather than through SendMessage; a locked chest goes to the stash and
        // ends with no reward.
        chest.OnTap();
        Assert.True(TestWorld.FramesUntil(() => events.Count == 2, 90));
        Assert.Equal(new[] { "stash", "no reward" }, events);
        // The first slot holds the very chest that was tapped, still locked and of the silver
        // tier, and no coins were paid.
        Assert.Same(chest.PlayerChest, stash.slots[0].chest);
        Assert.True(stash.slots[0].chest.IsLocked);
        Assert.Equal("silver", stash.slots[0].chest.tierId);
        Assert.Equal(coins, Coins());

        // A second chest put straight into the stash leaves it with no free slot.
        stash.AddChest(Preset("SilverLocked").GenerateChest());
        Assert.False(stash.HasFreeSlot);
        events.Clear();
        // Spawned at the origin from the preset; it is the only chest in the list not yet done.
        bus.SpawnChest2(Vector3.zero, Preset("SilverLocked"));
        IngameChestObject second = SpawnSystem.Current.chestSpawns.Find(x => !x.done);
        second.OnTap();
        // With the stash full, the tap opens UIStashFull and raises only the full event.
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UIStashFull.uiName), 90));
        Assert.Equal(new[] { "full" }, events);

        // Closing the window discards the chest and ends its open with no reward within 10 frames;
        // the chest is in no slot and no coins are paid.
        UIMgr.Close(UIStashFull.uiName);
        Assert.True(TestWorld.FramesUntil(() => events.Count == 3, 10));
        Assert.Equal(new[] { "full", "discarded", "no reward" }, events);
        Assert.DoesNotContain(stash.slots, x => x.chest == second.PlayerChest);
        Assert.Equal(coins, Coins());
    }

    [Fact]
    public void AStashChestPaidForIsDoneOpeningAtOnce()
    {
        Boot();
        PlayerChests stash = PlayerData.Instance.chests;
        PlayerChest chest = Preset("SilverLocked").GenerateChest();
        stash.AddChest(chest);
        // One update starts the newly added chest opening, and nothing is marked new yet.
        stash.Update();
        Assert.True(chest.IsOpening);
        Assert.False(stash.HasNew);

        // Force-finishing a paid stash chest unlocks it at the next update, stops its opening and
        // marks the stash as having something new.
        EventBus.Instance.StashChestForceFinish(chest);
        stash.Update();
        Assert.False(chest.IsLocked);
        Assert.False(chest.IsOpening);
        Assert.True(stash.HasNew);
    }

    [Fact]
    public void TheShipSlowsDownForTheNearestEnemyInSightAndSailsOnOnceNoneIsLeft()
    {
        Level level = Boot();
        Ship ship = level.TheShip;
        ship.Speed = 30f;
        // Five frames first, so the measured steps come from steady sailing.
        EngineLoop.Frames(5);
        // Runs one frame and returns how far the ship moved in it; at speed 30 a free step is 1
        // unit.
        Func<float> step = () =>
        {
            Vector3 from = ship.transform.position;
            EngineLoop.Frame();
            return Vector3.Distance(from, ship.transform.position);
        };
        Assert.Equal(1f, step(), 3);

        BaseEnemy[] enemies = new BaseEnemy[2];
        string[] points = { "Enemy3", "Enemy4" };
        for (int i = 0; i < 2; i++)
        {
            EventBus.Instance.SpawnEnemy(Point(points[i]));
            enemies[i] = Spawned<BaseEnemy>(points[i]);
            // Placed 20 and 45 units ahead and 5 to the side, so the first enemy is the nearer.
            enemies[i].transform.position = ship.transform.position + new Vector3(5f, 0f, 20f + 25f * i);
        }
        step();
        Assert.Same(enemies[0].Actor, ship.Actor.Behaviour.CurrentEnemy);
        // A step of 0.5, half the free step, shows the ship slowed while it has an enemy.
        Assert.Equal(0.5f, step(), 3);

        // The next one in sight is taken once the first is dead.
        enemies[0].Actor.EditorKill();
        // Two frames for the death to register and the next enemy to be chosen.
        EngineLoop.Frames(2);
        Assert.Same(enemies[1].Actor, ship.Actor.Behaviour.CurrentEnemy);
        Assert.Equal(0.5f, step(), 3);

        enemies[1].Actor.EditorKill();
        EngineLoop.Frames(2);
        Assert.Null(ship.Actor.Behaviour.CurrentEnemy);
        // With no enemy left, the ship is back to its full step of 1.
        Assert.Equal(1f, step(), 3);
    }

    [Fact]
    public void AKilledCritterDropsLootTheLevelAwaitsAndLeavesOnceItsDeathEnds()
    {
        Level level = Boot();
        List<IngameChestObject> loot = new List<IngameChestObject>();
        List<BaseEnemy> gone = new List<BaseEnemy>();
        EventBus.Instance.OnLootSpawned += loot.Add;
        EventBus.Instance.OnEnemyDestroyed += gone.Add;

        EventBus.Instance.SpawnEnemy(Point("Enemy3"));
        BaseEnemy killed = Spawned<BaseEnemy>("Enemy3");
        killed.Actor.EditorKill();
        IngameChestObject drop = Assert.Single(loot);
        // The drop appears exactly where the critter died and joins the spawn system's chests.
        Assert.Equal(killed.transform.position, drop.transform.position);
        Assert.Contains(drop, SpawnSystem.Current.chestSpawns);

        // A dying enemy stays while the ship moves away from its point; the end of its death takes
        // it back.
        EventBus.Instance.SpawnPointUnTriggered(Point("Enemy3"));
        Assert.Empty(gone);
        // The death animation's end event is sent by hand; only then is the enemy destroyed and
        // removed from the active list.
        killed.SendMessage("AnimEvtActorDieEnd");
        Assert.Equal(new[] { killed }, gone);
        Assert.DoesNotContain(killed, level.activeEnemies);

        // A forced kill drops nothing.
        EventBus.Instance.SpawnEnemy(Point("Enemy4"));
        // Kill, unlike EditorKill, drops nothing, so the loot list still holds the one chest.
        Spawned<BaseEnemy>("Enemy4").Kill();
        Assert.Single(loot);

        // The level, its goal reached, waits for the loot to be taken.
        EventBus.Instance.LevelGoalReached();
        Assert.Equal(Level.State.WaitingEndLoot, level.CurrentState);
        // Taking the loot lets the level reach Completed within 90 frames.
        drop.OnTap();
        Assert.True(TestWorld.FramesUntil(() => level.CurrentState == Level.State.Completed, 90));
    }

    // An enemy spawned in the frame the cell's pool makes its instances stays out after it.
    [Fact]
    public void AnEnemySpawnedInThePoolsFirstFrameStaysOut()
    {
        // Skips Boot's wait for a ship path; the first crab clone appearing marks the frame in
        // which the pool makes its instances.
        TestWorld.CloseSplash();
        Assert.True(TestWorld.FramesUntil(() => GameObject.Find("Crab(Clone)") != null, 600));
        EventBus.Instance.SpawnEnemy(Point("Enemy3"));
        // One more frame passes, and the enemy spawned in that frame is still active.
        EngineLoop.Frame();
        Assert.True(Spawned<BaseEnemy>("Enemy3").gameObject.activeSelf);
    }

    [Fact]
    public void LeavingAPointTakesBackWhatItSpawnedUnlessItIsInUse()
    {
        Level level = Boot(ChestLevel("WoodenOpen"));
        List<BaseEnemy> gone = new List<BaseEnemy>();
        EventBus.Instance.OnEnemyDestroyed += gone.Add;
        EventBus bus = EventBus.Instance;

        bus.SpawnEnemy(Point("Enemy3"));
        BaseEnemy enemy = Spawned<BaseEnemy>("Enemy3");
        // Leaving an enemy point destroys its idle enemy at once and removes it from the active
        // list.
        bus.SpawnPointUnTriggered(Point("Enemy3"));
        Assert.Equal(new[] { enemy }, gone);
        Assert.DoesNotContain(enemy, level.activeEnemies);

        bus.SpawnChest(Point("Chest2"));
        IngameChestObject untouched = Spawned<IngameChestObject>("Chest2");
        // An untouched chest is taken back: removed from the list and deactivated.
        bus.SpawnPointUnTriggered(Point("Chest2"));
        Assert.DoesNotContain(untouched, SpawnSystem.Current.chestSpawns);
        Assert.False(untouched.gameObject.activeSelf);

        bus.SpawnChest(Point("Chest2"));
        IngameChestObject tapped = Spawned<IngameChestObject>("Chest2");
        int coins = Coins();
        // A tapped chest is still opening when its point is left, so it stays active and still
        // pays its coins.
        tapped.OnTap();
        bus.SpawnPointUnTriggered(Point("Chest2"));
        Assert.True(tapped.gameObject.activeSelf);
        Assert.True(TestWorld.FramesUntil(() => Coins() > coins, 90));
    }

    [Fact]
    public void AChestExplosionHitsAndPushesTheEnemiesAroundIt()
    {
        Boot();
        EventBus.Instance.SpawnEnemy(Point("Enemy3"));
        BaseEnemy enemy = Spawned<BaseEnemy>("Enemy3");
        Vector3 at = enemy.transform.position;
        // Placed 2 units along x from the enemy; the chest is found again by that x.
        EventBus.Instance.SpawnChest2(at + new Vector3(2f, 0f, 0f), Preset("WoodenOpen"));
        IngameChestObject chest = SpawnSystem.Current.chestSpawns.Find(x => x.transform.position.x == at.x + 2f);

        // After 30 frames the enemy has lost health and been pushed to lower x, away from the
        // chest.
        chest.DoExplosion();
        EngineLoop.Frames(30);
        Assert.True(enemy.Actor.HPPercent < 1f);
        Assert.True(enemy.transform.position.x < at.x);
    }

    //_____________________________________________________________________________________________
    // Issue 15

    // Cell1's loop: the last waypoint (740 along) is 100 short of the first.
    [Fact]
    public void APathDistanceWrapsFromTheLastWaypointRoundToTheFirst()
    {
        WaypointPath path = Boot().WorldCell.ShipPath;
        Waypoint last = path.waypoints[path.waypoints.Count - 1];
        // From the last waypoint at 740, the first is 100 ahead and waypoint 1 is 220 ahead, so
        // waypoint 1 lies 120 along.
        Assert.Equal(100f, path.ForwardDistance(last, path.waypoints[0]), 2);
        Assert.Equal(220f, path.ForwardDistance(last, path.waypoints[1]), 2);
        // The shortest distance from the first waypoint to the last is the 100 backwards, not the
        // 740 forwards.
        Assert.Equal(100f, path.ShortestDistance(path.waypoints[0], last), 2);

        // A point inserted halfway between the last two leaves the last one's distance as it was.
        path.InsertPoint(path.waypoints.Count - 2);
        Assert.Equal(740f, last.PathDistance, 2);
    }

    // Under the wheel's x5 a tapped chest gives five times its coins.
    [Fact]
    public void ATappedChestsCoinsAreRaisedByTheGoldBoost()
    {
        Boot(ChestLevel("WoodenOpen"));
        // Using the large boost consumable before the tap puts its multiplier in effect for the
        // chest.
        PlayerData.Instance.consumables.UseConsumable(new PlayerConsumable { consumableId = MermandoConfig.GetInstance().boostMultiplierLarge.id });
        Assert.True(TestWorld.FramesUntil(() => Point("Chest1").Spawned != null, 30));
        IngameChestObject chest = Spawned<IngameChestObject>("Chest1");
        Reward given = null;
        EventBus.Instance.OnChestOpenRewardsEnd += (x, reward) => given = reward;
        int coins = Coins();

        chest.gameObject.SendMessage("OnTap");
        Assert.True(TestWorld.FramesUntil(() => given != null, 90));
        ChestTierInfo tier = chest.PlayerChest.TierInfo;
        // The least coins the chest gives unboosted: the preset's minimum gold plus the floored
        // product of the tier's gold multiplier and the level-1 critter coin loot; e.g. a minimum
        // of 10 with 1.5 × 7 gives 10 + 10 = 20, so the boosted reward must be at least 100.
        int least = tier.RewardPreset.EstimateGold.min + Mathf.FloorToInt(tier.GoldMultiplier * (float)Progression.CritterCoinsLoot(1));
        Assert.True(CoinsIn(given) >= 5 * least);
        // A multiple of 5 shows the whole amount was multiplied, and exactly that amount was
        // credited.
        Assert.Equal(0, CoinsIn(given) % 5);
        Assert.Equal(coins + CoinsIn(given), Coins());
    }

    // A revive declined in boss mode: the ship respawns and the boss is taken back with it.
    [Fact]
    public void ADeclinedReviveInBossModeTakesTheBossBack()
    {
        Level level = Boot();
        List<BaseEnemy> bosses = new List<BaseEnemy>();
        EventBus.Instance.OnBossSpawned += bosses.Add;
        UIBase.current.GoToBoss();
        // Waits for the summoned boss, then 30 more frames to show it stays active.
        Assert.True(TestWorld.FramesUntil(() => bosses.Count > 0, 2000));
        EngineLoop.Frames(30);
        Assert.True(bosses[0].gameObject.activeSelf);

        // The revive is declined; a frame later the boss object is inactive and the level is back
        // in its map state.
        EventBus.Instance.RespawnPlayer(false);
        EngineLoop.Frame();
        Assert.False(bosses[0].gameObject.activeSelf);
        Assert.Equal(Level.State.Map, level.CurrentState);
    }

    // A prestige gives the ship its default parts back at once, before the next stage builds it.
    [Fact]
    public void APrestigeGivesTheShipItsDefaultPartsBack()
    {
        Boot();
        ShipBaseInstance ship = PlayerData.Instance.ship.shipBase;
        // The three totals from the current parts are taken before the prestige, and all must be
        // positive.
        float attack = ship.TotalAttack(), armor = ship.TotalArmor(), skill = ship.TotalSkillPower();
        Assert.True(attack > 0 && armor > 0 && skill > 0);

        // Prestige at the current level; shipBase is read again afterwards so a replaced instance
        // is seen too.
        EventBus.Instance.PrestigeTriggered(PlayerData.Instance.GetCurrentGameLevel());
        ship = PlayerData.Instance.ship.shipBase;
        // Equal totals show the default parts are in place at once.
        Assert.Equal(new[] { attack, armor, skill }, new[] { ship.TotalAttack(), ship.TotalArmor(), ship.TotalSkillPower() });
    }
}
