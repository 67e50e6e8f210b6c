/*
 * Checks Progression's formulas against a fresh default ProgressionConfig, then runs the booted
 * game in RewardDataTests. Those tests open the store and buy rows, claim quests and prestige to
 * receive crowns, hire a castaway for contracts, roll chest consumables, and read texts filled
 * with values. Each game test waits on frame-counting conditions with limits, so a condition that
 * is never met fails the test rather than hanging.
 */
using System;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressionTests
{
    public ProgressionTests()
    {
        // Each test gets a new default config, so the expected numbers below assume default
        // coefficients.
        ProgressionConfig.ChangeProgression(ScriptableObject.CreateInstance<ProgressionConfig>());
    }

    [Fact]
    public void BaseExponentStartsAtZeroAndGrowsByTheBase()
    {
        // The third argument is the number of decimal places compared.
        Assert.Equal(0.0, Progression.BaseExponent(0), 9);
        Assert.Equal(1.0, Progression.BaseExponent(1), 9);
        Assert.Equal(2.04, Progression.BaseExponent(2), 9);
    }

    [Fact]
    public void PartPowerAndPriceFollowTheirTypeCoefficients()
    {
        // The expected powers are each type's coefficient, 15 for attack and 200 for armor, times
        // 2.04, the BaseExponent(2) value above.
        double level = 2.03 * 2;
        Assert.Equal(15 * 2.04, Progression.PartPower(level, PartType.Attack), 6);
        Assert.Equal(200 * 2.04, Progression.PartPower(level, PartType.Armor), 6);
        // The expected price is 5 × a type factor (0.8 for attack, 1.2 for skill) × 2.04 × 1.065²,
        // where 2.04 × 1.065² ≈ 2.314.
        double baseCost = 2.04 * 1.065 * 1.065;
        Assert.Equal(5 * 0.8 * baseCost, Progression.PartLevelupPrice(level, PartType.Attack), 6);
        Assert.Equal(5 * 1.2 * baseCost, Progression.PartLevelupPrice(level, PartType.Skill), 6);
    }

    [Fact]
    public void BossXpGrowsWithTheLevelAndIsMultipliedOnANewLevel()
    {
        // 4800 + 3 × 200 = 5400 xp at level 3; a new level multiplies this by 5, giving 27000.
        Assert.Equal(4800 + 3 * 200, Progression.BossKillXp(3, false));
        Assert.Equal((4800 + 3 * 200) * 5, Progression.BossKillXp(3, true));
        Assert.Equal(50600, Progression.XpForLevelUp(1));
        Assert.Equal(30, Progression.PrestigeItemPrice(20, 1));
        // 0.1 × 1.5² = 0.225, compared to 5 places.
        Assert.Equal(0.1f * 1.5f * 1.5f, Progression.PrestigeItemEffect(0.1f, 2), 5);
    }
}

// Issue 14: the store's view and the data that makes rewards reach crowns, contracts and
// consumables, and the texts that carry values, each in the level as the player reaches it.
public class RewardDataTests : IDisposable
{
    readonly TestWorld world = new TestWorld();

    public void Dispose()
    {
        // The ad-skip flag is static, so it is cleared after every test to keep it from leaking
        // into the next one.
        VungleMgr.adSkipped = false;
        world.Dispose();
    }

    static PlayerData Boot()
    {
        TestWorld.CloseSplash();
        // Waits up to 600 frames for a level whose ship has a path; if it doesn't arrive, the test
        // fails here.
        Assert.True(TestWorld.FramesUntil(() => Level.current != null && Level.current.TheShip.Actor.Mover.GetPath() != null, 600));
        return PlayerData.Instance;
    }

    // The rows a store page shows, and their item names.
    static Transform Rows(string page)
    {
        return GameObject.Find("UIStorev2/" + page + "/category/itemsRoot").transform;
    }

    static List<string> Names(Transform rows)
    {
        List<string> names = new List<string>();
        for (int i = 0; i < rows.childCount; i++)
            names.Add(rows.GetChild(i).Find("txtItemName").GetComponent<Text>().text);
        return names;
    }

    static int Count(PlayerData data, string consumableId)
    {
        // Counts inventory entries, one for each consumable given.
        return data.consumables.inventory.FindAll(x => x.consumableId == consumableId).Count;
    }

    [Fact]
    public void TheStoreListsEachCategorysItemsAndARowsButtonBuysWithCoins()
    {
        PlayerData data = Boot();
        GameObject.Find("UIBase").SendMessage("OnStoreBtn");
        // Five frames let the store pages fill before they are read.
        EngineLoop.Frames(5);
        List<string> offers = Names(Rows("offerPage"));
        Assert.Equal(3, offers.Count);
        Assert.Equal("HS/Store/attack_boost", offers[0]);
        Assert.Equal("HS/Store/gem_pouch", offers[2]);
        Assert.Equal(new[] { "HS/Store/crew_crate" }, Names(Rows("crewPage")));
        Transform boosts = Rows("boostPage");
        Assert.Equal(new[] { "HS/Store/attack_boost", "HS/Store/gold_boost", "HS/Store/revive", "HS/Store/boss_ticket" }, Names(boosts));
        Transform gems = Rows("gemPage");
        Assert.Equal(new[] { "HS/Store/gem_pouch", "100 coins" }, Names(gems));
        // Billing gives no price, so the real-money row is offline.
        Assert.False(gems.GetChild(0).GetComponent<Button>().interactable);
        Assert.True(gems.GetChild(0).Find("offlineRoot").gameObject.activeSelf);

        int coins = data.currency.GetAmount(CcyType.Coins);
        // The fourth boost row is the boss ticket; confirming the purchase takes 50 coins and adds
        // one ticket.
        boosts.GetChild(3).GetComponent<Button>().onClick.Invoke();
        Assert.True(UIMgr.IsOpen(UIStoreConfirm.uiName));
        EngineLoop.Frames(2);
        GameObject.Find(UIStoreConfirm.uiName).SendMessage("OnPurchase");
        Assert.Equal(coins - 50, data.currency.GetAmount(CcyType.Coins));
        Assert.Equal(1, Count(data, "boss_ticket"));

        // A skipped ad gives nothing and leaves the dialog to try again; a watched one gives the boost.
        boosts.GetChild(0).GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(2);
        VungleMgr.adSkipped = true;
        GameObject.Find(UIStoreConfirm.uiName).SendMessage("OnPurchase");
        Assert.Equal(0, Count(data, "attack_boost"));
        Assert.True(UIMgr.IsOpen(UIStoreConfirm.uiName));
        VungleMgr.adSkipped = false;
        GameObject.Find(UIStoreConfirm.uiName).SendMessage("OnPurchase");
        Assert.Equal(1, Count(data, "attack_boost"));
    }

    [Fact]
    public void APrestigePaysTheClaimedQuestsCrowns()
    {
        PlayerData data = Boot();
        // Quests appear some frames after boot, so the test waits up to 30 frames.
        Assert.True(TestWorld.FramesUntil(() => data.quests.activeQuests.Count > 0, 30));
        int crowns = 0;
        foreach (PlayerQuest quest in data.quests.activeQuests)
        {
            crowns += quest.reward.currency.GetAmount(CcyType.Crowns);
            quest.ClaimReward();
        }
        Assert.True(crowns > 0);
        // Claiming doesn't pay the crowns at once; the balance stays 0 until the prestige below.
        Assert.Equal(0, data.currency.GetAmount(CcyType.Crowns));

        EventBus.Instance.PrestigeTriggered(data.GetCurrentGameLevel());
        // The cinematic ends with its animation event.
        Func<PrestigeDirector> playing = () => Array.Find(UnityEngine.Object.FindObjectsOfType<PrestigeDirector>(), x => x.IsCinematicInProgress);
        Assert.True(TestWorld.FramesUntil(() => playing() != null, 600));
        playing().gameObject.SendMessage("AnimationDone");
        Assert.True(TestWorld.FramesUntil(() => data.currency.GetAmount(CcyType.Crowns) > 0, 600));
        // The crowns paid equal the sum of the claimed quests' crown rewards.
        Assert.Equal(crowns, data.currency.GetAmount(CcyType.Crowns));
    }

    [Fact]
    public void ARescuedCastawaysRewardGivesCrewContracts()
    {
        Boot();
        // A faster ship reaches the passenger spawn within the 600-frame wait.
        Level.current.TheShip.Speed = 30f;
        SpawnPoint point = Level.current.WorldCell.transform.Find("Spawns/Passenger").GetComponent<SpawnPoint>();
        Assert.True(TestWorld.FramesUntil(() => point.Spawned != null, 600));
        CrewRescueObject castaway = point.Spawned.GetComponent<CrewRescueObject>();
        List<string> added = new List<string>();
        // Subscribed before the tap, so every contract added by hiring is recorded.
        EventBus.Instance.OnContractAdded += x => added.Add(x);

        castaway.gameObject.SendMessage("OnTap");
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UIRescue.uiName), 120));
        GameObject.Find(UIRescue.uiName).SendMessage("OnHire");
        Assert.NotEmpty(added);
        // Hiring adds exactly the contracts cached on the castaway, in order.
        Assert.Equal(castaway.CachedReward.contracts, added);
    }

    [Fact]
    public void AWoodenChestsRewardRollsConsumables()
    {
        Boot();
        // A fixed seed makes the 40 rolls repeatable; some consumables but fewer than 40 shows
        // that not every roll yields one.
        UnityEngine.Random.InitState(14);
        PlayerChest chest = new PlayerChest() { tierId = "wooden", spawnerActorType = ActorType.All };
        List<string> rolled = new List<string>();
        for (int i = 0; i < 40; i++)
            rolled.AddRange(chest.GenerateReward().consumables);
        Assert.NotEmpty(rolled);
        Assert.True(rolled.Count < 40);
    }

    [Fact]
    public void TheSignInPromptsLaterShowsATitleAndAText()
    {
        Boot();
        UILoginPrompt.Open();
        EngineLoop.Frames(2);
        GameObject.Find("UILoginPrompt/CloseBtn").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(2);
        // Closing the prompt opens an OK message box, whose title and text must be filled.
        Assert.False(UIMgr.IsOpen(UILoginPrompt.uiName));
        Assert.Equal("Maybe later", GameObject.Find("UIMsgBoxOK/Title").GetComponent<Text>().text);
        Assert.StartsWith("Sign in", GameObject.Find("UIMsgBoxOK/Message").GetComponent<Text>().text);
    }

    [Fact]
    public void TextsThatCarryValuesShowThem()
    {
        Boot();
        // The goal title carries the enemy count from the level's goal.
        Assert.Equal("Sink 5 enemies", GameObject.Find("UIBase/MainPanel/LevelBar/PlayModeOnly/Goal/Title").GetComponent<Text>().text);
        CaptainsLogReport report = new CaptainsLogReport() { crittersKilled = 4 };
        report.reward.currency.Add(CcyType.Coins, 40);
        UICaptainsLog.Open(report);
        EngineLoop.Frames(2);
        Assert.Equal("Gold found: 40", GameObject.Find("UICaptainsLog/goldTxt").GetComponent<Text>().text);
        Assert.Equal("Critters sunk: 4", GameObject.Find("UICaptainsLog/crittersTxt").GetComponent<Text>().text);

        // The ad doubles the gold; the button shown then closes the log.
        TestWorld.Click("UICaptainsLog/watchAdBtn");
        // Watching the ad doubles the reported 40 gold to 80.
        Assert.Equal("Gold found: 80", GameObject.Find("UICaptainsLog/goldTxt").GetComponent<Text>().text);
        TestWorld.Click("UICaptainsLog/watchAdDoneBtn");
        Assert.False(UIMgr.IsOpen(UICaptainsLog.uiName));
    }
}
