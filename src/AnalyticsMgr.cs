/*
 * Turns gameplay events, purchase notifications and session start and end into analytics events
 * sent through bfgGameReporting.logCustomEventSerialized. Initialize creates one persistent host
 * object. Awake registers the purchase notification observers, OnEnable subscribes the handlers to
 * EventBus and logs a session start, and OnDisable unsubscribes them and logs a session end. Each
 * handler clears the shared details dictionary, fills it through the Add helpers, and passes it to
 * LogEvent, which serializes it to JSON at once. Because details, relics and inventory are reused,
 * a handler must finish one LogEvent before the dictionary is cleared for the next event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class AnalyticsMgr : MonoBehaviour
{
  /// <summary>
  /// Assigned only by Initialize, so Instance returns null until Initialize has run.
  /// </summary>
  private static AnalyticsMgr instance = null;
  /// <summary>
  /// Scratch payload shared by every handler. Each report clears it and rebuilds it, and LogEvent
  /// serializes it before the next clear, so no state is carried from one event to the next.
  /// </summary>
  private Dictionary<object, object> details = new Dictionary<object, object>();
  /// <summary>
  /// Reused by GetRelics, which clears and refills it on every call. The same object is placed
  /// under "relics" in details, so its contents are only valid until the next report.
  /// </summary>
  private Dictionary<object, object> relics = new Dictionary<object, object>();
  /// <summary>
  /// Set anew by GetBalances and both GetCollectOrSpend overloads, so the balances, collect and
  /// spend of one event are each their own dictionary.
  /// </summary>
  private Dictionary<object, object> inventory = new Dictionary<object, object>();

  public static AnalyticsMgr Instance
  {
    get
    {
      return AnalyticsMgr.instance;
    }
  }

  /// <summary>
  /// Each call makes a new GameObject and component and repoints instance. An earlier host is not
  /// removed, so it stays alive and keeps its own subscriptions. Call it once.
  /// </summary>
  public static void Initialize()
  {
    GameObject gameObject = new GameObject("[AnalyticsMgr]");
    // Keeps the host alive across scene loads, so the session end is logged only when the object
    // itself is disabled or destroyed.
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
    // Unity runs Awake and OnEnable inside AddComponent on an active object. Observers are
    // therefore registered and the session start is logged before instance is assigned. No handler
    // reads Instance, so this order is harmless.
    AnalyticsMgr.instance = gameObject.AddComponent<AnalyticsMgr>();
  }

  /// <summary>
  /// Adds one subscription per handler on each call, so calling it twice without StopListening
  /// makes every event report twice. If EventBus.Instance is null, nothing is subscribed, and the
  /// call is not retried later.
  /// </summary>
  public void StartListening()
  {
    EventBus instance = EventBus.Instance;
    if (instance == null)
      return;
    instance.OnBossDestroyed += new EventList.BossDestroyed(this.OnBossDestroyed);
    instance.OnLevelCompleted += new EventList.LevelCompleted(this.OnLevelCompleted);
    instance.OnConsumableUsed += new EventList.ConsumableUsed(this.OnConsumableUsed);
    instance.OnCaptainsLogWatchAd += new EventList.CaptainsLogWatchAd(this.OnCaptainsLogWatchAd);
    instance.OnCaptainsLogDeclineWatchAd += new EventList.CaptainsLogDeclineWatchAd(this.OnCaptainsLogDeclineWatchAd);
    instance.OnMermandoWatchAd += new EventList.MermandoWatchAd(this.OnMermandoWatchAd);
    instance.OnMermandoDeclineWatchAd += new EventList.MermandoDeclineWatchAd(this.OnMermandoDeclineWatchAd);
    instance.OnChestWatchAd += new EventList.ChestWatchAd(this.OnChestWatchAd);
    instance.OnStoreWatchAd += new EventList.StoreWatchAd(this.OnStoreWatchAd);
    instance.OnCurrencyGiven += new EventList.CurrencyGiven(this.OnCurrencyGiven);
    instance.OnCurrencySpent += new EventList.CurrencySpent(this.OnCurrencySpent);
    instance.OnSkillRuneEquipped += new EventList.SkillRuneEquipped(this.OnSkillRuneEquipped);
    instance.OnChestPickup += new EventList.ChestPickup(this.OnChestPickup);
    instance.OnChestOpen += new EventList.ChestOpen(this.OnChestOpen);
    instance.OnStashChestRemoved += new EventList.StashChestRemoved(this.OnStashChestRemoved);
    instance.OnStashChestDiscarded += new EventList.StashChestDiscarded(this.OnStashChestDiscarded);
    instance.OnConsumableAddedToInventory += new EventList.ConsumableAddedToInventory(this.OnConsumableAddedToInventory);
    instance.OnStashChestForceFinish += new EventList.StashChestForceFinish(this.OnStashChestForceFinish);
    instance.OnStashChestOpen += new EventList.StashChestOpen(this.OnStashChestOpen);
    instance.OnCastawayRescued += new EventList.CastawayRescued(this.OnCastawayRescued);
    instance.OnPlayerRevived += new EventList.PlayerRevived(this.OnPlayerRevived);
    instance.OnPartIdentify += new EventList.PartIdentify(this.OnPartIdentify);
    instance.OnPartEquip += new EventList.PartEquip(this.OnPartEquip);
    instance.OnStashChestStartOpen += new EventList.StashChestStartOpen(this.OnStashChestStartOpen);
    instance.OnBossSummoned += new EventList.BossSummoned(this.OnBossSummoned);
    instance.OnGameplayStarted += new EventList.GameplayStarted(this.OnGameplayStarted);
    instance.OnPlayerDefeated += new EventList.PlayerDefeated(this.OnPlayerDefeated);
    instance.OnPlayerLevelUp += new EventList.PlayerLevelUp(this.OnPlayerLevelUp);
    instance.OnPrestigeTriggered += new EventList.PrestigeTriggered(this.OnPrestigeTriggered);
    instance.OnPlayerQuestCompleted += new EventList.PlayerQuestCompleted(this.OnPlayerQuestCompleted);
    instance.OnStashSlotUnlocked += new EventList.StashSlotUnlocked(this.OnStashSlotUnlocked);
  }

  /// <summary>
  /// Delegates compare equal by target and method, so the new delegate instances here remove the
  /// ones StartListening added. If the bus is null, nothing is removed.
  /// </summary>
  public void StopListening()
  {
    EventBus instance = EventBus.Instance;
    if (instance == null)
      return;
    instance.OnBossDestroyed -= new EventList.BossDestroyed(this.OnBossDestroyed);
    instance.OnLevelCompleted -= new EventList.LevelCompleted(this.OnLevelCompleted);
    instance.OnConsumableUsed -= new EventList.ConsumableUsed(this.OnConsumableUsed);
    instance.OnCaptainsLogWatchAd -= new EventList.CaptainsLogWatchAd(this.OnCaptainsLogWatchAd);
    instance.OnCaptainsLogDeclineWatchAd -= new EventList.CaptainsLogDeclineWatchAd(this.OnCaptainsLogDeclineWatchAd);
    instance.OnMermandoWatchAd -= new EventList.MermandoWatchAd(this.OnMermandoWatchAd);
    instance.OnMermandoDeclineWatchAd -= new EventList.MermandoDeclineWatchAd(this.OnMermandoDeclineWatchAd);
    instance.OnChestWatchAd -= new EventList.ChestWatchAd(this.OnChestWatchAd);
    instance.OnStoreWatchAd -= new EventList.StoreWatchAd(this.OnStoreWatchAd);
    instance.OnCurrencyGiven -= new EventList.CurrencyGiven(this.OnCurrencyGiven);
    instance.OnCurrencySpent -= new EventList.CurrencySpent(this.OnCurrencySpent);
    instance.OnSkillRuneEquipped -= new EventList.SkillRuneEquipped(this.OnSkillRuneEquipped);
    instance.OnChestPickup -= new EventList.ChestPickup(this.OnChestPickup);
    instance.OnChestOpen -= new EventList.ChestOpen(this.OnChestOpen);
    instance.OnStashChestRemoved -= new EventList.StashChestRemoved(this.OnStashChestRemoved);
    instance.OnStashChestDiscarded -= new EventList.StashChestDiscarded(this.OnStashChestDiscarded);
    instance.OnConsumableAddedToInventory -= new EventList.ConsumableAddedToInventory(this.OnConsumableAddedToInventory);
    instance.OnStashChestForceFinish -= new EventList.StashChestForceFinish(this.OnStashChestForceFinish);
    instance.OnStashChestOpen -= new EventList.StashChestOpen(this.OnStashChestOpen);
    instance.OnCastawayRescued -= new EventList.CastawayRescued(this.OnCastawayRescued);
    instance.OnPlayerRevived -= new EventList.PlayerRevived(this.OnPlayerRevived);
    instance.OnPartIdentify -= new EventList.PartIdentify(this.OnPartIdentify);
    instance.OnPartEquip -= new EventList.PartEquip(this.OnPartEquip);
    instance.OnStashChestStartOpen -= new EventList.StashChestStartOpen(this.OnStashChestStartOpen);
    instance.OnBossSummoned -= new EventList.BossSummoned(this.OnBossSummoned);
    instance.OnGameplayStarted -= new EventList.GameplayStarted(this.OnGameplayStarted);
    instance.OnPlayerDefeated -= new EventList.PlayerDefeated(this.OnPlayerDefeated);
    instance.OnPlayerLevelUp -= new EventList.PlayerLevelUp(this.OnPlayerLevelUp);
    instance.OnPrestigeTriggered -= new EventList.PrestigeTriggered(this.OnPrestigeTriggered);
    instance.OnPlayerQuestCompleted -= new EventList.PlayerQuestCompleted(this.OnPlayerQuestCompleted);
    instance.OnStashSlotUnlocked -= new EventList.StashSlotUnlocked(this.OnStashSlotUnlocked);
  }

  /// <summary>
  /// Only the coin amount becomes the event value, and nothing is logged when it is zero or
  /// negative. The collect subtree still lists every currency in the price. For example, 150 coins
  /// and 5 gems give one "collect"/"coin" event with value 150 and a collect subtree holding both
  /// gold 150 and gems 5.
  /// </summary>
  public void ReportCoinGiven(Price price)
  {
    int amount = price.GetAmount(CcyType.Coins);
    if (amount <= 0)
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details, collectPrice: price);
    this.AddFlags(this.details);
    // A null item id means only is_iap = 0 is written and no "item" key appears.
    this.AddTransaction(this.details, null, false);
    this.LogEvent("collect", amount, "economy", "coin", this.GetLocation(), this.details);
  }

  /// <summary>
  /// Arguments go out in a fixed order: event name, numeric value, a second value that is always 0,
  /// three string details, then the JSON of additionalDetails. The int values used by callers widen
  /// to long here. Serialization happens during this call, which is why callers may clear details
  /// right afterwards.
  /// </summary>
  private void LogEvent(string name, long value, string details1, string details2, string details3, Dictionary<object, object> additionalDetails)
  {
    bfgGameReporting.logCustomEventSerialized(name, value, 0L, details1, details2, details3, Torrobex.Game.Json.Serialize(additionalDetails));
  }

  /// <summary>
  /// Registers the three purchase notification handlers. If NotificationCenter.Instance is null, no
  /// IAP events are ever logged. OnDisable does not remove these observers.
  /// </summary>
  private void Awake()
  {
    NotificationCenter instance = NotificationCenter.Instance;
    if (instance == null)
      return;
    instance.AddObserver(new NotificationHandler(this.OnAskUserNotification), "NOTIFICATION_PURCHASE_ASKUSER");
    instance.AddObserver(new NotificationHandler(this.OnPurchaseSucceededNotification), "NOTIFICATION_PURCHASE_SUCCEEDED");
    instance.AddObserver(new NotificationHandler(this.OnPurchaseFailedNotification), "NOTIFICATION_PURCHASE_FAILED");
  }

  /// <summary>
  /// Subscribes first, then logs a session "start" with value 1. Unlike the session end, it passes
  /// no location string.
  /// </summary>
  private void OnEnable()
  {
    this.StartListening();
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("start", 1L, "session", null, null, this.details);
  }

  /// <summary>
  /// Unsubscribes before logging, so no game event can reach a handler after this point. The "end"
  /// event carries an empty second detail and the current location from GetLocation.
  /// </summary>
  private void OnDisable()
  {
    this.StopListening();
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("end", 1L, "session", string.Empty, this.GetLocation(), this.details);
  }

  private void OnStashSlotUnlocked(ChestStashSlot slot)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // The value is the price of the next slot as read when this event fires. If that price has no
    // amounts (every slot is open), FirstOrDefault returns null and the value is 0.
    Price nextSlotPrice = PlayerData.Instance.chests.GetNextSlotPrice();
    CcyAmount ccyAmount = nextSlotPrice.Amounts.FirstOrDefault();
    this.LogEvent("add", ccyAmount?.amount ?? 0, "economy", "stash", null, this.details);
  }

  /// <summary>
  /// Always logs the quest end with the quest id. When the quest data then reports every quest
  /// completed, details is rebuilt and a second "end" event with value 3 and no quest id follows.
  /// </summary>
  private void OnPlayerQuestCompleted(string questId)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("end", 1L, "progression", "quest", questId, this.details);
    if (!PlayerData.Instance.quests.AllCompleted)
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("end", 3L, "progression", "quest", null, this.details);
  }

  /// <summary>
  /// The value comes from the global PrestigeCount stat read at this moment, not from the level
  /// argument.
  /// </summary>
  private void OnPrestigeTriggered(int level)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("port", PlayerData.Instance.stats.GetStat(StatType.PrestigeCount, StatScope.Global), "progression", "prestige", null, this.details);
  }

  /// <summary>
  /// The value is the player's XP level as read after the level-up event fires.
  /// </summary>
  private void OnPlayerLevelUp()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("level_up", PlayerData.Instance.xp.level, "progression", "level", null, this.details);
  }

  /// <summary>
  /// Only this handler and the stage start, stage end and rune equip handlers add skills. Only this
  /// one adds closeness. The event name depends on whether the current level has a boss, and
  /// Level.current is read directly here.
  /// </summary>
  private void OnPlayerDefeated()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddSkills(this.details);
    this.AddCloseness(this.details);
    this.LogEvent(!Level.current.HasBoss() ? "stage_death" : "boss_death", 1L, "progression", "stage", null, this.details);
  }

  /// <summary>
  /// The skill loadout is captured at stage start so it can be compared with the one recorded at
  /// death or completion.
  /// </summary>
  private void OnGameplayStarted()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddSkills(this.details);
    this.LogEvent("start", 1L, "progression", "stage", null, this.details);
  }

  /// <summary>
  /// Reported as a stage "start" like OnGameplayStarted, and told apart from it only by the third
  /// detail, "boss".
  /// </summary>
  private void OnBossSummoned()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("start", 1L, "progression", "stage", "boss", this.details);
  }

  private void OnPartEquip(PartInstance part)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    string partLabel = null;
    // Only Armor and Attack (the cannons) have their own labels. Every other part type is reported as "sail".
    switch (part.Info.type)
    {
      case PartType.Armor:
        partLabel = "hull";
        break;
      case PartType.Attack:
        partLabel = "cannon";
        break;
      default:
        partLabel = "sail";
        break;
    }
    // The third detail is the part's config id. The category comes from the switch above.
    this.LogEvent("enable", 1L, "loadout", partLabel, part.Info.id, this.details);
  }

  private void OnPartIdentify()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // Carries no part detail; only the shared payload distinguishes one identify event from
    // another.
    this.LogEvent("identify", 1L, "loadout", null, null, this.details);
  }

  private void OnPlayerRevived()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // A revive is reported under the economy category as "repair" with value 1. The shared payload
    // is the only extra detail.
    this.LogEvent("repair", 1L, "economy", null, null, this.details);
  }

  private void OnCastawayRescued(CrewRescueObject crewObject)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // The rescued crew object is not used; every rescue logs the same "loot"/"castaway" event.
    this.LogEvent("loot", 1L, "economy", "castaway", null, this.details);
  }

  private void OnStashChestStartOpen(PlayerChest playerChest)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // Chest events in the stash use the tier's analyticsId as their second detail, so chests of
    // the same tier are not told apart.
    this.LogEvent("queue", 1L, "economy", playerChest.TierInfo.analyticsId, null, this.details);
  }

  private void OnStashChestOpen(PlayerChest playerChest, ChestFlow chestFlow)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    // The ChestFlow argument is not included in the event.
    this.LogEvent("open", 1L, "economy", playerChest.TierInfo.analyticsId, null, this.details);
  }

  /// <summary>
  /// The spend subtree lists every currency in OpenPrice, but the event value is only its gem
  /// amount. An open price with no gems logs value 0.
  /// </summary>
  private void OnStashChestForceFinish(PlayerChest playerChest)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details, spendPrice: playerChest.OpenPrice);
    this.AddFlags(this.details);
    int amount = playerChest.OpenPrice.GetAmount(CcyType.Gems);
    this.LogEvent("fast_open", amount, "economy", playerChest.TierInfo.analyticsId, null, this.details);
  }

  /// <summary>
  /// The slot argument is ignored, and the tier reported is that of the removed chest.
  /// </summary>
  private void OnStashChestRemoved(ChestStashSlot slot, PlayerChest chest)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("replace", 1L, "economy", chest.TierInfo.analyticsId, null, this.details);
  }

  /// <summary>
  /// An in-game chest has no PlayerChest, so its tier comes from the preset instead.
  /// </summary>
  private void OnStashChestDiscarded(IngameChestObject chestObj)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("discard", 1L, "economy", chestObj.Preset.Tier.analyticsId, null, this.details);
  }

  /// <summary>
  /// Chests flagged autoCollect are skipped, so only chests the player picks up themselves log
  /// "loot".
  /// </summary>
  private void OnChestPickup(IngameChestObject chestObj)
  {
    if (chestObj.autoCollect)
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("loot", 1L, "economy", chestObj.Preset.Tier.analyticsId, null, this.details);
  }

  /// <summary>
  /// Chests whose LockType is None are not reported. For the rest, the value is the coin amount of
  /// a reward made here by calling GenerateChest and GenerateReward on the preset at report time.
  /// </summary>
  private void OnChestOpen(IngameChestObject chestObj)
  {
    if (chestObj.Preset.LockType == IngameChest.LockType.None)
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("loot", chestObj.Preset.GenerateChest().GenerateReward().currency.GetAmount(CcyType.Coins), "economy", "crate", null, this.details);
  }

  /// <summary>
  /// The slot, line and skill arguments are not used directly; AddSkills records the whole loadout
  /// as it stands after the change.
  /// </summary>
  private void OnSkillRuneEquipped(int slotNum, string lineId, int skillNum)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddSkills(this.details);
    this.LogEvent("enable", 1L, "loadout", null, null, this.details);
  }

  /// <summary>
  /// Any price containing coins is skipped entirely, including its other currencies. Such amounts
  /// reach analytics only through ReportCoinGiven. A price of 0 coins and 10 gems logs one
  /// "collect"/"gem" event with value 10.
  /// </summary>
  private void OnCurrencyGiven(Price price, Vector3 position, StoreItemInfo itemInfo)
  {
    if (price.GetAmount(CcyType.Coins) > 0)
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details, collectPrice: price);
    this.AddFlags(this.details);
    // "item" is the store item id when one is given. is_iap is 1 only when the item's cost is real
    // money.
    this.AddTransaction(this.details, itemInfo != null ? itemInfo.id : null, itemInfo != null && itemInfo.cost == StoreItemInfo.Cost.RealMoney);
    List<CcyAmount> amounts = price.Amounts;
    int count = amounts.Count;
    // One event per nonzero amount, all sharing the same details. A currency type outside the
    // three cases below is logged with a null label.
    for (int index = 0; index < count; ++index)
    {
      CcyAmount ccyAmount = amounts[index];
      if (ccyAmount.amount != 0)
      {
        string currencyLabel = null;
        switch (ccyAmount.type)
        {
          case CcyType.Coins:
            currencyLabel = "coin";
            break;
          case CcyType.Gems:
            currencyLabel = "gem";
            break;
          case CcyType.Crowns:
            currencyLabel = "medal";
            break;
        }
        this.LogEvent("collect", ccyAmount.amount, "economy", currencyLabel, this.GetLocation(), this.details);
      }
    }
  }

  /// <summary>
  /// Unlike OnCurrencyGiven, coins are not filtered out. A price of 100 coins and 5 gems logs two
  /// "spend" events, "coin" 100 then "gem" 5, each carrying a spend subtree with both amounts.
  /// </summary>
  private void OnCurrencySpent(Price price)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details, spendPrice: price);
    this.AddFlags(this.details);
    this.AddTransaction(this.details, null, false);
    List<CcyAmount> amounts = price.Amounts;
    int count = amounts.Count;
    // Each event reuses details unchanged, which is safe because LogEvent has already serialized
    // the previous one.
    for (int index = 0; index < count; ++index)
    {
      CcyAmount ccyAmount = amounts[index];
      if (ccyAmount.amount != 0)
      {
        string currencyLabel = null;
        switch (ccyAmount.type)
        {
          case CcyType.Coins:
            currencyLabel = "coin";
            break;
          case CcyType.Gems:
            currencyLabel = "gem";
            break;
          case CcyType.Crowns:
            currencyLabel = "medal";
            break;
        }
        this.LogEvent("spend", ccyAmount.amount, "economy", currencyLabel, this.GetLocation(), this.details);
      }
    }
  }

  /// <summary>
  /// Always logs "boss_kill". For game levels that AnalyticsConfig marks reportable, details is cut
  /// down to the standard fields, and an "ftue" start is logged with a label built from the level,
  /// e.g. level 3 gives "boss_3_win". AddFTUE is not called here, so lastAnalyticsReport stays
  /// unchanged.
  /// </summary>
  private void OnBossDestroyed(BaseEnemy boss)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.LogEvent("boss_kill", 1L, "progression", "stage", null, this.details);
    int currentGameLevel = PlayerData.Instance.GetCurrentGameLevel();
    if (!AnalyticsConfig.Instance.IsBossReportable(currentGameLevel))
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    this.LogEvent("start", 1L, "ftue", string.Empty, string.Format("boss_{0}_win", currentGameLevel), this.details);
  }

  /// <summary>
  /// The coins looted in this level are reported first through ReportCoinGiven, which is skipped
  /// when the stat is zero. That call fills and logs details itself, so it must finish before
  /// details is rebuilt below for the stage "end".
  /// </summary>
  private void OnLevelCompleted()
  {
    Price price = new Price();
    price.Add(CcyType.Coins, PlayerData.Instance.stats.GetStat(StatType.LootGold, StatScope.Level));
    this.ReportCoinGiven(price);
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddUserStats(this.details);
    this.AddLocation(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddSkills(this.details);
    this.LogEvent("end", 1L, "progression", "stage", null, this.details);
    // The same reportable-level check as for bosses. Level 5 gives the label "stage_5_win".
    int currentGameLevel = PlayerData.Instance.GetCurrentGameLevel();
    if (!AnalyticsConfig.Instance.IsBossReportable(currentGameLevel))
      return;
    this.details.Clear();
    this.AddStandard(this.details);
    // AddFTUE also moves PlayerData.lastAnalyticsReport to now, so the "seconds" of the next FTUE
    // report is measured from this one.
    this.AddFTUE(this.details);
    this.LogEvent("start", 1L, "ftue", string.Empty, string.Format("stage_{0}_win", currentGameLevel), this.details);
  }

  /// <summary>
  /// The spend subtree records one unit of the consumable under its analyticsId, and that id also
  /// becomes the transaction item.
  /// </summary>
  private void OnConsumableUsed(PlayerConsumable consumable)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details, spentConsumable: consumable.Info);
    this.AddTransaction(this.details, consumable.Info.analyticsId, false);
    this.AddFlags(this.details);
    this.LogEvent("spend", 1L, "economy", "boost", this.GetLocation(), this.details);
  }

  /// <summary>
  /// Mirrors OnConsumableUsed, but the single unit goes into the collect subtree instead of spend.
  /// </summary>
  private void OnConsumableAddedToInventory(PlayerConsumable consumable)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details, collectConsumable: consumable.Info);
    this.AddFlags(this.details);
    this.AddTransaction(this.details, consumable.Info.analyticsId, false);
    this.LogEvent("collect", 1L, "economy", "boost", this.GetLocation(), this.details);
  }

  private void OnChestWatchAd(PlayerChest chest)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    // Chest ad watches use the chest tier as their label; the other ad handlers below use fixed
    // labels.
    this.LogEvent("watch", 1L, "economy", chest.TierInfo.analyticsId, this.GetLocation(), this.details);
  }

  private void OnMermandoDeclineWatchAd()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    this.LogEvent("decline", 1L, "economy", "merman_ad", this.GetLocation(), this.details);
  }

  private void OnMermandoWatchAd()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    this.LogEvent("watch", 1L, "economy", "merman_ad", this.GetLocation(), this.details);
  }

  private void OnCaptainsLogDeclineWatchAd()
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    this.LogEvent("decline", 1L, "economy", "captain_ad", this.GetLocation(), this.details);
  }

  private void OnCaptainsLogWatchAd(Price price)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    // The value is the coin amount of the offered price, 0 if it has none. The other ad handlers
    // log a value of 1.
    int amount = price.GetAmount(CcyType.Coins);
    this.LogEvent("watch", amount, "economy", "captain_ad", this.GetLocation(), this.details);
  }

  private void OnStoreWatchAd(StoreItemInfo info)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddTransaction(this.details, null, false);
    this.AddFlags(this.details);
    // The StoreItemInfo argument is not included, so every store ad logs the same label.
    this.LogEvent("watch", 1L, "economy", "store_ad", this.GetLocation(), this.details);
  }

  /// <summary>
  /// The three purchase handlers ignore the notification string. They read the product from
  /// PurchaseMgr.CurrentProductID when the notification arrives and always mark is_iap as 1.
  /// </summary>
  private void OnAskUserNotification(string notification)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddTransaction(this.details, PurchaseMgr.CurrentProductID, true);
    this.LogEvent("start", 1L, "iap", null, null, this.details);
  }

  private void OnPurchaseSucceededNotification(string notification)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddTransaction(this.details, PurchaseMgr.CurrentProductID, true);
    // Success and failure share the "end" name and differ only in the last detail string.
    this.LogEvent("end", 1L, "iap", string.Empty, "success", this.details);
  }

  private void OnPurchaseFailedNotification(string notification)
  {
    this.details.Clear();
    this.AddStandard(this.details);
    this.AddLocation(this.details);
    this.AddUserStats(this.details);
    this.AddInventory(this.details);
    this.AddFlags(this.details);
    this.AddTransaction(this.details, PurchaseMgr.CurrentProductID, true);
    this.LogEvent("end", 1L, "iap", string.Empty, "fail", this.details);
  }

  /// <summary>
  /// A null or empty top UI location is reported as "inlevel".
  /// </summary>
  private string GetLocation()
  {
    string topLocation = Torrobex.Game.UIMgr.GetTopLocation();
    return !string.IsNullOrEmpty(topLocation) ? topLocation : "inlevel";
  }

  /// <summary>
  /// Maps each prestige item's analyticsId to its level. Items sharing an id overwrite one another,
  /// so the last one wins. It returns the shared relics dictionary, not a copy.
  /// </summary>
  private Dictionary<object, object> GetRelics()
  {
    this.relics.Clear();
    foreach (PrestigeItem prestigeItem in PlayerData.Instance.prestiges.items)
      this.relics[prestigeItem.Info.analyticsId] = prestigeItem.level;
    return this.relics;
  }

  /// <summary>
  /// The three balance groups hold the current wallet amounts. "boost" counts, for each consumable
  /// config that has an analyticsId, how many inventory entries use that info. A config with an
  /// empty id is left out, and each count is a full scan of the inventory.
  /// </summary>
  private Dictionary<object, object> GetBalances()
  {
    this.inventory = new Dictionary<object, object>();
    PlayerData playerData = PlayerData.Instance;
    this.inventory["soft"] = new Dictionary<object, object>()
    {
      {
        "gold",
        playerData.currency.GetAmount(CcyType.Coins)
      }
    };
    this.inventory["premium"] = new Dictionary<object, object>()
    {
      {
        "gems",
        playerData.currency.GetAmount(CcyType.Gems)
      }
    };
    this.inventory["medal"] = new Dictionary<object, object>()
    {
      {
        "medallions",
        playerData.currency.GetAmount(CcyType.Crowns)
      }
    };
    Dictionary<object, object> boosts = new Dictionary<object, object>();
    foreach (ConsumableInfo info in ConsumablesConfig.GetInstance().infos)
    {
      if (!string.IsNullOrEmpty(info.analyticsId))
      {
        boosts[info.analyticsId] = playerData.consumables.inventory.Count(x => x.Info == info);
      }
    }
    this.inventory["boost"] = boosts;
    return this.inventory;
  }

  /// <summary>
  /// The boost subtree holds the analyticsId with a count of 1. An empty id yields an empty boost
  /// dictionary rather than no key.
  /// </summary>
  private Dictionary<object, object> GetCollectOrSpend(ConsumableInfo info)
  {
    this.inventory = new Dictionary<object, object>();
    Dictionary<object, object> boosts = new Dictionary<object, object>();
    if (!string.IsNullOrEmpty(info.analyticsId))
      boosts[info.analyticsId] = 1;
    this.inventory["boost"] = boosts;
    return this.inventory;
  }

  /// <summary>
  /// Walks the amounts from last to first, so when a currency appears twice the earlier entry wins.
  /// For example, [Coins 10, Coins 4] gives gold 10. Zero amounts are kept, and currencies other
  /// than the three cases are ignored.
  /// </summary>
  private Dictionary<object, object> GetCollectOrSpend(Price price)
  {
    this.inventory = new Dictionary<object, object>();
    List<CcyAmount> amounts = price.Amounts;
    for (int index = amounts.Count - 1; index >= 0; --index)
    {
      CcyAmount ccyAmount = amounts[index];
      switch (ccyAmount.type)
      {
        case CcyType.Coins:
          this.inventory["soft"] = new Dictionary<object, object>()
          {
            {
              "gold",
              ccyAmount.amount
            }
          };
          continue;
        case CcyType.Gems:
          this.inventory["premium"] = new Dictionary<object, object>()
          {
            {
              "gems",
              ccyAmount.amount
            }
          };
          continue;
        case CcyType.Crowns:
          this.inventory["medal"] = new Dictionary<object, object>()
          {
            {
              "medallions",
              ccyAmount.amount
            }
          };
          continue;
        default:
          continue;
      }
    }
    return this.inventory;
  }

  private void AddStandard(Dictionary<object, object> details)
  {
    // "server" carries the bundle version from VersionConfig.
    details["server"] = VersionConfig.Instance.bundleVersion;
  }

  /// <summary>
  /// "seconds" is the time since the previous FTUE report, and that timestamp is then moved to now.
  /// For example, a previous report at 10:00:00 and now at 10:02:30 give 150. The value is a
  /// double.
  /// </summary>
  private void AddFTUE(Dictionary<object, object> details)
  {
    DateTime now = Torrobex.Game.TimeMgr.Now;
    details["seconds"] = (now - PlayerData.Instance.lastAnalyticsReport).TotalSeconds;
    PlayerData.Instance.lastAnalyticsReport = now;
    details["source"] = string.Empty;
  }

  /// <summary>
  /// Writes nothing if PlayerData is missing. "stage" is the level reached in the adventure scope,
  /// and "lifetime_stage" is the global one. "class" appears only while a level is loaded.
  /// </summary>
  private void AddLocation(Dictionary<object, object> details)
  {
    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
      return;
    details["stage"] = playerData.stats.GetStat(StatType.LevelReached, StatScope.Adventure);
    details["lifetime_stage"] = playerData.stats.GetStat(StatType.LevelReached, StatScope.Global);
    if (Level.current == null)
      return;
    details["class"] = !Level.current.HasBoss() ? "main" : "boss";
  }

  /// <summary>
  /// Writes nothing if PlayerData is missing. "max_stage" reads the same global LevelReached stat
  /// as "lifetime_stage".
  /// </summary>
  private void AddUserStats(Dictionary<object, object> details)
  {
    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
      return;
    details["player_level"] = playerData.xp.level;
    details["prestige"] = playerData.stats.GetStat(StatType.PrestigeCount, StatScope.Global);
    details["max_stage"] = playerData.stats.GetStat(StatType.LevelReached, StatScope.Global);
    details["relics"] = this.GetRelics();
  }

  /// <summary>
  /// "balances" is always written. "collect" and "spend" appear only when their arguments are
  /// given. If both a consumable and a price are given for collect, the price overwrites. Each
  /// subtree is a new dictionary, because each helper replaces this.inventory.
  /// </summary>
  private void AddInventory(Dictionary<object, object> details, ConsumableInfo collectConsumable = null, ConsumableInfo spentConsumable = null, Price collectPrice = null, Price spendPrice = null)
  {
    details["balances"] = this.GetBalances();
    if (collectConsumable != null)
      details["collect"] = this.GetCollectOrSpend(collectConsumable);
    if (spentConsumable != null)
      details["spend"] = this.GetCollectOrSpend(spentConsumable);
    if (collectPrice != null)
      details["collect"] = this.GetCollectOrSpend(collectPrice);
    if (spendPrice == null)
      return;
    details["spend"] = this.GetCollectOrSpend(spendPrice);
  }

  private void AddFlags(Dictionary<object, object> details)
  {
    // Each flag is 1 while a consumable of the configured kind is active and 0 otherwise.
    // PlayerData.Instance is used here without a null check.
    details["log_ad_buff"] = !PlayerData.Instance.consumables.HasActiveOfInfo(AnalyticsConfig.Instance.OfflineGoldConsumable) ? 0 : 1;
    details["merman_ad_buff"] = !PlayerData.Instance.consumables.HasActiveOfInfo(AnalyticsConfig.Instance.MermanGoldConsumable) ? 0 : 1;
  }

  private void AddTransaction(Dictionary<object, object> details, string itemId, bool isIAP)
  {
    // An empty or null item id leaves out the "item" key. is_iap is always written.
    if (!string.IsNullOrEmpty(itemId))
      details["item"] = itemId;
    details["is_iap"] = !isIAP ? 0 : 1;
  }

  /// <summary>
  /// Returns with no keys when there are no player skills. A slot is written only when its skill
  /// and its Info exist. slotsCount from SkillLinesConfig must not exceed the four keys, or
  /// slotKeys[index] throws.
  /// </summary>
  private void AddSkills(Dictionary<object, object> details)
  {
    PlayerSkills skills = PlayerData.Instance.skills;
    if (skills == null)
      return;
    string[] slotKeys = new string[4]
    {
      "first_skill",
      "second_skill",
      "third_skill",
      "fourth_skill"
    };
    int slotsCount = SkillLinesConfig.GetInstance().slotsCount;
    for (int index = 0; index < slotsCount; ++index)
    {
      string key = slotKeys[index];
      if (index < skills.skills.Count)
      {
        PlayerSkill skill = skills.skills[index];
        if (skill != null && skill.Info != null)
          details[key] = skill.Info.id;
      }
    }
  }

  /// <summary>
  /// Does nothing outside a level. "kills" is the goal progress capped at 1. "boss" is added only
  /// for boss levels with a spawned boss: if HPPercent returns 0.25, boss is 0.75.
  /// </summary>
  private void AddCloseness(Dictionary<object, object> details)
  {
    if (Level.current == null)
      return;
    details["kills"] = Mathf.Min(Level.current.GetGoalProgress(), 1f);
    if (!Level.current.HasBoss() || Level.current.LastSpawnedBoss == null)
      return;
    details["boss"] = 1f - Level.current.LastSpawnedBoss.Actor.Health.HPPercent();
  }
}
