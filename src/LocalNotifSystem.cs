/*
 * Schedules local notifications when the app goes to the background and clears them when it
 * returns. It registers once player data has loaded. On pause, if player data exists and
 * notifications are unlocked, it adds one reminder per opening chest. It also adds a boss reminder
 * under the conditions checked below. On resume it saves through CloudSystem, then clears the
 * delivered notifications.
 */
using I2.Loc;
using Torrobex;
using Torrobex.Game;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotifSystem : MonoBehaviour
{
  /// <summary>
  /// Kept across scene loads so pause and resume are handled in every scene.
  /// </summary>
  void Awake()
  {
    DontDestroyOnLoad(gameObject);
  }

  void Start()
  {
    EventBus bus = EventBus.Instance;
    if (bus == null)
    {
      return;
    }
    bus.OnPlayerDataLoaded += OnPlayerDataLoaded;
  }

  /// <summary>
  /// Registration happens before clearing, and only after player data is ready.
  /// </summary>
  void OnPlayerDataLoaded()
  {
    LocalNotif.Register();
    LocalNotif.ClearAllNotified();
  }

  /// <summary>
  /// paused is true when the app goes to the background and false when it comes back.
  /// </summary>
  void OnApplicationPause(bool paused)
  {
    if (paused == true)
    {
      if (PlayerData.Exists() == false)
      {
        return;
      }
      if (PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Notification) == false)
      {
        return;
      }
      AddChestsNotifications();

      AddOfflineBossNotifications();
    }
    else
    {
      CloudSystem.OnSave();
      LocalNotif.ClearAllNotified();
    }
  }

  void AddChestsNotifications()
  {
    LocalNotifConfig config = LocalNotifConfig.GetInstance();
    if (config == null)
    {
      return;
    }

    // Every chest that is currently opening gets its own notification, all with the same localized
    // title and body.
    List<PlayerChest> openingChests = PlayerData.Instance.chests.CollectOpeningChests();
    foreach (PlayerChest c in openingChests)
    {
      string title = I2LocUtil.Get(config.chestOpenTitleLoc);
      string body = I2LocUtil.Get(config.chestOpenBodyLoc);
      int badgeNumber = 0;

      // The delay is the chest's remaining time truncated to whole seconds, e.g. 90.7 s schedules
      // at 90.
      LocalNotif.Add((int)c.TimeLeft.TotalSeconds,
                      title,
                      body,
                      badgeNumber);
    }
  }

  void AddOfflineBossNotifications()
  {
    Level level = Level.current;
    if (level == null)
    {
      return;
    }

    // The boss reminder is scheduled only in the Map state (plain sailing), with no boss available now and no
    // boss tickets left.
    if (level.CurrentState != Level.State.Map)
    {
      return;
    }

    if (level.IsBossAvailable() == true)
    {
      return;
    }

    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
    {
      return;
    }      
    
    if (playerData.consumables.bossTicketsLeft > 0)
    {
      return;
    }

    LocalNotifConfig config = LocalNotifConfig.GetInstance();
    if (config == null)
    {
      return;
    }

    // The delay comes from CaptainsLogSystem.CalcSecondsToNextBoss.
    int secondsToNextBoss = CaptainsLogSystem.CalcSecondsToNextBoss();
    string title = I2LocUtil.Get(config.offlineBossTitleLoc);
    string body = I2LocUtil.Get(config.offlineBossBodyLoc);
    int badgeNumber = 0;

    LocalNotif.Add(secondsToNextBoss,
                   title,
                   body,
                   badgeNumber);
  }
}
