/*
 * Keeps the player's statistics up to date from event bus notifications. Kills, chests,
 * multikills, rescues, part level-ups, looted gold and damage feed counters at Global, Adventure
 * and Level scope. Level completion raises the adventure level count and may set a new record,
 * which is also posted to the leaderboard, then clears level stats. Prestige clears level and
 * adventure stats and counts the prestige globally. Handlers do nothing when the player's stats
 * are null, and the subscribe and unsubscribe lists must be kept matching.
 */
using Torrobex.Game;
using UnityEngine;

public class PlayerStatsSystem : MonoBehaviour
{
  void OnEnable()
  {
    EventBus bus = EventBus.Instance;
    if( bus == null )
    {
      return;
    }

    bus.OnActorDied += OnActorDied;
    bus.OnChestAddToStash += OnChestAddToStash;
    bus.OnLevelCompleted += OnLevelCompleted;
    bus.OnPrestigeTriggered += OnPrestigeTriggered;
    bus.OnChestOpen += OnChestOpen;
    bus.OnStashChestOpen += OnStashChestOpen;
    bus.OnPlayerMultikill += OnPlayerMultikill;
    bus.OnCastawayRescued += OnCastawayRescued;
    bus.OnChestOpenRewardsEnd += OnChestOpenRewardsEnd;
    bus.OnPartLevelUp += OnPartLevelUp;
    bus.OnDamageDealt += DamageDealt;
  }

  void OnDisable()
  {
    EventBus bus = EventBus.Instance;
    if( bus == null )
    {
      return;
    }

    bus.OnActorDied -= OnActorDied;
    bus.OnChestAddToStash -= OnChestAddToStash;
    bus.OnLevelCompleted -= OnLevelCompleted;
    bus.OnPrestigeTriggered -= OnPrestigeTriggered;
    bus.OnChestOpen -= OnChestOpen;
    bus.OnStashChestOpen -= OnStashChestOpen;
    bus.OnPlayerMultikill -= OnPlayerMultikill;
    bus.OnCastawayRescued -= OnCastawayRescued;
    bus.OnChestOpenRewardsEnd -= OnChestOpenRewardsEnd;
    bus.OnPartLevelUp -= OnPartLevelUp;
    bus.OnDamageDealt -= DamageDealt;
  }

  void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
  {
    if (forced == true)
    {
      return;
    }
    if( actor == null )
    {
      return;
    }
    // Critter kills always count at Global and Adventure scope, but at Level scope only once
    // GoalProgress is unlocked; boss kills count at every scope unconditionally.
    bool progressionOn = PlayerData.Instance.IsFeatureUnlocked( PlayerFeature.GoalProgress );
    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    switch( actor.Type )
    {
      case ActorType.Critter:
        stats.AlterStat(StatType.CrittersKilled, StatScope.Global, 1);
        stats.AlterStat(StatType.CrittersKilled, StatScope.Adventure, 1);
        if (progressionOn == true)
        {
          stats.AlterStat(StatType.CrittersKilled, StatScope.Level, 1);
        }
        break;

      case ActorType.Boss:
        stats.AlterStatAllScopes(StatType.BossesKilled, 1);
        break;
    }
  }

  void OnLevelCompleted()
  {
    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    int reachedGlobal = stats.GetStat(StatType.LevelReached, StatScope.Global);
    int reachedAdventure = stats.GetStat(StatType.LevelReached, StatScope.Adventure);
    // The record check is made before the increment. Example: global 5, adventure 5 gives true,
    // adventure becomes 6, and global is set to 6 and posted. Adventure 3 only becomes 4.
    bool newPR = reachedAdventure >= reachedGlobal;

    stats.AlterStat(StatType.LevelReached, StatScope.Adventure, 1);

    if (newPR == true)
    {
      reachedAdventure = stats.GetStat(StatType.LevelReached, StatScope.Adventure);
      stats.SetStat(StatType.LevelReached, StatScope.Global, reachedAdventure);
      LeaderboardMgr.PostScore(LeaderboardName.HighestMapLevel, reachedAdventure);
    }

    // Level-scope stats are cleared after the level counters are updated, on every completion.
    stats.ClearLevelStats();
  }

  void OnPrestigeTriggered(int level)
  {
    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    // Global stats, other than the added prestige count, are left untouched.
    stats.ClearLevelStats();
    stats.ClearAdventureStats();
    stats.AlterStat(StatType.PrestigeCount, StatScope.Global, 1);
  }

  void IncStatSimple(StatType type)
  {
    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    stats.AlterStatAllScopes(type, 1);
  }

  void OnChestOpen(IngameChestObject chestObj)
  {
    if (chestObj == null)
    {
      return;
    }
    // Auto-collected chests are not counted as opened here; their gold is counted in
    // OnChestOpenRewardsEnd instead.
    if (chestObj.autoCollect == true)
    {
      return;
    }

    StatType statType = StatType.ChestsOpen;
    // Locked chests are counted under their own stat, not under ChestsOpen.
    if (chestObj.PlayerChest.IsLocked)
    {
      statType = StatType.LockedChestsOpen;
    }
    IncStatSimple(statType);
  }

  void OnStashChestOpen(PlayerChest playerChest, ChestFlow chestFlow)
  {
    IncStatSimple(StatType.ChestsOpen);
  }

  void OnChestAddToStash(IngameChestObject chestObj)
  {
    IncStatSimple(StatType.ChestsCollected);
  }

  void OnPlayerMultikill(int count)
  {
    IncStatSimple(StatType.Multikills);
  }

  void OnCastawayRescued(CrewRescueObject crewObject)
  {
    IncStatSimple(StatType.CastawaysRescued);
  }

  void OnChestOpenRewardsEnd(IngameChestObject chestObject, Reward reward)
  {
    if (chestObject == null)
    {
      return;
    }
    // Only auto-collected chests with a non-empty currency reward add their coins to LootGold, at
    // all scopes.
    if (chestObject.autoCollect == false)
    {
      return;
    }
    if (reward == null)
    {
      return;
    }
    if (reward.currency.IsEmpty())
    {
      return;
    }
    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    stats.AlterStatAllScopes(StatType.LootGold, reward.currency.GetAmount(CcyType.Coins));
  }

  void OnPartLevelUp(PartInstance partInstance)
  {
    IncStatSimple(StatType.PartLevelups);
  }

  public void DamageDealt(Actor from, Actor to, IngameSkill skill, float finalDamage, bool critical, Volley volley)
  {

    PlayerStats stats = PlayerData.Instance.stats;
    if (stats == null)
    {
      return;
    }
    if (to != null && to.Type == ActorType.Player)
    {
      // Damage is truncated to int, e.g. 12.9 records 12. Damage to the player counts as taken
      // even when no skill is given.
      stats.AlterStatAllScopes(StatType.TotalDamageTaken, (int)finalDamage);
    }
    if (skill != null)
    {
      if (from != null && from.Type == ActorType.Player)
      {
        // Player damage is recorded only when a skill is present, as auto damage when IsAuto is
        // set and as skill damage otherwise.
        stats.AlterStatAllScopes(skill.IsAuto == true ? StatType.AutoDamageDealt : StatType.SkillDamageDealt, (int)finalDamage);
      }
    }
  }
}
