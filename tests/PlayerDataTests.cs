/*
 * Tests the player record: loading a fresh player, saving and reloading it across restarts and
 * cultures, the JSON text shared by the cloud and cheat slots, paying and giving currency, xp
 * carry-over, the chest stash, stat scopes, feature flags and config mods. Each test gets its own
 * TestWorld and a new default ProgressionConfig, so changes made by one test do not carry into the
 * next. Tests that check events attach handlers to a bus made by MakeBus before the code under
 * test runs, so every raised event is counted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Torrobex.API;
using Torrobex.Game;
using UnityEngine;
using Xunit;

public class PlayerDataTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each Fact, so each test gets its own world, and
    /// Dispose ends it.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public PlayerDataTests()
    {
        // Installs a new default config so xp thresholds and coefficients changed by PlayerMods
        // elsewhere don't affect these asserts.
        ProgressionConfig.ChangeProgression(ScriptableObject.CreateInstance<ProgressionConfig>());
    }

    public void Dispose()
    {
        world.Dispose();
    }

    static EventBus MakeBus()
    {
        // EventBus is a component, so it is added to a new GameObject rather than constructed.
        return new GameObject("EventBus").AddComponent<EventBus>();
    }

    static Price CoinsAndGems(int coins, int gems = 0)
    {
        Price p = new Price();
        p.Add(CcyType.Coins, coins);
        // Gems default to 0, and a zero amount is dropped (see PriceTests), so CoinsAndGems(100)
        // holds coins only.
        p.Add(CcyType.Gems, gems);
        return p;
    }

    static PlayerChest LockedChest(string tierId, float openTime)
    {
        // Sets only the tier, the Locked state and the open time in seconds; the stash starts
        // opening such a chest on an Update.
        return new PlayerChest() { tierId = tierId, lockType = PlayerChest.LockType.Locked, openTime = openTime };
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void ANewPlayerGetsTheStartCurrencyAndMayBeSaved()
    {
        Price start = GlobalConfig.GetInstance().startCurrency;
        // If the start currency were empty, the loop below would check nothing.
        Assert.False(start.IsEmpty());
        EventBus bus = MakeBus();
        int loaded = 0;
        bus.OnPlayerDataLoaded += () => loaded++;

        Assert.False(PlayerData.Exists());
        // With no saved record, Load creates one, enables saving and raises OnPlayerDataLoaded
        // exactly once.
        PlayerData.Instance.Load();

        Assert.True(PlayerData.Exists());
        Assert.True(PlayerData.isSaveEnabled);
        Assert.Equal(1, loaded);
        foreach (CcyAmount amount in start.Amounts)
        {
            Assert.Equal(amount.amount, PlayerData.Instance.currency.GetAmount(amount.type));
        }
        Assert.Equal(1, PlayerData.Instance.xp.level);
    }

    [Fact]
    public void NothingIsSavedBeforeLoadAndASavedRecordComesBackTheSameAfterARestart()
    {
        PlayerData early = PlayerData.Instance;
        early.currency.Add(CcyType.Gems, 999);
        // Save before Load must write nothing: the 999 gems stay in memory and no _sp_player
        // folder appears.
        early.Save();
        Assert.False(Directory.Exists(Path.Combine(world.dataPath, "_sp_player")));

        // Gives a new PlayerData.Instance; the NotSame check below depends on it.
        TestWorld.Restart();
        PlayerData data = PlayerData.Instance;
        data.Load();
        data.currency.Add(CcyType.Gems, 7);
        data.xp.GainXp(100);
        data.stats.AlterStat(StatType.LevelReached, StatScope.Adventure, 4);
        data.UnlockFeature(PlayerFeature.Store);
        data.chests.AddChest(LockedChest("wood", 60f));
        // Update starts opening the wood chest, so the reload must restore an opening chest, not a
        // locked one.
        data.chests.Update();
        PlayerMods.Profile profile = new PlayerMods.Profile();
        profile.levelConfigs["level_1"] = "{}";
        data.mods.Modify(profile);
        // Day 25 cannot be read as a month, so this value shows whether saving and loading swap
        // day and month between cultures.
        DateTime used = new DateTime(2020, 5, 25, 7, 8, 9);
        data.consumables.active.Add(new PlayerConsumable() { consumableId = "gold_x2", activateRealTime = used });
        data.Save();
        string saved = data.ToJson();

        // Read back on a device whose dates are written day first.
        TestWorld.Restart();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The culture is changed only around Load and restored right after, so it affects reading
        // the record but not the asserts or later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        PlayerData.Instance.Load();
        CultureInfo.CurrentCulture = culture;
        PlayerData back = PlayerData.Instance;

        Assert.NotSame(data, back);
        // Comparing the whole JSON catches any field lost in the round trip, beyond those checked
        // one by one below.
        Assert.Equal(saved, back.ToJson());
        Assert.Equal(data.currency.GetAmount(CcyType.Gems), back.currency.GetAmount(CcyType.Gems));
        Assert.Equal(100, back.xp.xp);
        Assert.Equal(4, back.GetCurrentGameLevel());
        Assert.True(back.IsFeatureUnlocked(PlayerFeature.Store));
        // One chest was added: slot 0 holds it, slot 1 is empty and slot 2 is still locked.
        Assert.Equal("wood", back.chests.slots[0].chest.tierId);
        Assert.True(back.chests.slots[0].chest.IsOpening);
        Assert.True(back.chests.slots[1].empty);
        Assert.True(back.chests.slots[2].locked);
        Assert.Equal("{}", back.mods.modified.levelConfigs["level_1"]);
        // Compared as strings, so only the precision that ToString shows must survive.
        Assert.Equal(data.lastSaveTime.ToString(), back.lastSaveTime.ToString());
        Assert.Equal(used, back.consumables.active[0].activateRealTime);
    }

    [Fact]
    public void ToJsonIsWhatTheCloudCopyReadsAndWhatLoadCloudAndLoadCheatTakeBack()
    {
        // A separate object rather than PlayerData.Instance, so the shared instance is left alone.
        PlayerData data = new PlayerData();
        data.currency.Add(CcyType.Crowns, 3);
        data.xp.level = 5;
        data.stats.SetStat(StatType.LevelReached, StatScope.Adventure, 12);
        data.lastSaveTime = new DateTime(2020, 5, 6, 7, 8, 9);
        data.lastSyncTimeStr = "2020-05-06T07:08:09";
        string json = data.ToJson();

        FakePlayerData fake = new FakePlayerData();
        fake.FromJsonOverwrite(json);
        // OnAfterDeserialize is called by hand after FromJsonOverwrite, as a serializer callback
        // would be, before the fields are checked.
        fake.OnAfterDeserialize();
        Assert.Equal(3, fake.currency.GetAmount(CcyType.Crowns));
        Assert.Equal(5, fake.xp.level);
        Assert.Equal(12, fake.GetCurrentGameLevel());
        Assert.Equal(data.lastSaveTime, fake.lastSaveTime);
        Assert.Equal(data.lastSyncTimeStr, fake.lastSyncTimeStr);

        PlayerData cloud = new PlayerData();
        cloud.LoadCloud(json);
        Assert.Equal(json, cloud.ToJson());
        Assert.Equal(data.lastSaveTime, cloud.lastSaveTime);

        SaveMgr.CheatSave(json, 2);
        PlayerData cheat = new PlayerData();
        cheat.LoadCheat(2);
        Assert.Equal(json, cheat.ToJson());
        // Slot 3 was never written, yet the JSON is unchanged, so loading it keeps what slot 2
        // gave.
        cheat.LoadCheat(3);
        Assert.Equal(json, cheat.ToJson());
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void GivenCurrencyIsAddedAndAPriceTooHighForAnyOneCurrencyTakesNothing()
    {
        EventBus bus = MakeBus();
        List<Price> given = new List<Price>();
        List<Price> spent = new List<Price>();
        bus.OnCurrencyGiven += (p, pos, item) => given.Add(p);
        bus.OnCurrencySpent += p => spent.Add(p);
        PlayerData data = new PlayerData();

        // Giving two currencies in one call raises a single OnCurrencyGiven.
        data.GiveCurrency(CoinsAndGems(100, 5));
        Assert.Equal(100, data.currency.GetAmount(CcyType.Coins));
        Assert.Equal(5, data.currency.GetAmount(CcyType.Gems));
        Assert.Single(given);

        int paid = 0;
        // Coins are affordable (10 of 100) but gems are not (6 of 5), so the whole price fails: no
        // callback, no deduction and no OnCurrencySpent.
        Price tooMuchGems = CoinsAndGems(10, 6);
        Assert.False(data.CanAfford(tooMuchGems));
        data.TryPay(tooMuchGems, () => paid++);
        Assert.Equal(0, paid);
        Assert.Equal(100, data.currency.GetAmount(CcyType.Coins));
        Assert.Equal(5, data.currency.GetAmount(CcyType.Gems));
        Assert.Empty(spent);

        // Paying exactly the balance is allowed and leaves both currencies at 0.
        Price exact = CoinsAndGems(100, 5);
        Assert.True(data.CanAfford(exact));
        data.TryPay(exact, () => paid++);
        Assert.Equal(1, paid);
        Assert.Equal(0, data.currency.GetAmount(CcyType.Coins));
        Assert.Equal(0, data.currency.GetAmount(CcyType.Gems));
        Assert.Single(spent);
    }

    [Fact]
    public void XpCarriesOverSeveralLevelUpsAndEachIsRaised()
    {
        EventBus bus = MakeBus();
        int levelUps = 0;
        int gained = 0;
        bus.OnPlayerLevelUp += () => levelUps++;
        bus.OnPlayerXpGained += (amount, pos) => gained += amount;
        PlayerXp xp = new PlayerXp();

        int toLevel2 = Progression.XpForLevelUp(1);
        // One short of the threshold stays at level 1 with no level-up.
        xp.GainXp(toLevel2 - 1);
        Assert.Equal(1, xp.level);
        Assert.Equal(0, levelUps);

        // The extra 1 completes level 1, then XpForLevelUp(2) completes level 2, leaving 5 xp in
        // level 3 and two level-up events; the gained total sums every amount given.
        xp.GainXp(1 + Progression.XpForLevelUp(2) + 5);
        Assert.Equal(3, xp.level);
        Assert.Equal(5, xp.xp);
        Assert.Equal(2, levelUps);
        Assert.Equal(toLevel2 + Progression.XpForLevelUp(2) + 5, gained);

        // A negative gain is ignored, so xp stays at 5.
        xp.GainXp(-10);
        Assert.Equal(5, xp.xp);
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void StashOpensOneChestAtATimeAndUnlocksItWhenItsTimerHasRun()
    {
        EventBus bus = MakeBus();
        List<PlayerChest> started = new List<PlayerChest>();
        bus.OnStashChestStartOpen += c => started.Add(c);
        PlayerChests stash = new PlayerChests();
        PlayerChest first = LockedChest("wood", 60f);
        PlayerChest second = LockedChest("gold", 60f);

        Assert.True(stash.AddChest(first));
        Assert.True(stash.AddChest(second));
        // Only two slots start unlocked, so a third chest is refused.
        Assert.False(stash.AddChest(LockedChest("iron", 60f)));

        // Two updates start only the first chest; the second waits while one is opening.
        stash.Update();
        stash.Update();
        Assert.Equal(new[] { first }, started);
        Assert.Equal(new[] { first }, stash.CollectOpeningChests());
        Assert.False(stash.HasNew);

        // Moving the start back 61 seconds passes the 60-second openTime, so the next Update
        // unlocks the first chest, sets HasNew and starts the second.
        first.openStartTime = TimeMgr.Now.AddSeconds(-61);
        stash.Update();
        Assert.Equal(PlayerChest.LockType.Unlocked, first.lockType);
        Assert.True(stash.HasNew);
        Assert.Equal(new[] { first, second }, started);
        Assert.Equal(new[] { second }, stash.CollectOpeningChests());

        // The slot price grows from 50 to 100 gems once a locked slot is unlocked.
        Assert.Equal(50, stash.GetNextSlotPrice().GetAmount(CcyType.Gems));
        stash.GetFirstLockedSlot().Unlock();
        Assert.Equal(100, stash.GetNextSlotPrice().GetAmount(CcyType.Gems));
        // Reset empties every slot but keeps the slot unlocked above unlocked.
        stash.Reset();
        Assert.True(stash.slots[2].empty && !stash.slots[2].locked);
        Assert.True(stash.slots[0].empty);
    }

    [Fact]
    public void ClearingOneStatScopeLeavesTheOthers()
    {
        PlayerData data = new PlayerData();
        PlayerStats stats = data.stats;
        // Adds 3 in every scope; the Adventure and Global values are both read back as 3 below.
        stats.AlterStatAllScopes(StatType.LevelReached, 3);
        stats.AlterStat(StatType.CrittersKilled, StatScope.Level, 2);
        stats.AlterStat(StatType.CrittersKilled, StatScope.Level, 2);
        // Two Level-scope kills of 2 sum to 4, read through the DefeatEnemy goal type; Global
        // stays 0 because AlterStat changes only the given scope.
        Assert.Equal(4, stats.GetStat(LevelGoal.Type.DefeatEnemy));
        Assert.Equal(0, stats.GetStat(StatType.CrittersKilled, StatScope.Global));
        Assert.True(data.IsCurrentLevelFirstTime());

        stats.ClearLevelStats();
        Assert.Equal(0, stats.GetStat(StatType.CrittersKilled, StatScope.Level));
        Assert.Equal(3, stats.GetStat(StatType.LevelReached, StatScope.Adventure));

        stats.ClearAdventureStats();
        // The current game level follows the Adventure LevelReached stat, so clearing Adventure
        // drops it to 0 while Global keeps 3.
        Assert.Equal(0, data.GetCurrentGameLevel());
        Assert.Equal(3, stats.GetStat(StatType.LevelReached, StatScope.Global));
        Assert.False(data.IsCurrentLevelFirstTime());
    }

    [Fact]
    public void UnlockingAFeatureUnlocksOnlyItAndTellsItsNewState()
    {
        EventBus bus = MakeBus();
        List<string> changes = new List<string>();
        bus.OnFeatureLockChanged += (f, unlocked, visible) => changes.Add(f + " " + unlocked + " " + visible);
        PlayerData data = new PlayerData();

        data.UnlockFeature(PlayerFeature.Crew);
        Assert.True(data.IsFeatureUnlocked(PlayerFeature.Crew));
        Assert.False(data.IsFeatureUnlocked(PlayerFeature.Store));
        // A combined flag counts as unlocked only if every bit is unlocked, so Crew | Store is
        // false.
        Assert.False(data.IsFeatureUnlocked(PlayerFeature.Crew | PlayerFeature.Store));
        Assert.False(data.IsFeatureVisible(PlayerFeature.Crew));
        data.ShowFeature(PlayerFeature.Crew);
        // Each call raises one event carrying the full state: unlocked stays True while visible
        // turns True.
        Assert.Equal(new[] { "Crew True False", "Crew True True" }, changes);
    }

    [Fact]
    public void UnmodifyRestoresTheConfigsAsTheyWereBeforeTheFirstProfile()
    {
        ProgressionConfig config = ProgressionConfig.GetInstance();
        double before = config.xpExponentCoeff;
        // Copied into a new list so the expected items don't follow later changes to the config's
        // list.
        List<PrestigeItemInfo> prestigeItems = new List<PrestigeItemInfo>(PrestigeConfig.GetInstance().prestigeItems);
        PlayerMods mods = new PlayerMods();

        mods.Modify(new PlayerMods.Profile() { progressionConfigStr = "{\"xpExponentCoeff\":1000}", prestigeConfigStr = "{\"minPrestigeFloor\":0}" });
        Assert.Equal(1000, config.xpExponentCoeff);
        Assert.True(mods.IsModified());
        // Each Modify starts again from the configs before the first profile: the coefficient set
        // to 1000 reverts while only xpExponentBase changes.
        mods.Modify(new PlayerMods.Profile() { progressionConfigStr = "{\"xpExponentBase\":2}" });
        Assert.Equal(before, config.xpExponentCoeff);
        Assert.Equal(2, config.xpExponentBase);

        mods.Unmodify();
        // Unmodify restores the default base, expected here as 1.1.
        Assert.Equal(1.1, config.xpExponentBase);
        // Issue 23: the configs' references to other assets come back as the same assets.
        Assert.Equal(prestigeItems, PrestigeConfig.GetInstance().prestigeItems);
        Assert.False(mods.IsModified());
        // The profile object remains after Unmodify; only the configs revert.
        Assert.NotNull(mods.modified);

        mods.Modify(new PlayerMods.Profile() { progressionConfigStr = "{\"xpExponentCoeff\":1000}" });
        // Reverts only the progression part: the config is restored and progressionConfigStr is
        // cleared in the kept profile.
        mods.ResetProgression();
        Assert.Equal(before, config.xpExponentCoeff);
        Assert.Null(mods.modified.progressionConfigStr);
    }
}
