/*
 * Declares the delegate signatures for game events, from spawning and combat to chests, the store,
 * live settings and feature locks. It holds no state and no methods. The other systems in this
 * program subscribe handlers on the event bus whose parameter lists match these signatures. For
 * example, ActorDied matches OnActorDied in the loot, multikill and stats systems. Changing a
 * signature here means changing every matching handler and every call that raises the event.
 */
using Torrobex.Game;
using Torrobex;
using UnityEngine;

/// <summary>
/// Only nested delegate types, named as EventList.Name; there are no instances, fields or methods
/// to call.
/// </summary>
public class EventList
{
  #region Game callbacks
  public delegate void Pause();
  public delegate void Resume();

  /// <summary>
  /// Each spawn signature in this group takes just the SpawnPoint it fires for.
  /// </summary>
  public delegate void SpawnEnemy(SpawnPoint point);
  public delegate void SpawnScenery(SpawnPoint point);
  public delegate void SpawnPassenger(SpawnPoint point);
  public delegate void SpawnMerman(SpawnPoint point);
  public delegate void SpawnPointTriggered(SpawnPoint point);
  public delegate void SpawnPointUnTriggered(SpawnPoint point);
  public delegate void SpawnBoss(SpawnPoint point);
  public delegate void SpawnChest(SpawnPoint point);
  /// <summary>
  /// Unlike SpawnChest, this form takes a world position and a preset directly instead of a
  /// SpawnPoint.
  /// </summary>
  public delegate void SpawnChest2(Vector3 position, ChestSpawnPreset preset);
  /// <summary>
  /// LootSystem raises this with the dead actor's LootPreset, its transform position and its
  /// riggedReward, in this order.
  /// </summary>
  public delegate void SpawnLoot(ChestSpawnPreset preset, Vector3 position, Reward riggedReward);
  public delegate void SpawnCrew(CrewInfo crewInfo);

  /// <summary>
  /// The amount is an int and comes with the world position it was gained at.
  /// </summary>
  public delegate void PlayerXpGained(int amount, Vector3 position);
  public delegate void PlayerLevelUp();

  public delegate void SkillExecutionMoment(Actor source, Actor target, IngameSkill skill);
  public delegate void Miss(Actor from, Actor to, IngameSkill skill);
  /// <summary>
  /// finalDamage is a float; PlayerStatsSystem.DamageDealt matches this signature and truncates the
  /// value to int before recording it.
  /// </summary>
  public delegate void DamageDealt(Actor from, Actor to, IngameSkill skill, float finalDamage, bool critical, Volley volley);
  public delegate void CriticalRolled(Actor from, Actor to, IngameSkill skill, float finalDamage);

  public delegate void SplashExplosion(Actor source, Vector3 position, IngameSkill skill, Actor directHitTarget, SplashOverrides overrides);

  public delegate void PlayerNewContact(BaseEnemy enemy);
  public delegate void PlayerNoContacts();

  public delegate void EnemySpawned(BaseEnemy enemy);
  public delegate void EnemyDestroyed(BaseEnemy enemy);
  public delegate void SupportSpawned(BaseSupport support);
  public delegate void SupportDestroyed(BaseSupport support);
  /// <summary>
  /// The forced flag lets listeners tell forced deaths apart. LootSystem and PlayerStatsSystem
  /// ignore forced deaths, but MultikillSystem counts them whenever the killer is the player.
  /// </summary>
  public delegate void ActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced);
  public delegate void ActorNoTargets(Actor actor);

  public delegate void PlayerSkillUsed(IngameSkill skill);

  public delegate void BuffPerkActivated(Actor from, Actor to, IngameSkill skill, Perk perk);

  /// <summary>
  /// Boss summoning and intro signals; only StartBossIntro, BossSpawned and BossDestroyed carry the
  /// boss itself.
  /// </summary>
  public delegate void BossSummoned();
  public delegate void StartBossIntro(BaseEnemy boss);
  public delegate void BossIntroCameraReady();
  public delegate void BossIntroUIDone();
  public delegate void BossIntroCompleted();
  public delegate void BossAvailable();
  public delegate void BossSpawned(BaseEnemy boss);
  public delegate void BossDestroyed(BaseEnemy boss);

  public delegate void TopPanelChanged(bool enabled);

  /// <summary>
  /// Signals tied to animation moments. LootSystem and PlayerDefeatSystem both listen to
  /// AnimEvtActorDieEnd, for bosses and for the player respectively.
  /// </summary>
  public delegate void AnimEvtShootCannons(Actor sourceActor);
  public delegate void AnimEvtStartJump(Actor sourceActor);
  public delegate void AnimEvtChestAppearEnded(IngameChestObject chestObj);
  public delegate void AnimEvtChestDone(IngameChestObject chestObj);
  public delegate void AnimEvtActorAppearStart(Actor sourceActor);
  public delegate void AnimEvtActorAppearEnd(Actor sourceActor);
  public delegate void AnimEvtMeleeDamage(Actor sourceActor);
  public delegate void AnimEvtMermandoStopSpin();
  public delegate void AnimEvtActorDieEnd(Actor sourceActor);
  public delegate void AnimEvtChestOpenStart(IngameChestObject chestObj);
  public delegate void AnimEvtChestOpenEnd(IngameChestObject chestObj);

  public delegate void SpawnLootEnded(IngameChestObject chestObject);
  public delegate void ChestPickup(IngameChestObject chestObj);
  public delegate void ChestDrop(ChestTierInfo tierInfo);
  public delegate void ChestTap(IngameChestObject chestObj);
  public delegate void LockedChestPickup(IngameChestObject chestObj);
  /// <summary>
  /// Also carries the Reward; PlayerStatsSystem reads its coin amount for auto-collected chests.
  /// </summary>
  public delegate void ChestOpenRewardsEnd(IngameChestObject chestObj, Reward reward);
  public delegate void MermanDestroy(MermanObject mermanObject);
  public delegate void CastawayRescued(CrewRescueObject crewObject);
  public delegate void CrewDestroy(CrewRescueObject crewObject);
  public delegate void ChestAddToStash(IngameChestObject chestObj);
  public delegate void ChestDestroy(IngameChestObject chestObj);
  public delegate void ChestOpen(IngameChestObject chestObj);

  /// <summary>
  /// Skills are addressed by a line id string plus an int skill number; rune equipping adds the
  /// slot number in front.
  /// </summary>
  public delegate void SkillUnlocked(string lineId, int skillNum);
  public delegate void SkillRuneEquipped(int slotNum, string lineId, int skillNum);

  public delegate void PartIdentify();
  public delegate void PartLevelUp(PartInstance part);
  public delegate void PartAdded(PartInstance part);
  public delegate void PartEquip(PartInstance part);

  public delegate void ConsumableAddedToInventory(PlayerConsumable consumable);
  public delegate void ConsumableUsed(PlayerConsumable consumable);
  public delegate void ConsumableEffectEnded(PlayerConsumable consumable);

  /// <summary>
  /// PlayerStatsSystem counts each StashChestOpen as an opened chest; the ChestFlow argument is
  /// passed along but not read there.
  /// </summary>
  public delegate void StashChestOpen(PlayerChest playerChest, ChestFlow chestFlow);
  public delegate void StashChestOpenDone(PlayerChest playerChest, ChestFlow chestFlow);
	public delegate void StashChestStartOpen(PlayerChest playerChest);

  public delegate void CaptainsLogWatchAd(Price price);
  public delegate void CaptainsLogDeclineWatchAd();
  public delegate void ChestWatchAd(PlayerChest chest);
  public delegate void MermandoWatchAd();
  public delegate void MermandoDeclineWatchAd();

  /// <summary>
  /// Currency travels as a Price. CurrencyGiven also takes a world position and the StoreItemInfo
  /// it came from.
  /// </summary>
  public delegate void CurrencySpent(Price price);
  public delegate void CurrencyGiven(Price price, Vector3 position, StoreItemInfo storeItemInfo);

  public delegate void LevelAwake();
  public delegate void GameplayStarted();
  public delegate void LevelCompleted();
  public delegate void LevelGoalReached();
  /// <summary>
  /// The bool tells a revive from a plain respawn; PlayerDefeatSystem raises it with true after a
  /// revive and with false after the no-repair transition.
  /// </summary>
  public delegate void RespawnPlayer(bool revive);
  public delegate void PlayerDefeated();
  public delegate void PlayerRevived();
  public delegate void PlayerNotRevived();
  public delegate void PlayerRespawned(bool revive);
  public delegate void StashChestRemoved(ChestStashSlot slot, PlayerChest playerChest);
  public delegate void StashSlotUnlocked(ChestStashSlot slot);

  public delegate void CaptainsLogUIClosed(CaptainsLogReport report);

  /// <summary>
  /// Raised by MultikillSystem with the number of player kills counted in one frame.
  /// </summary>
  public delegate void PlayerMultikill(int killsCount);
  public delegate void StashChestDiscarded(IngameChestObject chestObj);
  public delegate void StashChestForceFinish(PlayerChest playerChest);

  /// <summary>
  /// LiveSystem and LocalNotifSystem both start their work from PlayerDataLoaded.
  /// </summary>
  public delegate void PlayerDataLoaded();
  public delegate void PlayerDataReloaded();
  public delegate void CrewSpawned(CrewRescueObject crewRescueObject);
  public delegate void ContractAdded(string crewId);
  public delegate void CrewUnlocked(PlayerCrew playerCrew);
  public delegate void CrewTakenToDeck(PlayerCrew playerCrew);
  public delegate void CrewRemovedFromDeck(PlayerCrew playerCrew);

  public delegate void StoreWatchAd(StoreItemInfo info);
  public delegate void StoreItemBeginPurchase(StoreItemInfo storeItemInfo);
  public delegate void StoreItemPurchased(StoreItemInfo storeItemInfo);

  public delegate void LootSpawned(IngameChestObject chestObject);

  public delegate void PlayerQuestCompleted(string questId);
  public delegate void DailyQuestsRefreshed();

  public delegate void PendingRewardAdded(Reward reward, Vector3 position);
  public delegate void PrestigeItemUpgrade(string prestigeItemId, int prestigeItemLevel);

  public delegate void BeforeNextLevelLoad();

  /// <summary>
  /// LiveSystem answers ProgressionChanged by resetting progression mods; PrestigeTriggered is
  /// handled by PlayerStatsSystem, which clears level and adventure stats.
  /// </summary>
  public delegate void ProgressionChanged();
  public delegate void PrestigeTriggered(int level);
  public delegate void PrestigeStart();

  public delegate void UnpausedLogAvailable();

  public delegate void ServerTimeSynced();
  public delegate void ServerTimeSyncFailed();

  public delegate void StoreReachabilityChanged();
  public delegate void StoreTimerRefreshed();

  public delegate void FadeInDone();

  /// <summary>
  /// Reports a feature's unlocked and visible states as two separate flags.
  /// </summary>
  public delegate void FeatureLockChanged(PlayerFeature feature, bool isUnlocked, bool isVisible);

  #endregion
}
