/*
 * Counts kills made by the player within a frame and turns a large enough count into a multikill.
 * OnActorDied increments the counter. A coroutine running once per frame compares it with
 * GlobalConfig.minMultiKill, fires the multikill if it is reached and resets it. The coin reward
 * is stored in a field and paid only when the multikill UI calls GiveReward.
 */
using Torrobex.Game;
using System.Collections;
using UnityEngine;

public class MultikillSystem : MonoBehaviour
{
  void OnEnable()
  {
    EventBus bus = EventBus.Instance;
    if( bus == null )
    {
      return;
    }
    bus.OnActorDied += OnActorDied;
  }

  void OnDisable()
  {
    EventBus bus = EventBus.Instance;
    if( bus == null )
    {
      return;
    }
    bus.OnActorDied -= OnActorDied;
  }

  void Start()
  {
    StartCoroutine(UpdateCR());
  }

  void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
  {
    if (killer == null)
    {
      return;
    }

    if (killer.Type != ActorType.Player)
    {
      return;
    }

    // Kills from every actor type count, and forced deaths count too; only the killer must be the
    // player.
    killThisFrame++;
  }

  private IEnumerator UpdateCR()
  {
    while (true)
    {
      // Example: with minMultiKill 3, four player kills in one frame trigger a multikill of 4 and
      // two kills trigger nothing. The count is reset either way.
      if (killThisFrame >= GlobalConfig.GetInstance().minMultiKill)
      {
        TriggerMultikill(killThisFrame);
      }

      killThisFrame = 0;
      yield return null;
    }
  }

  void TriggerMultikill(int killsCount)
  {
    PlayerData playerData = PlayerData.Instance;
    // Coins equal the kill count times the floored per-critter coin loot for the current game
    // level, e.g. 4 kills at 12.6 give 4 × 12 = 48.
    int ccyAmount = killsCount * Mathf.FloorToInt((float)Progression.CritterCoinsLoot(playerData.GetCurrentGameLevel()));
    ccyReward = new Price();
    ccyReward.Add(CcyType.Coins, ccyAmount);
    EventBus.Instance.PlayerMultikill(killsCount);

    // The reward is only handed out through GiveReward, which the multikill UI receives as its
    // callback.
    UIMultiKill.Open(killsCount, ccyReward, GiveReward);
  }

  void GiveReward()
  {
    PlayerData.Instance.GiveCurrency(ccyReward);
  }

  private int killThisFrame;
  private Price ccyReward;
}
