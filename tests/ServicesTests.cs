/*
 * Runs the game's jobs that go through outside services and the shared event bus: store billing,
 * live settings, cloud saves and their conflict dialog, the sign-in prompt, stats, and the
 * services in the boot scene. Clean runs before and after every fact, so no sign-in, paid answer,
 * cached UI list config or current level carries over. Small facts build only the components they
 * need with Add and MakeActor and drive them through EventBus calls. Larger ones boot the full
 * game with Boot. TestServer facts point the platform config at a local server, and Captured swaps
 * Console.Out to read what the code logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The program's jobs that run through the outside services (issue 3): the store's billing, the
// cloud save and the live settings on the server stand-in, the sign-in prompt. And the jobs that
// use the lines mended in existing files (issue 8).
public class ServicesTests : IDisposable
{
    readonly TestWorld world = new TestWorld();

    public ServicesTests()
    {
        // Cleans in the constructor as well as in Dispose, so state left by another class's facts
        // cannot reach this one.
        Clean();
    }

    public void Dispose()
    {
        Clean();
        world.Dispose();
    }

    // Outside state that a new process would not have: a signed-in player, a paid answer, a
    // screen list or a level left over.
    static void Clean()
    {
        bfgRave.logoutCurrentUser();
        // Clearing the variable keeps a later restart from signing in to the account set in the
        // cloud save fact.
        Environment.SetEnvironmentVariable("SIGN_IN_ACCOUNT", null);
        // Resets the flag so store purchases go unanswered by default.
        bfgPurchaseAndroid.answerPaid = false;
        // Nulls the private static cache, so the next GetInstance loads the config again.
        typeof(UIListConfig).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Level.current = null;
    }

    static T Add<T>() where T : Component
    {
        // The object is named after the type, so GameObject.Find with the type name reaches it. It
        // is active, so the component's start code runs as it is added.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    // An actor of the given type, as its prefab sets it; kept inactive, as only its type is read.
    static Actor MakeActor(ActorType type)
    {
        GameObject go = new GameObject(type.ToString());
        // The object is deactivated before AddComponent, so the actor's Awake and OnEnable do not
        // run.
        go.SetActive(false);
        Actor actor = go.AddComponent<Actor>();
        // JsonUtility overwrites just the serialized "type" field with the enum's integer value,
        // the way a prefab would set it.
        JsonUtility.FromJsonOverwrite("{\"type\":" + (int)type + "}", actor);
        return actor;
    }

    static PlayerData LoadPlayer()
    {
        PlayerData.Instance.Load();
        return PlayerData.Instance;
    }

    // A signed-in device with the bus and the cloud system, its record loaded.
    static PlayerData SignedInDevice()
    {
        // The order here is sign in, add the bus and then the cloud system, run one frame so their
        // start code runs, and only then load the record.
        bfgRave.presentSignIn();
        Add<EventBus>();
        Add<CloudSystem>();
        EngineLoop.Frame();
        return LoadPlayer();
    }

    // The server creates the device's cloud save.
    static void CreateCloudSave()
    {
        bool? created = null;
        // The result stays null until the server answers, so the wait below distinguishes no reply
        // from a failed one.
        CloudSystem.InitializeCloud(ok => created = ok);
        Assert.True(TestWorld.RunUntil(() => created != null, 20));
        Assert.True(created.Value);
    }

    static string Captured(Action act)
    {
        TextWriter old = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        // The finally restores the old writer even when act throws an assertion, so later output
        // is not swallowed.
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(old);
        }
        return text.ToString();
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void AStorePurchaseLeftUnpaidGivesNothingAndOnlyAPaidOneGivesTheItem()
    {
        EventBus bus = Add<EventBus>();
        AnalyticsMgr.Initialize();
        Add<StoreSystem>();
        PlayerData player = LoadPlayer();
        EngineLoop.Frame();
        StoreItemInfo pouch = Resources.Load<StoreItemInfo>("Data/StoreItems/GemPouch");
        // The gem pouch costs real money, so only the billing answer decides whether it is given.
        Assert.Equal(StoreItemInfo.Cost.RealMoney, pouch.cost);
        List<StoreItemInfo> given = new List<StoreItemInfo>();
        bus.OnStoreItemPurchased += info => given.Add(info);
        int coins = player.currency.GetAmount(CcyType.Coins);

        // An unpaid answer gives nothing, leaves the coins as they were and opens the
        // cannot-purchase screen.
        bus.StoreItemBeginPurchase(pouch);
        Assert.Empty(given);
        Assert.Equal(coins, player.currency.GetAmount(CcyType.Coins));
        Assert.True(UIMgr.IsOpen("UICantPurchase"));

        bfgPurchaseAndroid.answerPaid = true;
        // Once the answer is paid, the item is given exactly once and the coins rise by 10000.
        bus.StoreItemBeginPurchase(pouch);
        Assert.Equal(new[] { pouch }, given);
        Assert.Equal(coins + 10000, player.currency.GetAmount(CcyType.Coins));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void LiveSettingsAreFetchedFromTheServerOnceThePlayerIsLoaded()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            Add<EventBus>();
            Add<LiveSystem>();
            // A second copy, which the next scene load destroys, hears nothing after that.
            Add<LiveSystem>();
            EngineLoop.Frame();
            // Loading the next scene destroys the second copy. A fetch it started would otherwise
            // run twice.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
            // No settings are fetched before the record loads. The fetch is started by the load.
            Assert.Null(PlayerData.Instance.mods.modified);

            // Loading the record must not log that the fetch couldn't be started.
            Assert.DoesNotContain("couldn't be started", Captured(() => LoadPlayer()));
            Assert.True(TestWorld.RunUntil(() => PlayerData.Instance.mods.modified != null, 20));
        }
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void ACloudSaveIsKeptByTheServerAndHandedBackToAnotherDeviceThatChoosesIt()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            PlayerData player = SignedInDevice();
            // The 321 gems go in before the cloud save is created, so the cloud copy differs from
            // a fresh record.
            player.currency.Add(CcyType.Gems, 321);
            CreateCloudSave();
            string firstSync = player.lastSyncTimeStr;
            // Creating the save stamps a sync time, which is kept to compare against after the
            // load.
            Assert.NotEqual(string.Empty, firstSync);
            int gems = player.currency.GetAmount(CcyType.Gems);
            string account = bfgRave.currentRaveId();

            // The device, started again, is signed in to the account it keeps (issue 20).
            TestWorld.Restart();
            Assert.Equal(account, bfgRave.currentRaveId());

            // Another device that the setting signs in to the same player: its own storage, a new record.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(world.dataPath, "other"));
            Environment.SetEnvironmentVariable("SIGN_IN_ACCOUNT", account);
            TestWorld.Restart();
            bfgRave.presentSignIn();
            EventBus bus = Add<EventBus>();
            Add<CloudSystem>();
            EngineLoop.Frame();
            int reloaded = 0;
            bus.OnPlayerDataReloaded += () => reloaded++;
            player = LoadPlayer();
            Assert.NotEqual(gems, player.currency.GetAmount(CcyType.Gems));

            bool? loaded = null;
            CloudSystem.Instance.Load(ok => loaded = ok);
            // Loading finds two differing copies and opens the conflict dialog instead of choosing
            // one itself.
            Assert.True(TestWorld.RunUntil(() => UIMgr.IsOpen(UIDataConflict.uiName), 20));
            EngineLoop.Frame();
            GameObject dialog = GameObject.Find(UIDataConflict.uiName);
            Assert.Equal(gems.ToString(), dialog.transform.Find("Cloud/Gems").GetComponent<Text>().text);

            // Choosing the cloud copy answers the Load callback with true and overwrites the same
            // PlayerData instance in place. It raises the reload event once and stamps a new sync
            // time.
            dialog.GetComponent<UIDataConflict>().OnUseCloudBtn();
            Assert.True(TestWorld.RunUntil(() => loaded != null, 20));
            Assert.True(loaded.Value);
            Assert.Equal(gems, player.currency.GetAmount(CcyType.Gems));
            Assert.Equal(1, reloaded);
            Assert.NotEqual(string.Empty, player.lastSyncTimeStr);
            Assert.NotEqual(firstSync, player.lastSyncTimeStr);
            Assert.True(TestWorld.RunUntil(() => CloudSystem.Instance.IsCloudEnabled, 5));
        }
    }

    // Issue 8: the cloud copy's save time is read (FakePlayerData.OnAfterDeserialize).
    [Fact]
    public void ACloudCopySavedLaterThanTheDevicesIsOfferedWithItsSaveTime()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            PlayerData player = SignedInDevice();
            CreateCloudSave();

            // In sync with the server, but the device's copy is an hour older than the cloud's.
            player.lastSaveTime = DateTime.Now.AddHours(-1);
            CloudSystem.Instance.Load(ok => { });
            Assert.True(TestWorld.RunUntil(() => UIMgr.IsOpen(UIDataConflict.uiName), 20));
            EngineLoop.Frame();
            string shown = GameObject.Find(UIDataConflict.uiName).transform.Find("Cloud/SaveTime").GetComponent<Text>().text;
            // The shown time parses with the invariant culture. Landing between 5 minutes ago and
            // 1 minute ahead means it is the cloud copy's save from just now.
            DateTime cloudTime = DateTime.Parse(shown, CultureInfo.InvariantCulture);
            Assert.InRange(cloudTime, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
        }
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheSignInPromptSignsInCreatesTheCloudSaveGivesTheIncentiveAndCloses()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            EventBus bus = Add<EventBus>();
            Add<CloudSystem>();
            EngineLoop.Frame();
            PlayerData player = LoadPlayer();
            List<PlayerChest> chests = new List<PlayerChest>();
            List<ChestFlow> flows = new List<ChestFlow>();
            bus.OnStashChestOpen += (chest, flow) => { chests.Add(chest); flows.Add(flow); };

            Canvas prompt = UILoginPrompt.Open();
            EngineLoop.Frame();
            // Opening the prompt marks it as seen without signing in.
            Assert.True(player.loginPromptSeen);
            Assert.False(bfgRave.isAuthenticated());

            // Login signs in, creates the cloud save, grants the login gems and the incentive
            // chest through the Auth flow, and closes the prompt.
            prompt.GetComponent<UILoginPrompt>().Login();
            Assert.True(TestWorld.RunUntil(() => player.currency.hasReceivedLoginGems, 20));
            Assert.True(bfgRave.isAuthenticated());
            Assert.False(UIMgr.IsOpen(UILoginPrompt.uiName));
            Assert.NotEqual(string.Empty, player.lastSyncTimeStr);
            Assert.Single(chests);
            Assert.Equal(GlobalConfig.GetInstance().incentiveChest.id, chests[0].tierId);
            Assert.Equal(new[] { ChestFlow.Auth }, flows);
        }
    }

    //_____________________________________________________________________________________________
    // Issue 8: the ship is ActorType.Player; the damage stats are AutoDamageDealt and SkillDamageDealt.
    [Fact]
    public void TheShipsDamageCountsAsAutoOrSkillDamageAndDamageToItAsTaken()
    {
        EventBus bus = Add<EventBus>();
        Add<PlayerStatsSystem>();
        PlayerStats stats = LoadPlayer().stats;
        Actor ship = MakeActor(ActorType.Player);
        Actor crab = MakeActor(ActorType.Critter);
        SkillConfig broadside = Resources.Load<SkillConfig>("Data/Skills/Broadside");
        SkillConfig claw = Resources.Load<SkillConfig>("Data/Skills/CrabClaw");

        // The first call counts as auto damage and the second as skill damage. The crab's hit on
        // the ship counts as damage taken. The 10.7 is recorded as 10.
        bus.DamageDealt(ship, crab, broadside.GenerateIngame(ship, true), 10.7f, false);
        bus.DamageDealt(ship, crab, broadside.GenerateIngame(ship, false), 5f, true);
        bus.DamageDealt(crab, ship, claw.GenerateIngame(crab, true), 3f, false);

        // Each of the three scopes receives the same amounts from one event.
        foreach (StatScope scope in new[] { StatScope.Global, StatScope.Adventure, StatScope.Level })
        {
            Assert.Equal(10, stats.GetStat(StatType.AutoDamageDealt, scope));
            Assert.Equal(5, stats.GetStat(StatType.SkillDamageDealt, scope));
            Assert.Equal(3, stats.GetStat(StatType.TotalDamageTaken, scope));
        }
    }

    // Issue 8: StatType.LockedChestsOpen.
    [Fact]
    public void ALockedChestOpenedCountsUnderLockedChestsOpen()
    {
        EventBus bus = Add<EventBus>();
        Add<PlayerStatsSystem>();
        PlayerStats stats = LoadPlayer().stats;
        IngameChestObject chest = Add<IngameChestObject>();
        // The SilverLocked preset makes the chest locked, so opening it counts only under the
        // locked stat and not under ChestsOpen.
        chest.OnSpawn(Resources.Load<ChestSpawnPreset>("Data/Chests/Presets/SilverLocked"), null);

        bus.ChestOpen(chest);
        Assert.Equal(1, stats.GetStat(StatType.LockedChestsOpen, StatScope.Global));
        Assert.Equal(0, stats.GetStat(StatType.ChestsOpen, StatScope.Global));
    }

    // Issue 8: the ship is ActorType.Player.
    [Fact]
    public void OnlyTheShipsDieAnimationEndingDefeatsThePlayer()
    {
        EventBus bus = Add<EventBus>();
        Add<PlayerDefeatSystem>();
        int defeated = 0;
        bus.OnPlayerDefeated += () => defeated++;

        // Die-end animations of a critter and a boss do not defeat the player. Only the ship's own
        // does.
        bus.AnimEvtActorDieEnd(MakeActor(ActorType.Critter));
        bus.AnimEvtActorDieEnd(MakeActor(ActorType.Boss));
        Assert.Equal(0, defeated);
        bus.AnimEvtActorDieEnd(MakeActor(ActorType.Player));
        Assert.Equal(1, defeated);
    }

    [Fact]
    public void KillsByTheShipInOneFrameMakeAMultikill()
    {
        EventBus bus = Add<EventBus>();
        Add<MultikillSystem>();
        LoadPlayer();
        EngineLoop.Frame();
        List<int> multikills = new List<int>();
        bus.OnPlayerMultikill += count => multikills.Add(count);
        // minMultiKill kills are made in a single frame. With the boss as killer no multikill is
        // reported.
        int needed = GlobalConfig.GetInstance().minMultiKill;
        Actor ship = MakeActor(ActorType.Player);
        Actor boss = MakeActor(ActorType.Boss);

        for (int i = 0; i < needed; i++)
        {
            bus.ActorDied(MakeActor(ActorType.Critter), boss, null, false);
        }
        EngineLoop.Frame();
        Assert.Empty(multikills);

        for (int i = 0; i < needed; i++)
        {
            // The same number of kills by the ship within one frame reports one multikill carrying
            // that count.
            bus.ActorDied(MakeActor(ActorType.Critter), ship, null, false);
        }
        EngineLoop.Frame();
        Assert.Equal(new[] { needed }, multikills);
    }

    // Issue 8: PerformSkill(idx) queues the skill.
    [Fact]
    public void AnAIQueuesTheNextSkillOfItsSequence()
    {
        GameObject go = new GameObject("Boss");
        go.SetActive(false);
        Actor boss = go.AddComponent<Actor>();
        SkillConfig slam = Resources.Load<SkillConfig>("Data/Skills/KrakenSlam");
        // Two skills are given, so index 1 in the sequences exists.
        boss.InitSkills(new List<IngameSkill> { slam.GenerateIngame(boss, true), slam.GenerateIngame(boss, false) });
        BaseAI ai = go.AddComponent<BaseAI>();
        // Every health band's sequence is just [1]. The object is activated only after the fields
        // are set, so the AI starts with them.
        JsonUtility.FromJsonOverwrite("{\"skillSequenceNormHP\":[1],\"skillSequenceMidHP\":[1],\"skillSequenceLowHP\":[1]}", ai);
        go.SetActive(true);

        EngineLoop.Frame();
        Assert.True(boss.HasEnqueuedSkill);
    }

    //_____________________________________________________________________________________________
    // Issue 8: the boss reminder's state check is Level.State.Map.
    [Fact]
    public void TheBossReminderIsScheduledOnPauseOnlyWhileOnTheMap()
    {
        PlayerData player = LoadPlayer();
        // Unlocking notifications and making a Level the current one are the preconditions for the
        // reminder.
        player.UnlockFeature(PlayerFeature.Notification);
        GameObject levelObject = new GameObject("Level");
        levelObject.SetActive(false);
        // The Level stays inactive, so its own start code does not run. The state it begins with
        // is what the first pause treats as being on the map.
        Level.current = levelObject.AddComponent<Level>();
        Add<LocalNotifSystem>();
        EngineLoop.Frame();
        string title = I2.Loc.I2LocUtil.Get(LocalNotifConfig.GetInstance().offlineBossTitleLoc);

        // A scheduled notification is logged with its title, which identifies the boss reminder.
        Assert.Contains("title=" + title, Captured(() => EngineLoop.Pause(true)));

        // Setting the private state to BossSummoned through reflection makes the same pause
        // schedule no reminder.
        typeof(Level).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Level.current, Level.State.BossSummoned);
        Assert.DoesNotContain("title=" + title, Captured(() => EngineLoop.Pause(true)));
    }

    //_____________________________________________________________________________________________
    // Issue 13: the services sit once in the boot scene; the menu's entries; the save on pause.

    // As the player starts: the boot scene, the splash's animation event, the level's first frames.
    static void Boot()
    {
        TestWorld.CloseSplash();
        Assert.True(TestWorld.FramesUntil(() => Level.current != null, 600));
    }

    static void One<T>() where T : UnityEngine.Object
    {
        // FindObjectsOfType sees only active objects, so exactly one live copy must exist.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<T>());
    }

    [Fact]
    public void TheBootAsksForTheLiveSettingsOnce()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            string log = Captured(() =>
            {
                Boot();
                Assert.True(TestWorld.RunUntil(() => PlayerData.Instance.mods.modified != null, 20));
                // Thirty more frames give a second request time to appear before the log is
                // counted.
                EngineLoop.Frames(30);
            });
            Assert.Single(Regex.Matches(log, "Liveops Success!"));
        }
    }

    [Fact]
    public void AfterAStageLoadEachServiceLivesOnceAndTheMemoryReportShows()
    {
        Boot();
        Level first = Level.current;
        // Loading the next stage reloads the scene. A service that the new scene brought again
        // would show up as a second copy.
        first.StartLoadNextLevel();
        Assert.True(TestWorld.FramesUntil(() => Level.current != null && Level.current != first, 600));
        One<EventBus>();
        One<CloudSystem>();
        One<StoreSystem>();
        One<LiveSystem>();
        One<LocalNotifSystem>();
        One<CaptainsLogSystem>();
        One<UIMemoryReporter>();
        Assert.StartsWith("Heap:", GameObject.Find("UIMemoryReporter/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void TheMenuOpensTheLevelTestPanelSignOutOrSignInAndTheCheatPanelWithItsSaveSlots()
    {
        Boot();
        bfgRave.presentSignIn();
        string account = bfgRave.currentRaveId();
        UITopPanel.current.OnMenuBtn();
        EngineLoop.Frames(2);
        TestWorld.Click("UIMenu/LevelTestBtn");
        Assert.NotNull(GameObject.Find("UIBase/UILevelTest"));
        // The level test panel replaces the HUD's bottom panel.
        Assert.Null(GameObject.Find("UIBase/MainPanel/BottomPanel"));
        TestWorld.Click("UIMenu/LogoutBtn");
        Assert.True(UIMgr.IsOpen("UILogout"));
        TestWorld.Click("UILogout/LogoutBtn");
        Assert.False(bfgRave.isAuthenticated());
        // While signed out, the same menu button opens the login prompt instead of the logout
        // screen.
        TestWorld.Click("UIMenu/LogoutBtn");
        Assert.True(UIMgr.IsOpen(UILoginPrompt.uiName));
        // Issue 23: signing in again on the device is the same player.
        TestWorld.Click("UILoginPrompt/LoginBtn");
        Assert.Equal(account, bfgRave.currentRaveId());
        // The cheat panel shows one of its panels at a time.
        TestWorld.Click("UIMenu/CheatBtn");
        // The cheat panel opens on panels0, and each Next moves one panel on. panels2 holds 10
        // save slots.
        Assert.Null(GameObject.Find("UICheat/panels1"));
        TestWorld.Click("UICheat/NextPanelBtn");
        Assert.Null(GameObject.Find("UICheat/panels0"));
        Assert.Equal("Bfg Start Service", GameObject.Find("UICheat/panels1/buttonPanel2Root").GetComponentInChildren<Text>().text);
        TestWorld.Click("UICheat/NextPanelBtn");
        Assert.Null(GameObject.Find("UICheat/panels1"));
        Assert.Equal(10, GameObject.Find("UICheat/panels2/savesRoot").transform.childCount);
        TestWorld.Click("UIMenu/CloseBtn");
        Assert.False(UIMgr.IsOpen(UIMenu.uiName));
    }

    // Issue 19: the cheat panel's buttons give what they name; the slot saved before and loaded after
    // is what the reload reads, and the reload starts no second copy of the splash's services.
    [Fact]
    public void TheCheatPanelGivesAndTheSlotItLoadsIsWhatTheReloadReads()
    {
        Boot();
        UICheat.Open();
        EngineLoop.Frames(2);
        PlayerData player = PlayerData.Instance;
        int coins = player.currency.GetAmount(CcyType.Coins);
        // Prev from panels0 wraps around to panels2, where the first slot saves the record before
        // anything is given.
        TestWorld.Click("UICheat/PrevPanelBtn");
        TestWorld.Click("UICheat/panels2/savesRoot/savePrefab(Clone)/saveBtn");
        TestWorld.Click("UICheat/NextPanelBtn");
        TestWorld.Click("UICheat/panels0/GiveCoinsBtn");
        TestWorld.Click("UICheat/panels0/NextStageUpBtn");
        // The give buttons add 1000 coins and raise the next stage shown to 3.
        Assert.Equal(coins + 1000, player.currency.GetAmount(CcyType.Coins));
        Assert.Equal("3", GameObject.Find("UICheat/panels0/nextStageText").GetComponent<Text>().text);
        // Pausing and resuming happens between the save and the load, so the slot must still hold
        // the earlier record afterwards.
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);

        TestWorld.Click("UICheat/PrevPanelBtn");
        // Loading the slot goes back to the loading screen without the splash.
        TestWorld.Click("UICheat/panels2/savesRoot/savePrefab(Clone)/loadBtn");
        Assert.True(TestWorld.FramesUntil(() => GameObject.Find("UILoading") != null, 60));
        Assert.Null(GameObject.Find("UISplash"));
        // A crew's contract given on the loading screen, with no level and no ship: the crew joins the deck.
        Assert.Null(Level.current);
        PlayerData.Instance.crewDeck.AddContract("gunner");
        Assert.False(PlayerData.Instance.crewDeck.IsEmpty);
        // DoLoading is sent by hand to finish the load. The new level then has the saved coins and
        // stage 0.
        GameObject.Find("UILoading").SendMessage("DoLoading");
        Assert.True(TestWorld.FramesUntil(() => Level.current != null, 600));
        Assert.Equal(coins, PlayerData.Instance.currency.GetAmount(CcyType.Coins));
        Assert.Equal(0, PlayerData.Instance.GetCurrentGameLevel());
    }

    // Issue 20: a host path's "#N" reaches the Nth of same-named rows: the second slot's Save.
    [Fact]
    public void AHostPathReachesTheNthOfSameNamedRows()
    {
        // The command script reaches Program.Main through Console.In. The quoted path's "#2" picks
        // the second of the rows with the same name.
        string[] commands = { "frames 5", "send UISplash OnClose", "frames 300", "click UITopPanel/Panel/MenuBtn", "frames 2",
            "click UIMenu/CheatBtn", "frames 2", "click UICheat/PrevPanelBtn", "click \"UICheat/panels2/savesRoot/savePrefab(Clone)#2/saveBtn\"", "quit" };
        TextReader oldIn = Console.In;
        Console.SetIn(new StringReader(string.Join("\n", commands)));
        try
        {
            Captured(Host.Program.Main);
        }
        finally
        {
            Console.SetIn(oldIn);
        }
        // MinValue means a slot was never saved, so slot 0 is untouched and slot 1 holds the save.
        Assert.Equal(DateTime.MinValue, SaveMgr.CheatSaveTime(0));
        Assert.NotEqual(DateTime.MinValue, SaveMgr.CheatSaveTime(1));
    }

    [Fact]
    public void ThePlayersRecordIsSavedWhenTheApplicationPausesAndLoadsBack()
    {
        PlayerData player = LoadPlayer();
        // Autosave is started first, so the pause below writes the record that the restart reads.
        AsyncLoader.Instance.StartPlayerDataAutosave();
        player.currency.Add(CcyType.Gems, 5);
        int gems = player.currency.GetAmount(CcyType.Gems);
        EngineLoop.Pause(true);

        TestWorld.Restart();
        Assert.Equal(gems, LoadPlayer().currency.GetAmount(CcyType.Gems));
    }

    // Issue 15: with one captain's log, one stage completed during a pause advances one stage.
    [Fact]
    public void OneStageCompletedDuringAPauseAdvancesOneStage()
    {
        Boot();
        Level first = Level.current;
        Assert.True(TestWorld.FramesUntil(() => first.CurrentState == Level.State.Map, 300));
        // The last pause is set 170 seconds back, so resuming credits time spent away and opens
        // the captain's log.
        PlayerData.Instance.lastPauseTime = TimeMgr.Now.AddSeconds(-170);
        EngineLoop.Pause(false);
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UICaptainsLog.uiName), 300));

        // Declining the double applies the single stage, taking the level from 0 to 1.
        GameObject.Find(UICaptainsLog.uiName).SendMessage("OnDontDoubleBtn");
        Assert.True(TestWorld.FramesUntil(() => Level.current != null && Level.current != first, 600));
        Assert.Equal(1, PlayerData.Instance.GetCurrentGameLevel());
    }

    //_____________________________________________________________________________________________
    // Issue 15

    // The session start, logged before the loading screen loads the record, reports the saved
    // balances; a spend reports the balances left apart from what was spent.
    [Fact]
    public void AnalyticsReportTheSavedBalancesAtSessionStartAndASpendApartFromTheBalances()
    {
        // 95 coins are saved before the restart. The session start reports gold 195 and gems 10,
        // which are the saved balances.
        LoadPlayer().currency.Add(CcyType.Coins, 95);
        PlayerData.Instance.Save();
        TestWorld.Restart();

        string start = Captured(() =>
        {
            TestWorld.CloseSplash();
            Assert.True(TestWorld.FramesUntil(() => AnalyticsMgr.Instance != null, 600));
        });
        Assert.Contains("details1=session", start);
        Assert.Contains("\"balances\":{\"soft\":{\"gold\":195},\"premium\":{\"gems\":10}", start);

        Price price = new Price();
        price.Add(CcyType.Coins, 3);
        // Paying 3 coins logs 192 left among the balances, with the 3 under spend.
        string spend = Captured(() => PlayerData.Instance.TryPay(price, null));
        Assert.Contains("\"balances\":{\"soft\":{\"gold\":192},\"premium\":{\"gems\":10}", spend);
        Assert.Contains("\"spend\":{\"soft\":{\"gold\":3}}", spend);
    }

    // A device whose cloud record exists and is in sync: the sign-in prompt's Load finds no
    // conflict, calls back and leaves the cloud unlocked, and the incentive is given.
    [Fact]
    public void TheSignInPromptGivesTheIncentiveOnADeviceWhoseCloudRecordExists()
    {
        using (TestServer server = new TestServer())
        {
            server.UseInPlatformConfig();
            PlayerData player = SignedInDevice();
            CreateCloudSave();

            UILoginPrompt.Open().GetComponent<UILoginPrompt>().Login();
            Assert.True(TestWorld.RunUntil(() => player.currency.hasReceivedLoginGems, 20));
            Assert.True(CloudSystem.Instance.IsCloudEnabled);

            // A record that holds no save: Load answers false and leaves the cloud free.
            string url = "http://127.0.0.1:" + server.port + "/player/" + bfgRave.currentRaveId() + "/";
            new System.Net.Http.HttpClient().PutAsync(url, new System.Net.Http.StringContent("{\"save_data\":null,\"force\":\"true\"}")).Wait();
            bool? loaded = null;
            CloudSystem.Instance.Load(ok => loaded = ok);
            Assert.True(TestWorld.RunUntil(() => loaded != null, 20));
            // A Load that finds no save answers false but keeps the cloud enabled.
            Assert.False(loaded.Value);
            Assert.True(CloudSystem.Instance.IsCloudEnabled);
        }
    }
}
