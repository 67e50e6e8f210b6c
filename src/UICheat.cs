/*
 * Builds a debug panel that lets a tester grant parts, chests, crew contracts, consumables, stats,
 * XP and currencies, move stages, use save slots and call store, sign-in and purchase services.
 * Start fills each dropdown from its config list in list order, and the give buttons use the
 * selected index directly as an index back into that same list. Panels are paged one at a time,
 * and every page change rebuilds the second button panel from a fixed list of label and action
 * pairs. Service results and notification names are appended as lines to one log text. The panel
 * closes itself when player data is reloaded from a save slot.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game = Torrobex.Game;

public class UICheat : MonoBehaviour
{
    static string uiName = "UICheat";

    [SerializeField] Dropdown chestDropDown;
    [SerializeField] Dropdown partsDropDown;
    [SerializeField] Dropdown contractsDropDown;
    [SerializeField] Dropdown consumablesDropDown;
    [SerializeField] Dropdown statsDropDown;
    [SerializeField] Text nextStageText;
    /// <summary>
    /// Pages shown one at a time; currentPanel picks the visible one.
    /// </summary>
    [SerializeField] List<GameObject> panels;
    [SerializeField] Text logtext;
    [SerializeField] GameObject savesRoot;
    [SerializeField] UICheatSave savePrefab;
    [SerializeField] GameObject buttonPanel2Root;
    [SerializeField] Button buttonPanel2Prefab;
    /// <summary>
    /// Optional label for the captain's log seconds counter, refreshed in Update.
    /// </summary>
    [SerializeField] Text captLogSecsTxt;

    /// <summary>
    /// Number of save slot rows FillSaveList creates, numbered 0 to 9.
    /// </summary>
    const int savesCount = 10;

    public static void Open()
    {
        Game.UIMgr.Open(uiName);
    }

    void Start()
    {
        FillChests();
        FillParts();
        FillContracts();
        FillConsumables();
        FillStats();
        FillSaveList();
        UpdateNextStageText();
        UpdatePanels();
    }

    void Update() {
        if (captLogSecsTxt != null) {
            // Refreshed every frame so the counter stays current while the panel is open.
            captLogSecsTxt.text = PlayerData.Instance.captainsLogSeconds.ToString();
        }
    }
    
    void OnEnable() {
        EventBus bus = EventBus.Instance;
        // A null bus skips the subscription; OnDisable makes the same check before removing the
        // handler.
        if (bus == null)
            return;

        bus.OnPlayerDataReloaded += OnPlayerDataReloaded;
    }
    
    void OnDisable() {
        EventBus bus = EventBus.Instance;
        if (bus == null)
            return;

        // Removed on disable so a hidden panel does not react to reloads.
        bus.OnPlayerDataReloaded -= OnPlayerDataReloaded;
    }

    void FillChests()
    {
        if (chestDropDown == null)
            return;
        
        var chestTitles = new List<Dropdown.OptionData>();
        // Option order follows AllTiers, which OnGiveChestBtn uses to map the selected index back
        // to a tier.
        foreach (var chestTier in ChestTiersConfig.GetInstance().AllTiers)
        {
            chestTitles.Add(new Dropdown.OptionData()
                {
                    text = I2LocUtil.Get(chestTier.Title),
                    image = chestTier.Icon
                }
            );
        }
        chestDropDown.AddOptions(chestTitles);
    }

    void FillParts()
    {
        if (partsDropDown == null)
            return;
        
        var partTitles = new List<Dropdown.OptionData>();
        // Option order follows parts, so OnGivePartBtn can index parts with the dropdown value.
        foreach (var part in PartsConfig.GetInstance().parts)
        {
            partTitles.Add(new Dropdown.OptionData()
                {
                    text = I2LocUtil.Get(part.locTitle),
                    image = part.icon
                }
            );
        }
        partsDropDown.AddOptions(partTitles);
    }

    void FillContracts()
    {
        if (contractsDropDown == null)
            return;
        
        var contracts = new List<Dropdown.OptionData>();
        // Option order follows AllCrewList, which OnGiveContractsBtn indexes with the dropdown
        // value.
        foreach (var crew in CrewConfig.GetInstance().AllCrewList)
        {
            contracts.Add(new Dropdown.OptionData()
                {
                    text = I2LocUtil.Get(crew.locTitle),
                    image = crew.icon
                }
            );
        }
        contractsDropDown.AddOptions(contracts);
    }

    void FillConsumables()
    {
        if (consumablesDropDown == null)
            return;
        
        var consumableInfos = new List<Dropdown.OptionData>();
        // Option order follows infos, which OnGiveConsumableBtn indexes with the dropdown value.
        foreach (var info in ConsumablesConfig.GetInstance().infos)
        {
            consumableInfos.Add(new Dropdown.OptionData()
                {
                    text = I2LocUtil.Get(info.titleLoc),
                    image = info.icon
                }
            );
        }
        consumablesDropDown.AddOptions(consumableInfos);
    }

    void FillStats()
    {
        if (statsDropDown == null)
            return;
        
        // Options follow the enum's value order with no icon. OnAddStatBtn casts the selected
        // index straight to StatType, so option n maps to the enum value n.
        var statTypes = System.Enum.GetValues (typeof(StatType)).Cast<StatType>();
        var stats = new List<Dropdown.OptionData>();
        foreach(var statType in statTypes)
        {
            stats.Add(new Dropdown.OptionData()
                {
                    text = statType.ToString()
                }
            );
        }
        statsDropDown.AddOptions(stats);
    }

    public void OnGivePartBtn()
    {
        if (partsDropDown == null)
            return;
        
        // The dropdown value indexes parts directly; the third option selects parts[2].
        var id = PartsConfig.GetInstance().parts[partsDropDown.value].id;
        // Grants a newly created instance of that part through the normal reward path.
        var reward = new Reward() { part = PartInstance.NewInstance(id) };
        PlayerData.Instance.GiveReward(reward);
    }

    public void OnGiveChestBtn()
    {
        if (chestDropDown == null)
            return;
        
        // When no chest slot is free, the press does nothing.
        if (!PlayerData.Instance.chests.HasFreeSlot)
            return;
        
        var tierInfo = ChestTiersConfig.GetInstance().AllTiers[chestDropDown.value];
        // The new chest starts locked and takes its open time from the chosen tier.
        var chest = new PlayerChest()
        {
            lockType = PlayerChest.LockType.Locked,
            tierId = tierInfo.id,
            openTime = tierInfo.OpenTime
        };
        PlayerData.Instance.chests.AddChest(chest);
    }

    public void OnGiveContractsBtn()
    {
        if (contractsDropDown == null)
            return;
        
        var id = CrewConfig.GetInstance().AllCrewList[contractsDropDown.value].id;
        // The reward carries a one-item contracts list holding the selected crew id.
        var reward = new Reward() { contracts = new List<string> { id } };
        PlayerData.Instance.GiveReward(reward);
    }

    public void OnGiveConsumableBtn()
    {
        if (consumablesDropDown == null)
            return;
        
        var info = ConsumablesConfig.GetInstance().infos[consumablesDropDown.value];
        // Goes straight into the consumables inventory instead of through GiveReward.
        PlayerData.Instance.consumables.AddToInventory(info);
    }

    public void OnAddStatBtn()
    {
        if (statsDropDown == null)
            return;
        
        // Adds 1 to the selected stat in every scope.
        PlayerData.Instance.stats.AlterStatAllScopes((StatType)statsDropDown.value, 1);
    }

    public void OnGiveXp(int amount)
    {
        PlayerData.Instance.xp.GainXp(amount);
    }

    public void OnGiveCoins(int amount) {
        PlayerData.Instance.currency.Add(CcyType.Coins, amount);
    }
    
    public void OnGiveGems(int amount) {
        PlayerData.Instance.currency.Add(CcyType.Gems, amount);
    }
    
    public void OnGiveCrowns(int amount) {
        PlayerData.Instance.currency.Add(CcyType.Crowns, amount);
    }

    public void Levelup()
    {
        PlayerData.Instance.xp.CheatForceLevelup();
    }

    public void ResetOffers()
    {
        PlayerData.Instance.store.Refresh();
    }

    public void TestOpenUI()
    {
        Game.UIMgr.Open("UIPortPrestige");
    }

    public static void EnableAllFeatures()
    {
        // Static, so it can run without the panel open. It unlocks and shows each PlayerFeature
        // value, then enables and reveals each player skill.
        var features = (PlayerFeature[])System.Enum.GetValues(typeof(PlayerFeature));
        foreach (var feature in features)
        {
            PlayerData.Instance.UnlockFeature(feature);
            PlayerData.Instance.ShowFeature(feature);
        }

        var skills = PlayerData.Instance.skills.skills;
        foreach (var skill in skills)
        {
            skill.isEnabled = true;
            skill.isVisible = true;
        }
    }

    public void RegenQuests()
    {
        PlayerData.Instance.quests.CheatForceUpdate();
    }

    public void ResetMermandoTimes()
    {
        // Setting both timestamps to DateTime.MinValue puts them as far back as a DateTime can go,
        // so any time elapsed since them is very large.
        PlayerData.Instance.mermando.lastMermandoBlessing = System.DateTime.MinValue;
        PlayerData.Instance.mermando.lastMermandoSpawn = System.DateTime.MinValue;
    }

    public void TriggerPrestige() {
        // All UI closes before the prestige event is raised with the current game level.
        Game.UIMgr.CloseAll();
        EventBus.Instance.PrestigeTriggered(PlayerData.Instance.GetCurrentGameLevel());
    }

    public void FinishLevel() {
        PlayerData pd = PlayerData.Instance;
        if (pd == null)
            return;
        
        LevelConfig levelConfig = Level.current.CurrentLevelConfig;
        if(levelConfig == null)
            return;
        
        // Tops the goal stat up by the gap to the target: with current 7 and goal 10 it adds 3. If
        // current is above the goal, the delta is negative.
        var current = pd.stats.GetStat(levelConfig.goalType);
        var target = levelConfig.goalValue;
        pd.stats.AlterStatAllScopes(PlayerStats.GoalToStat(levelConfig.goalType), target - current);
    }

    public void OnAdvanceNextStage(int delta) {
        // Changes LevelReached in the Adventure scope only, then refreshes the label.
        PlayerData.Instance.stats.AlterStat(StatType.LevelReached, StatScope.Adventure, delta);
        UpdateNextStageText();
    }

    void UpdateNextStageText() {
        if (nextStageText != null)
            nextStageText.text = (PlayerData.Instance.stats.GetStat(StatType.LevelReached, StatScope.Adventure) + 2).ToString();
    }

    /// <summary>
    /// Index of the visible page in panels; starts at 0.
    /// </summary>
    int currentPanel;

    public void PrevPanel()
    {
        // Mathf.Repeat wraps the index. With 4 panels, stepping back from 0 gives Repeat(-1, 4) =
        // 3, and stepping forward from 3 gives 0.
        currentPanel = (int)Mathf.Repeat(currentPanel - 1, panels.Count);
        UpdatePanels();
    }

    public void NextPanel()
    {
        currentPanel = (int)Mathf.Repeat(currentPanel + 1, panels.Count);
        UpdatePanels();
    }

    void UpdatePanels()
    {
        // An index outside panels, such as with an empty list, leaves every page as it is.
        if (currentPanel < 0 || currentPanel >= panels.Count)
            return;

        // Every page is hidden first so that exactly the current one ends up shown.
        foreach (var panel in panels)
        {
            panel.SetActive(false);
        }
        panels[currentPanel].SetActive(true);

        // Panel 2's buttons are regenerated on every page change, whichever page is now visible.
        GeneratePanel2();
    }

    public void MakeButtonPanel2(string text, System.Action action) {
        // Clones the template and labels it through its first child Text. It is parented under
        // buttonPanel2Root without keeping world position, and its click runs the given action.
        var button = Instantiate(buttonPanel2Prefab);
        button.gameObject.SetActive(true);
        button.GetComponentInChildren<Text>().text = text;
        button.transform.SetParent(buttonPanel2Root.transform, false);
        button.onClick.AddListener(() => 
                    {
                        action();
                    });
    }

    public void GeneratePanel2() {
        // Clears generated children before adding new ones; the template stays in the hierarchy
        // but is hidden and serves only as the clone source.
        Game.Util.DestroyAllChildrenClones(buttonPanel2Root);
        buttonPanel2Prefab.gameObject.SetActive(false);

        MakeButtonPanel2("Bfg Start Service", BfgStartService);
        MakeButtonPanel2("Bfg Start Using Service", BfgStartUsingService);
        MakeButtonPanel2("Bfg Start Purchase", BfgStartPurchase);
        MakeButtonPanel2("Bfg Complete Purchase", BfgCompletePurchase);
        MakeButtonPanel2("Bfg App Store Name", BfgAppStoreName);
        MakeButtonPanel2("FB Post To Wall", FacebookPostToWall);
        MakeButtonPanel2("Rave Sign In", RaveSignIn);
        MakeButtonPanel2("Bfg Current User", BfgCurrentUser);
        MakeButtonPanel2("Bfg Product Information", BfgProductInformation);
        MakeButtonPanel2("Bfg Register Receivers", BfgRegisterReceivers);
        MakeButtonPanel2("Clear Text", ClearText);
        MakeButtonPanel2("Modify Progression", ModifyProgression);
        MakeButtonPanel2("Unmodify Progression", UnmodifyProgression);
        MakeButtonPanel2("8x faster", GoFast);
        MakeButtonPanel2("Enable Logout", EnableLogout);
        MakeButtonPanel2("Scene Reload", SceneReload);
    }

    public void BfgStartService()
    {
        // Sets up the purchase service, then writes a fixed timestamp string into lastSyncTimeStr
        // and saves player data.
        bfgPurchaseAndroid.setupService();
        PlayerData.Instance.lastSyncTimeStr = "2016-12-25T10:16:05";
        PlayerData.Instance.Save();
    }

    public void BfgStartUsingService()
    {
        // The call's return value is turned into text and appended to the log as a new line.
        var startUsingRetStr = bfgPurchaseAndroid.startUsingService()
          .ToString();

        logtext.text = logtext.text + "\n" + startUsingRetStr;
    }

    public void BfgStartPurchase()
    {
        // Uses the last product in the IAP config.
        var product = Game.IAPConfig.Instance.products.Last();

        // Logs whether a purchase may start, and the block below begins the purchase regardless
        // and logs that result too.
        logtext.text = logtext.text + "\n" + bfgPurchase.canStartPurchase(product.id)
          .ToString();

        {
            var retStr = bfgPurchaseAndroid.beginPurchase(product.id)
              .ToString();
            
              logtext.text = logtext.text + "\n" + retStr;
        }

    }

    public void BfgCompletePurchase()
    {
        var product = Game.IAPConfig.Instance.products.Last();
        bfgPurchaseAndroid.completePurchase(product.id);
    }

    public void BfgFinishPurchase()
    {
        var product = Game.IAPConfig.Instance.products.Last();
        bfgPurchaseAndroid.finishPurchase(product.id);
    }

    public void BfgAppStoreName()
    {
        var res = bfgPurchaseAndroid.getAppstoreName();
        // A null result is logged as the word null instead of a blank line.
        if (res == null) { res = "null"; }

        logtext.text = logtext.text + "\n" + res;
    }

    public void FacebookPostToWall()
    {
        // Posts a fixed test message only when signed in; otherwise it opens sign-in. A false
        // return from the post is written to the console.
        if (bfgRave.isAuthenticated())
        {
            var post = "this is a test post!";

            if (!FacebookPlugin.postMessageToWall(post))
            {
                Debug.Log("FacebookPostToWall Invalid. Not authenticated via Facebook.");
            }
        }
        else
        {
            bfgRave.presentSignIn();
        }
    }

    public void RaveSignIn()
    {
        // Opens the profile when signed in, otherwise the sign-in screen.
        if (bfgRave.isAuthenticated())
        {
            bfgRave.presentProfile();
        }
        else
        {
            bfgRave.presentSignIn();
        }
    }

    public void BfgCurrentUser()
    {
        var res = bfgPurchaseAndroid.getCurrentUser();
        if (res == null) { res = "null"; }

        logtext.text = logtext.text + "\n" + res;
    }

    public void BfgProductInformation()
    {
        var res = bfgPurchaseAndroid.productInformation();
        if (res == null)
        {
            logtext.text = logtext.text + "\n" + "null";
        }
        else
        {
            logtext.text = logtext.text + "\n" + res.ToString();
        }
    }

    public void BfgRegisterReceivers()
    {
        // Each notification name maps to a handler that appends that same name to the log; the
        // handlers ignore their string argument.
        NotificationCenter.Instance.AddObserver(OnPurchaseStartedNotif, "NOTIFICATION_PURCHASE_STARTED");
        NotificationCenter.Instance.AddObserver(OnPurchaseAskUserNotif, "NOTIFICATION_PURCHASE_ASKUSER");
        NotificationCenter.Instance.AddObserver(OnBillingInitSucceededNotif, "NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED");
        NotificationCenter.Instance.AddObserver(OnBillingInitFailedNotif, "NOTIFICATION_BILLING_INITIALIZE_FAILED");
        NotificationCenter.Instance.AddObserver(OnPurchaseNotAllowedNotif, "NOTIFICATION_PURCHASE_NOTALLOWED");
        NotificationCenter.Instance.AddObserver(OnPurchaseSucceededNotif, "NOTIFICATION_PURCHASE_SUCCEEDED");
        NotificationCenter.Instance.AddObserver(OnPurchaseFailedNotif, "NOTIFICATION_PURCHASE_FAILED");
    }

    public void OnPurchaseStartedNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_PURCHASE_STARTED";
    }

    public void OnPurchaseAskUserNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_PURCHASE_ASKUSER";
    }

    public void OnBillingInitSucceededNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_BILLING_INITIALIZE_SUCCEEDED";
    }

    public void OnBillingInitFailedNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_BILLING_INITIALIZE_FAILED";
    }

    public void OnPurchaseNotAllowedNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_PURCHASE_NOTALLOWED";
    }

    public void OnPurchaseSucceededNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_PURCHASE_SUCCEEDED";
    }

    public void OnPurchaseFailedNotif(string arg)
    {
        logtext.text = logtext.text + "\n" + "NOTIFICATION_PURCHASE_FAILED";
    }

    public void ClearText()
    {
        // Empties the log that the service buttons and notification handlers append to.
        logtext.text = string.Empty;
    }

    public void ModifyProgression() {
        // Builds a mod profile that sets minPrestigeFloor to 0, leaves the global and progression
        // configs as empty JSON objects and sets the CritDmg item's baseCost to 15. It is applied
        // through mods.Modify; UnmodifyProgression calls mods.Unmodify.
        var profile = new PlayerMods.Profile() {
            prestigeConfigStr = "{\"minPrestigeFloor\": 0}",
            globalConfigStr = "{}",
            progressionConfigStr = "{}"
        };
        profile.prestigeItemInfos["CritDmg"] = "{\"baseCost\": 15}";
        PlayerData.Instance.mods.Modify(profile);
    }

    public void UnmodifyProgression() {
        PlayerData.Instance.mods.Unmodify();
    }

    public void GoFast() {
        Game.UIMgr.CloseAll();
        // Game time now runs at eight times real time until something else sets timeScale.
        Time.timeScale = 8;
    }

    public void EnableLogout() {
        PlayerData.Instance.UnlockFeature(PlayerFeature.AuthPrompt);
    }

    public void SceneReload() {
        // Loads the scene named Reloader through the scene manager.
        Game.SceneMgr.Instance.Load("Reloader");
    }

    void FillSaveList() {
        if (savesRoot == null)
            return;
        
        if (savePrefab == null)
            return;
        
        // Clears earlier slot rows and hides the template so that only the generated rows show.
        Game.Util.DestroyAllChildrenClones(savesRoot);
        savePrefab.gameObject.SetActive(false);

        for (int i = 0; i < savesCount; ++i)
        {
            UICheatSave saveBtn = Instantiate(savePrefab);
            // Fill runs before the row is shown, so the row's per-frame Update reads the right
            // slot from its first frame. The first row handles slot 0 and the last handles slot 9.
            saveBtn.Fill(i);
            saveBtn.transform.SetParent(savesRoot.transform, false);
            saveBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// UICheatSave.Load raises this event after loading a slot, and the panel closes in response.
    /// </summary>
    void OnPlayerDataReloaded() {
        Game.UIMgr.Close(uiName);
    }
}
