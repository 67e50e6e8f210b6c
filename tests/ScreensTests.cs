/*
 * Plays the game from the Boot scene the way a player does and checks what each screen shows, with
 * each fact given its own TestWorld that Dispose releases. The helpers find objects by slash path
 * under an active root, read Text components, collect cloned rows, and send the handler messages
 * that a button's listener would send. After each press they let two frames pass so the screens
 * can refresh. StartGame is the precondition for most facts: it ends with the level loaded and the
 * map name card closed, so only the HUD remains. Facts change the shared PlayerData.Instance
 * record directly and then read the screens that follow it.
 */
using System;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start (issue 9) and the screens (issue 7), each reached as the player reaches it: the splash's
// animation event, then the HUD's buttons and the game's own flows; button presses are the messages
// a prefab's button listener sends.
public class ScreensTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every fact, so each fact gets a fresh world, and
    /// Dispose releases it when the fact ends.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    // Boot scene, the splash's animation event, loading, the level, until the map name card is gone.
    static void StartGame()
    {
        TestWorld.CloseSplash();
        // Each wait is capped at 600 frames. The second wait starts only after the card has been
        // seen open, so it cannot pass just because the card has not appeared yet.
        Assert.True(TestWorld.FramesUntil(() => Level.current != null && UIMgr.IsOpen("UIMapName"), 600));
        Assert.True(TestWorld.FramesUntil(() => !UIMgr.IsOpen("UIMapName"), 600));
    }

    // The object at path, shown or not; the first name is an active root.
    static GameObject Obj(string path)
    {
        // For "UIBase/MainPanel/LevelBar/CurrLevel" the cut is at 6. GameObject.Find gets the
        // active root "UIBase", and Transform.Find then walks "MainPanel/LevelBar/CurrLevel",
        // which also reaches inactive children. A path with no slash returns the root itself.
        int cut = path.IndexOf('/');
        GameObject root = GameObject.Find(cut < 0 ? path : path.Substring(0, cut));
        // When the root is missing, t is null in both branches, so the assert below fails with the
        // path in its message instead of a null reference later.
        Transform t = root == null || cut < 0 ? (root == null ? null : root.transform) : root.transform.Find(path.Substring(cut + 1));
        Assert.True(t != null, "no object at " + path);
        return t.gameObject;
    }

    static bool Shown(string path)
    {
        // Uses activeInHierarchy, so an object whose own flag is on but whose parent is inactive
        // counts as not shown.
        return Obj(path).activeInHierarchy;
    }

    static string Txt(string path)
    {
        return Obj(path).GetComponent<Text>().text;
    }

    // The shown copies that a screen made under root.
    static List<Transform> Rows(string root)
    {
        // Only direct children count, and only active ones whose names carry the "(Clone)" suffix
        // that Unity's Instantiate gives its copies, so an uncloned child such as a template is
        // skipped.
        List<Transform> rows = new List<Transform>();
        Transform t = Obj(root).transform;
        for (int i = 0; i < t.childCount; i++)
        {
            // Uses activeSelf rather than activeInHierarchy, so copies are still counted while
            // their parent is hidden.
            if (t.GetChild(i).gameObject.activeSelf && t.GetChild(i).name.Contains("(Clone)"))
                rows.Add(t.GetChild(i));
        }
        return rows;
    }

    static string RowTxt(Transform row, string path)
    {
        // row.Find searches only below this row, so the same child name in sibling rows is not
        // confused.
        return row.Find(path).GetComponent<Text>().text;
    }

    static void Press(string path, string method)
    {
        // SendMessage calls the named method on every component of the object. The two frames
        // after it let the screen open or rebuild before the caller checks it.
        Obj(path).SendMessage(method);
        EngineLoop.Frames(2);
    }

    static PlayerData Data
    {
        // Every fact reads and changes this one record, which StartGame leaves loaded.
        get { return PlayerData.Instance; }
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheGameGoesFromTheSplashIntoTheLevelAndTheHudShowsThePlayersCurrenciesAndLevel()
    {
        // This fact boots by hand instead of through StartGame, so it can subscribe to the bus
        // before the splash closes and record the start events in order.
        EngineLoop.Start(typeof(Level).Assembly);
        SceneManager.LoadScene("Boot");
        EngineLoop.Frames(5);
        List<string> events = new List<string>();
        EventBus bus = EventBus.Instance;
        // The handlers are added after five frames, once the bus instance exists. The list keeps
        // their firing order for the equality check below.
        bus.OnLevelAwake += () => events.Add("awake");
        bus.OnGameplayStarted += () => events.Add("started");
        bus.OnFadeInDone += () => events.Add("faded in");

        // The splash holds the start until its animation event.
        EngineLoop.Frames(60);
        // Sixty frames with no level show that the start waits on the splash's message and not on
        // a timer.
        Assert.True(Level.current == null);
        Obj("UISplash").SendMessage("OnClose");
        Assert.True(TestWorld.FramesUntil(() => events.Contains("faded in"), 600));
        // Ten more frames give the splash time to be destroyed and the HUD texts time to update
        // before the checks.
        EngineLoop.Frames(10);

        // Array equality needs each event exactly once and in this order, so a duplicate or a swap
        // fails.
        Assert.Equal(new[] { "awake", "started", "faded in" }, events);
        Assert.True(GameObject.Find("UISplash") == null);
        Assert.NotNull(Level.current.TheShip);
        Price start = GlobalConfig.GetInstance().startCurrency;
        foreach (CcyType type in new[] { CcyType.Coins, CcyType.Gems, CcyType.Crowns })
        {
            // A fresh record starts with the config's startCurrency. The top panel shows each
            // amount through plain ToString under a child named after the enum value.
            Assert.Equal(start.GetAmount(type), Data.currency.GetAmount(type));
            Assert.Equal(start.GetAmount(type).ToString(), Txt("UITopPanel/Panel/" + type + "/Amount"));
        }
        // The level bar counts from 1: a stored level of 0 shows "1" as current and "2" as next.
        int shown = Data.GetCurrentGameLevel() + 1;
        Assert.Equal(shown.ToString(), Txt("UIBase/MainPanel/LevelBar/CurrLevel"));
        Assert.Equal((shown + 1).ToString(), Txt("UIBase/MainPanel/LevelBar/NextLevel"));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheStashButtonOpensTheStashWithThePlayersChestsAndOneConsumableRowPerKind()
    {
        StartGame();
        // One locked wooden chest, with gold_x2 added twice and revive once. The two kinds give
        // two consumable rows: gold_x2 first at x2, then revive at x1.
        Data.chests.AddChest(new PlayerChest() { tierId = "wooden", lockType = PlayerChest.LockType.Locked, openTime = 60f });
        Data.consumables.AddToInventory("gold_x2");
        Data.consumables.AddToInventory("revive");
        Data.consumables.AddToInventory("gold_x2");

        Press("UIBase", "OnStashBtn");

        // Slot rows are named by Instantiate's suffix plus a space and the index, for example
        // "slotPrefab(Clone) 0". The added chest lands in slot 0, slot 1 stays empty, and slot 3
        // is locked.
        const string slots = "UI_v2_Stash/slotsRoot/slotPrefab(Clone) ";
        // Every slot in the record gets one row, including locked and empty slots.
        Assert.Equal(Data.chests.slots.Count, Rows("UI_v2_Stash/slotsRoot").Count);
        Assert.True(Shown(slots + "0/chestDisplay/lockedRoot"));
        Assert.False(Shown(slots + "0/emptyRoot"));
        Assert.True(Shown(slots + "1/emptyRoot"));
        Assert.False(Shown(slots + "1/chestDisplay"));
        Assert.True(Shown(slots + "3/lockedRoot"));
        // The stash opens on the slots tab, and the consumables root stays hidden until
        // SwitchToConsumables.
        Assert.False(Shown("UI_v2_Stash/consumablesRoot"));

        Press("UI_v2_Stash", "SwitchToConsumables");
        List<Transform> rows = Rows("UI_v2_Stash/consumablesRoot/entriesRoot");
        Assert.Equal(2, rows.Count);
        Assert.Equal("x2", RowTxt(rows[0], "countTxt"));
        Assert.Equal("x1", RowTxt(rows[1], "countTxt"));
        Assert.False(Shown("UI_v2_Stash/consumablesRoot/emptyRoot"));
    }

    [Fact]
    public void UsingAConsumableFromTheStashSpendsOneOfItsKindAndTheRowsFollow()
    {
        StartGame();
        // This gives row 0 gold_x2 at x2 and row 1 revive at x1, the same order as in the stash
        // fact above.
        Data.consumables.AddToInventory("gold_x2");
        Data.consumables.AddToInventory("gold_x2");
        Data.consumables.AddToInventory("revive");
        Press("UIBase", "OnStashBtn");
        Press("UI_v2_Stash", "SwitchToConsumables");
        List<Transform> rows = Rows("UI_v2_Stash/consumablesRoot/entriesRoot");

        // A revive is never used by hand.
        Assert.False(rows[1].Find("useButton").GetComponent<Button>().interactable);
        // The message reaches the handler even though the button is not interactable. The
        // inventory staying at 3 shows that the handler itself refuses to use a revive.
        rows[1].gameObject.SendMessage("OnUseBtn");
        Assert.Equal(3, Data.consumables.inventory.Count);

        // Using one gold_x2 moves it to the active list, and the next two frames let the rows
        // rebuild.
        rows[0].gameObject.SendMessage("OnUseBtn");
        EngineLoop.Frames(2);
        Assert.Equal("gold_x2", Data.consumables.active[0].consumableId);
        // The rows are read again because the screen rebuilt them after the use. The old
        // transforms no longer show the current counts.
        rows = Rows("UI_v2_Stash/consumablesRoot/entriesRoot");
        Assert.Equal("x1", RowTxt(rows[0], "countTxt"));
        // An active one of the same kind does not stack.
        Assert.False(rows[0].Find("useButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void TappingAStashChestOpensAReadyOneAndOffersToFinishAnOpeningOne()
    {
        StartGame();
        // The ready chest goes into slot 0 and the opening one into slot 1. StartOpening runs
        // after AddChest, so slot 1 shows its opening state.
        PlayerChest ready = new PlayerChest() { tierId = "wooden", lockType = PlayerChest.LockType.Unlocked };
        PlayerChest opening = new PlayerChest() { tierId = "wooden", lockType = PlayerChest.LockType.Locked, openTime = 600f };
        Data.chests.AddChest(ready);
        Data.chests.AddChest(opening);
        opening.StartOpening();
        List<PlayerChest> opened = new List<PlayerChest>();
        EventBus.Instance.OnStashChestOpen += (chest, flow) => opened.Add(chest);
        Press("UIBase", "OnStashBtn");
        const string slots = "UI_v2_Stash/slotsRoot/slotPrefab(Clone) ";
        Assert.True(Shown(slots + "1/chestDisplay/openingRoot"));

        // Tapping the chest that is still opening shows the busy dialog and raises no open event.
        Press(slots + "1/chestDisplay", "OnClick");
        Assert.True(UIMgr.IsOpen(UIStashBusy.uiName));
        Assert.Empty(opened);

        // Tapping the ready chest raises OnStashChestOpen with that exact chest and empties its
        // slot.
        Press(slots + "0/chestDisplay", "OnClick");
        Assert.Equal(new[] { ready }, opened);
        Assert.True(Data.chests.slots[0].empty);
    }

    //_____________________________________________________________________________________________
    // The locked slot's unlock button opens the confirmation with the next slot's price.
    static void OpenExpandConfirm()
    {
        Press("UIBase", "OnStashBtn");
        // The unlock button of row 2 is pressed here. The facts below treat slot 2 as locked, with
        // the confirmation showing GetNextSlotPrice.
        Press("UI_v2_Stash/slotsRoot/slotPrefab(Clone) 2", "OnUnlockBtn");
        Assert.True(UIMgr.IsOpen(UIExpandConfirm.uiName));
    }

    [Fact]
    public void BuyingAStashSlotTakesTheShownGemsAndUnlocksTheSlot()
    {
        StartGame();
        // Whatever the starting balance, the gems are set to exactly the price plus 5. For a price
        // of 50 and a balance of 10, the code adds 45 to reach 55, so 5 should remain after
        // buying.
        int price = Data.chests.GetNextSlotPrice().GetAmount(CcyType.Gems);
        Data.currency.Add(CcyType.Gems, price + 5 - Data.currency.GetAmount(CcyType.Gems));
        ChestStashSlot slot = Data.chests.slots[2];
        int unlocked = 0;
        EventBus.Instance.OnStashSlotUnlocked += x => unlocked++;
        OpenExpandConfirm();
        // The confirmation lists its price as a cloned Ccy row whose Amount text is the gem count.
        Assert.Equal(price.ToString(), Txt("UIExpandConfirm/Confirm/Price/Ccy(Clone)/Amount"));

        Press("UIExpandConfirm", "OnConfirmBtn");
        // The checks below run after fifteen frames, by which time the dialog has closed and the
        // top panel and stash show the new state.
        EngineLoop.Frames(15);

        Assert.Equal(5, Data.currency.GetAmount(CcyType.Gems));
        Assert.False(slot.locked);
        // The unlock event fires exactly once per purchase.
        Assert.Equal(1, unlocked);
        Assert.False(UIMgr.IsOpen(UIExpandConfirm.uiName));
        Assert.Equal("5", Txt("UITopPanel/Panel/Gems/Amount"));
        Assert.False(Shown("UI_v2_Stash/slotsRoot/slotPrefab(Clone) 2/lockedRoot"));

        // The last slot: no next price is left to report, and the dialog still closes.
        Data.currency.Add(CcyType.Gems, Data.chests.GetNextSlotPrice().GetAmount(CcyType.Gems));
        Press("UI_v2_Stash/slotsRoot/slotPrefab(Clone) 3", "OnUnlockBtn");
        Press("UIExpandConfirm", "OnConfirmBtn");
        Assert.False(Data.chests.CanExpand());
        Assert.False(UIMgr.IsOpen(UIExpandConfirm.uiName));
    }

    [Fact]
    public void AStashSlotIsNotBoughtWithoutEnoughGems()
    {
        StartGame();
        // One gem short of the price, with the balance set to exactly that by adding the
        // difference from the current amount.
        int gems = Data.chests.GetNextSlotPrice().GetAmount(CcyType.Gems) - 1;
        Data.currency.Add(CcyType.Gems, gems - Data.currency.GetAmount(CcyType.Gems));
        OpenExpandConfirm();

        Press("UIExpandConfirm", "OnConfirmBtn");

        // A refused purchase leaves the balance untouched and the slot locked, and it keeps the
        // dialog open.
        Assert.Equal(gems, Data.currency.GetAmount(CcyType.Gems));
        Assert.True(Data.chests.slots[2].locked);
        Assert.True(UIMgr.IsOpen(UIExpandConfirm.uiName));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheUpgradeButtonOpensTheMenuWithTheShipsPartsOfTheChosenType()
    {
        StartGame();
        Press("UIBase", "OnUpgradeBtn");

        const string menu = "UIShipUpgradeMenu";
        // A fresh ship has exactly one equipped part of the default attack type, the iron cannon.
        // Its Title text is the localization key as shown.
        List<Transform> equipped = Rows(menu + "/Equipped");
        Assert.Single(equipped);
        Assert.Equal("HS/Part/CannonIron", RowTxt(equipped[0], "Title"));
        // With no spare parts in the record, the parts list is empty and the NoParts placeholder
        // is shown.
        Assert.Empty(Rows(menu + "/Parts"));
        Assert.True(Shown(menu + "/NoParts"));
        Assert.True(Shown(menu + "/Tabs/Attack/Active"));

        // The tab receives OnEnabled(true), the message its toggle sends. Selecting armor moves
        // the Active marker and relists the equipped part of that type.
        Obj(menu + "/Tabs/Armor").SendMessage("OnEnabled", true);
        EngineLoop.Frames(2);
        Assert.False(Shown(menu + "/Tabs/Attack/Active"));
        Assert.True(Shown(menu + "/Tabs/Armor/Active"));
        equipped = Rows(menu + "/Equipped");
        Assert.Single(equipped);
        Assert.Equal("HS/PartType/Armor", RowTxt(equipped[0], "Category"));
    }

    [Fact]
    public void EquippingASparePartInTheMenuSwapsItWithTheEquippedOne()
    {
        StartGame();
        // Adds one spare bronze cannon at level 1, so the spare list has one row and NoParts
        // hides.
        Data.parts.Add(PartInstance.NewInstance("cannon_bronze", 1));
        Press("UIBase", "OnUpgradeBtn");
        const string menu = "UIShipUpgradeMenu";
        Assert.False(Shown(menu + "/NoParts"));
        List<Transform> spare = Rows(menu + "/Parts");
        Assert.Single(spare);

        // Equipping swaps the two parts: bronze becomes equipped and iron becomes the single
        // spare, so the spare count stays at one.
        spare[0].gameObject.SendMessage("OnEquipBtn");
        EngineLoop.Frames(2);

        Assert.Equal("HS/Part/CannonBronze", RowTxt(Rows(menu + "/Equipped")[0], "Title"));
        spare = Rows(menu + "/Parts");
        Assert.Single(spare);
        Assert.Equal("HS/Part/CannonIron", RowTxt(spare[0], "Title"));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheCrewButtonOpensTheListOfEveryCrewWithTheDeckCount()
    {
        StartGame();
        Press("UIBase", "OnCrewBtn");

        List<Transform> rows = Rows("UICrew/List");
        // There is one row for every crew in the deck's crew list, whether unlocked or not.
        Assert.Equal(Data.crewDeck.crew.Count, rows.Count);
        Assert.Equal("HS/Crew/Gunner", RowTxt(rows[0], "Name"));
        // A crew with no contracts shows level 0, "0/1" contracts and its Locked marker, so gunner
        // needs one contract to unlock.
        Assert.Equal("0", RowTxt(rows[0], "Level"));
        Assert.Equal("0/1", RowTxt(rows[0], "Contracts"));
        Assert.True(rows[0].Find("Locked").gameObject.activeSelf);
        // The deck count reads as cards in the deck over the configured crewDeckSize, starting at
        // 0.
        Assert.Equal("0/" + CrewConfig.GetInstance().crewDeckSize, Txt("UICrew/DeckCount"));
    }

    [Fact]
    public void ACrewUnlockedByAContractIsAnnouncedAndSeenOnTheCrewScreenWhoseDeckButtonTogglesIt()
    {
        StartGame();
        // A single contract unlocks gunner, since it needs 0/1. The announcement opens on its own
        // within 600 frames.
        Data.crewDeck.AddContract("gunner");
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UICrewJoins.uiName), 600));
        EngineLoop.Frames(2);
        Assert.Equal("HS/Crew/Gunner", Txt("UICrewJoins/Crew/Name"));
        Assert.Equal("1", Txt("UICrewJoins/Crew/Level"));
        Assert.True(Shown("UICrewJoins/Crew/InDeck"));
        Press("UICrewJoins", "OnCloseBtn");
        // The new flag survives closing the announcement and is cleared only by opening the crew
        // screen.
        Assert.True(Data.crewDeck.HasNew);

        Press("UIBase", "OnCrewBtn");
        Assert.False(Data.crewDeck.HasNew);
        string size = "/" + CrewConfig.GetInstance().crewDeckSize;
        Assert.Equal("1" + size, Txt("UICrew/DeckCount"));
        Transform row = Rows("UICrew/List")[0];
        // OnDeckBtn toggles the crew in and out of the deck: the count goes 1, then 0 with the
        // deck empty, then back to 1.
        row.gameObject.SendMessage("OnDeckBtn");
        EngineLoop.Frames(2);
        Assert.Equal("0" + size, Txt("UICrew/DeckCount"));
        Assert.False(row.Find("InDeck").gameObject.activeSelf);
        Assert.True(Data.crewDeck.IsEmpty);
        row.gameObject.SendMessage("OnDeckBtn");
        Assert.Equal("1" + size, Txt("UICrew/DeckCount"));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void ThePortButtonOpensThePortWithCrownsMilestonesAndUpgradesAndOffersTheReturn()
    {
        StartGame();
        Press("UIBase", "OnPortBtn");

        // A fresh record holds 0 crowns.
        Assert.Equal("0", Txt("UIPortPrestige/Crowns"));
        Assert.Equal(Data.prestiges.milestones.Count, Rows("UIPortPrestige/Milestones").Count);
        int items = 0;
        // Each prestige group gives its items plus one more row. For groups of 3 and 2 items, 7
        // rows are expected.
        foreach (List<PrestigeItemInfo> group in PrestigeConfig.GetInstance().GetPrestigeGroups())
            items += group.Count + 1;
        Assert.Equal(items, Rows("UIPortPrestige/Items").Count);
        Assert.True(Shown("UIPortPrestige/ReturnToPort"));
        Assert.False(Shown("UIPortPrestige/Welcome"));

        Price crowns = new Price();
        crowns.Add(CcyType.Crowns, 3);
        // GiveCurrency updates the shown crowns while the screen stays open.
        Data.GiveCurrency(crowns);
        Assert.Equal("3", Txt("UIPortPrestige/Crowns"));

        // The run's summary counts this run's levels, not the furthest ever reached.
        Data.stats.SetStat(StatType.LevelReached, StatScope.Global, 11);
        Data.stats.SetStat(StatType.LevelReached, StatScope.Adventure, 1);
        Press("UIPortPrestige", "OnReturnToPortBtn");
        Assert.True(UIMgr.IsOpen(UIReturnToPort.uiName));
        Assert.Equal("1", Txt("UIPort/levelsTxt"));
    }

    [Fact]
    public void AfterAPrestigeThePortWelcomesThePlayerBackInsteadOfOfferingTheReturn()
    {
        StartGame();
        Press("UIBase", "OnPortBtn");
        Press("UIPortPrestige", "OnReturnToPortBtn");
        // Confirming the return starts the prestige, and every screen closes before the cinematic
        // plays.
        Press(UIReturnToPort.uiName, "OnConfirmBtn");
        Assert.True(TestWorld.FramesUntil(() => UIMgr.GetActiveUICount() == 0, 600));
        // The prestige cinematic ends with its animation event.
        foreach (PrestigeDirector director in UnityEngine.Object.FindObjectsOfType<PrestigeDirector>())
        {
            if (director.IsCinematicInProgress)
                director.gameObject.SendMessage("AnimationDone");
        }

        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UIPortPrestige.uiName), 600));
        EngineLoop.Frames(2);
        Assert.True(Shown("UIPortPrestige/Welcome"));
        Assert.False(Shown("UIPortPrestige/ReturnToPort"));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheQuestsButtonShowsEachQuestsProgressAndADoneQuestsRewardIsClaimedOnce()
    {
        StartGame();
        Press("UIBase", "OnQuestBtn");
        // The first active quest matches the first row. Its progress text reads as current over
        // target, starting from 0.
        PlayerQuest quest = Data.quests.activeQuests[0];
        List<Transform> rows = Rows("UIDailyQuest/questsRoot");
        Assert.Equal(Data.quests.activeQuests.Count, rows.Count);
        Assert.Equal("0/" + quest.Info.targetValue, RowTxt(rows[0], "progressTxt"));
        Assert.False(rows[0].Find("claimButton").gameObject.activeSelf);

        // Raising the quest's stat by its full target completes it. Ten frames later the row shows
        // its claim button.
        Data.stats.AlterStat(quest.Info.stat, StatScope.Global, quest.Info.targetValue);
        EngineLoop.Frames(10);
        Assert.True(rows[0].Find("claimButton").gameObject.activeSelf);
        // The second claim message is ignored, so exactly one pending reward is added and the row
        // switches to its claimed state.
        rows[0].gameObject.SendMessage("OnClaimBtn");
        rows[0].gameObject.SendMessage("OnClaimBtn");

        Assert.True(quest.rewardClaimed);
        Assert.Single(Data.pendingRewards.rewards);
        Assert.False(rows[0].Find("claimButton").gameObject.activeSelf);
        Assert.True(rows[0].Find("claimedRoot").gameObject.activeSelf);

        // Click goes through the button's own listener instead of SendMessage, so it checks the
        // prefab's wiring.
        TestWorld.Click("UIDailyQuest/mainCloseButton");
        Assert.False(UIMgr.IsOpen(UIQuests.uiName));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void TheMessageBoxShowsItsTextAndClosesBeforeItsActionRuns()
    {
        StartGame();
        // Starts as true, so a false result proves the action ran and found the box already
        // closed.
        bool openInAction = true;
        UIMsgBoxOK.Open("first", null, UIMsgBoxOK.Type.POSITIVE, () =>
        {
            openInAction = UIMgr.IsOpen(UIMsgBoxOK.uiName);
            // The action opens a second box, which can only show if the first has already closed.
            // Its title argument makes the Title object visible.
            UIMsgBoxOK.Open("second", "title");
        });
        EngineLoop.Frames(2);
        Assert.Equal("first", Txt("UIMsgBoxOK/Message"));
        // A null title hides the Title object.
        Assert.False(Shown("UIMsgBoxOK/Title"));

        Press("UIMsgBoxOK", "OnOKBtn");
        Assert.False(openInAction);
        Assert.True(UIMgr.IsOpen(UIMsgBoxOK.uiName));
        Assert.Equal("second", Txt("UIMsgBoxOK/Message"));
        Assert.Equal("title", Txt("UIMsgBoxOK/Title"));

        Press("UIMsgBoxOK", "OnOKBtn");
        Assert.False(UIMgr.IsOpen(UIMsgBoxOK.uiName));
    }

    //_____________________________________________________________________________________________
    [Fact]
    public void ReachingTheLevelThatUnlocksASkillAnnouncesTheSkill()
    {
        StartGame();
        SkillConfig ram = SkillLinesConfig.GetInstance().GetSkill("ram");
        // The XP for levels 1→2 and 2→3 together lands exactly on level 3, and the facts below tie
        // the ram skill's announcement to that level.
        Data.xp.GainXp(Progression.XpForLevelUp(1) + Progression.XpForLevelUp(2));
        Assert.Equal(3, Data.xp.level);

        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UISkillUnlock.uiName), 600));
        EngineLoop.Frames(2);
        // The expected texts come from the same localization lookup on the skill's keys.
        Assert.Equal(I2.Loc.I2LocUtil.Get(ram.titleLoc), Txt("UISkillUnlock/Title"));
        Assert.Equal(I2.Loc.I2LocUtil.Get(ram.descriptionLoc), Txt("UISkillUnlock/Desc"));
        Press("UISkillUnlock", "OnCloseBtn");
        Assert.False(UIMgr.IsOpen(UISkillUnlock.uiName));
    }

    [Fact]
    public void ASkillLeftToAnnounceIsShownWhenTheNextStageStartsAndOnlyOnce()
    {
        // The pending skill is written into the saved record before the restart, so the booted
        // game reads it from the save.
        PlayerData.Instance.Load();
        PlayerData.Instance.skills.skillToShowOnFadeIn = "ram";
        PlayerData.Instance.Save();
        TestWorld.Restart();

        StartGame();
        Assert.True(TestWorld.FramesUntil(() => UIMgr.IsOpen(UISkillUnlock.uiName), 600));
        EngineLoop.Frames(2);
        Assert.Equal(I2.Loc.I2LocUtil.Get(SkillLinesConfig.GetInstance().GetSkill("ram").titleLoc), Txt("UISkillUnlock/Title"));
        // The field is cleared once the skill is shown, so a later fade-in shows nothing.
        Assert.Null(Data.skills.skillToShowOnFadeIn);
    }

    //_____________________________________________________________________________________________
    // The views' buttons, clicked as a player clicks them: each calls the handler its view names.

    [Fact]
    public void TheHudsCrewButtonOpensTheCrewScreenAndItsCloseButtonClosesIt()
    {
        StartGame();
        TestWorld.Click("UIBase/MainPanel/BottomPanel/CrewBtn");
        Assert.True(UIMgr.IsOpen(UICrew.uiName));
        TestWorld.Click("UICrew/CloseBtn");
        Assert.False(UIMgr.IsOpen(UICrew.uiName));
    }

    [Fact]
    public void AStashRowsChestButtonOpensThatRowsChest()
    {
        StartGame();
        PlayerChest ready = new PlayerChest() { tierId = "wooden", lockType = PlayerChest.LockType.Unlocked };
        Data.chests.AddChest(ready);
        List<PlayerChest> opened = new List<PlayerChest>();
        EventBus.Instance.OnStashChestOpen += (chest, flow) => opened.Add(chest);
        TestWorld.Click("UIBase/MainPanel/BottomPanel/StashBtn");
        TestWorld.Click("UI_v2_Stash/slotsRoot/slotPrefab(Clone) 0/chestDisplay/button");
        Assert.Equal(new[] { ready }, opened);
        Assert.True(Data.chests.slots[0].empty);
    }

    [Fact]
    public void ASkillButtonQueuesTheSkillOfItsSlot()
    {
        StartGame();
        EngineLoop.Frames(2);
        TestWorld.Click("UIBase/MainPanel/Skills/Skill1");
        // The private skillsQueue field on the ship's actor is read through reflection. The first
        // skill button queues index 1.
        Queue<int> queued = (Queue<int>)typeof(Actor).GetField("skillsQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Level.current.TheShip.Actor);
        Assert.Equal(new[] { 1 }, queued);
    }

    //_____________________________________________________________________________________________
    // Issue 15

    // Skills shown from the start; a slot's enabled state goes with its line when the skills screen
    // swaps lines; a line not yet enabled is enabled when the player's level unlocks it.
    [Fact]
    public void TheHudShowsTheSkillsTheirLockFollowsTheLineAndALineIsEnabledWhenItUnlocks()
    {
        StartGame();
        string skills = "UIBase/MainPanel/Skills/";
        // Both skill slots show from the start. The first is unlocked and the second is locked.
        Assert.True(Shown(skills + "Skill1") && Shown(skills + "Skill2"));
        Assert.False(Shown(skills + "Skill1/Locked"));
        Assert.True(Shown(skills + "Skill2/Locked"));

        // The second slot is disabled and then given the volley line through the skills screen.
        // The lock it shows follows the new line's enabled state and no longer the slot's old
        // state.
        Data.skills.skills[1].isEnabled = false;
        Press("UIBase", "OnSkillsBtn");
        Obj("UI_v3_Skills").SendMessage("TabSelected", 1);
        // The lines' clones carry their index in parentheses, so "(1)" reaches the second line's
        // first entry.
        Press("UI_v3_Skills/skillLinesRoot/skillLinesPrefab(Clone)(1)/entriesRoot/entryPrefab(Clone)", "OnClick");
        Press("UI_v3_Skills", "OnEquipBtn");
        Assert.Equal("line_volley", Data.skills.skills[1].lineId);
        Assert.False(Shown(skills + "Skill2/Locked"));

        // The same two level-ups as above bring the player to level 3, which enables the line of
        // the first slot.
        Data.xp.GainXp(Progression.XpForLevelUp(1) + Progression.XpForLevelUp(2));
        EngineLoop.Frames(2);
        Assert.False(Shown(skills + "Skill1/Locked"));
    }

    // The wheel's x3 and the merman's x2 both on: the HUD and the wheel show the larger.
    [Fact]
    public void TheHudAndTheWheelShowTheSameLargestGoldBoost()
    {
        // Both configs loaded in this world, as in one run of the game; copies kept from an earlier
        // test's world hold other consumable assets, which the boost checks compare by reference.
        System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // Clearing the private static instance fields makes the next GetInstance load both configs
        // fresh in this world.
        typeof(MermandoConfig).GetField("instance", flags).SetValue(null, null);
        typeof(ConsumablesConfig).GetField("instance", flags).SetValue(null, null);
        StartGame();
        MermandoConfig config = MermandoConfig.GetInstance();
        // Activates the medium (x3) and small (x2) boosts together. Both displays must pick the
        // medium one's text.
        Data.consumables.UseConsumable(new PlayerConsumable { consumableId = config.boostMultiplierMedium.id });
        Data.consumables.UseConsumable(new PlayerConsumable { consumableId = config.boostMultiplierSmall.id });
        Press("UIBase", "OnMermandoBtn");

        string x3 = I2.Loc.I2LocUtil.Get(config.multiplierMediumLoc);
        Assert.Equal(x3, Txt("UIBase/MainPanel/MermandoBtn/Multiplier/Desc"));
        Assert.Equal(x3, Txt("UIMermando/multiplierGroup/descTxt"));
    }

    // Issue 19: the wheel's close button is refused while the wheel spins, then closes it.
    [Fact]
    public void TheWheelClosesFromItsCloseButtonOnceTheSpinEnds()
    {
        StartGame();
        Press("UIBase", "OnMermandoBtn");
        // Watching the ad starts the spin, which makes the close button non-interactable.
        TestWorld.Click("UIMermando/adWatchBtn");
        Assert.False(Obj("UIMermando/closeBtn").GetComponent<Button>().interactable);

        // Raises the stop-spin event that the wheel's animation would raise. The close button then
        // works.
        EventBus.Instance.AnimEvtMermandoStopSpin();
        TestWorld.Click("UIMermando/closeBtn");
        Assert.False(UIMgr.IsOpen(UIMermando.uiName));
    }
}
