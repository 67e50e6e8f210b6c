/*
 * Handles the player's defeat and revive flow. When the player's die animation ends,
 * PlayerDefeated is raised. The handler offers a revive only in boss mode with revives enabled and
 * the Revive feature unlocked. An active BossRevive perk grants one automatic revive, raised on
 * the next frame, and otherwise the defeat UI is queued. In every other case PlayerNotRevived
 * follows. That opens a transition, which respawns the player without revive and re-arms the perk
 * revive. A revive respawns the player with revive and plays a VFX parented to the ship.
 */
using Torrobex.Game;
using Torrobex;
using System.Collections;
using UnityEngine;

public class PlayerDefeatSystem : MonoBehaviour
{
  /// <summary>
  /// Static, so the setting is shared by all instances and outlives scene loads.
  /// </summary>
  public static bool isReviveEnabled = true;

  void OnEnable()
  {
    EventBus bus = EventBus.Instance;
    if (bus == null)
    {
      return;
    }
    bus.OnPlayerDefeated += OnPlayerDefeated;
    bus.OnPlayerRevived += OnPlayerRevived;
    bus.OnPlayerNotRevived += OnPlayerNotRevived;

    bus.OnAnimEvtActorDieEnd += ActorDieAnimEnd;
  }

  void OnDisable()
  {
    EventBus bus = EventBus.Instance;
    if (bus == null)
    {
      return;
    }
    bus.OnPlayerDefeated -= OnPlayerDefeated;
    bus.OnPlayerRevived -= OnPlayerRevived;
    bus.OnPlayerNotRevived -= OnPlayerNotRevived;

    bus.OnAnimEvtActorDieEnd -= ActorDieAnimEnd;
  }

  void ActorDieAnimEnd(Actor actor)
  {
    // Only the player's die animation leads into the defeat flow; other actors are ignored.
    if (actor.Type == ActorType.Player)
    {
      EventBus.Instance.PlayerDefeated();
    }
  }

  void OnPlayerDefeated()
  {
    Level level = Level.current;
    if ( level == null )
    {
      return;
    }

    if (level.IsBossModeActive() && isReviveEnabled && PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Revive) == true)
    {
      bool modifierReviveUsed = false;

      PerksSystem perks = level.TheShip.Actor.PerksSystem;
      if (perks != null)
      {
        bool hasBossRevivePerk = perks.HasActiveOfType(Perk.Type.BossRevive);
        // reviveByPerkUsed limits the perk to one revive. It is cleared only in
        // OnPlayerNotRevived, so a second defeat in the same run goes to the defeat UI.
        if (hasBossRevivePerk == true && !reviveByPerkUsed)
        {
          modifierReviveUsed = true;
          reviveByPerkUsed = true;
          StartCoroutine(DelayedReviveCR());
        }
      }

      if (modifierReviveUsed == false)
      {
        // Without a perk revive the defeat UI is queued on the level instead of being opened at
        // once.
        Level.current.EnqueueUI(UIBattleDefeat.Open, false, false);
      }
    }
    else
    {
      EventBus.Instance.PlayerNotRevived();
    }
  }

  IEnumerator DelayedReviveCR()
  {
    // Waiting one frame raises PlayerRevived after the PlayerDefeated handling has returned, not
    // in the middle of it.
    yield return null;
    EventBus.Instance.PlayerRevived();
  }

  void OnPlayerRevived()
  {
    EventBus.Instance.RespawnPlayer(true);

    GameObject vfxPrefab = Level.current.TheShip.reviveVfxPrefab;
    if( vfxPrefab != null )
    {
      GameObject vfx = Instantiate(vfxPrefab);
      vfx.transform.SetParent(Level.current.TheShip.Actor.BuffVfxNode, false);

      // The VFX destroys itself after the ship's reviveVfxDuration seconds.
      Destroy(vfx, Level.current.TheShip.reviveVfxDuration);
    }
  }

  void OnPlayerNotRevived()
  {
    reviveByPerkUsed = false;
    UINoRepairTransition.Open(() => 
    {
      // The respawn without revive happens only once the transition calls back.
      EventBus.Instance.RespawnPlayer(false);
    });
  }

  private bool reviveByPerkUsed;
}
