/*
 * Raises SpawnLoot for actors that die without being forced. Critters drop loot on the ActorDied
 * event itself. Bosses drop only when their die animation ends. Forced kills are filtered out by
 * the forced argument for critters and by the ForcedKill property for bosses.
 */
using Torrobex.Game;
using UnityEngine;

public class LootSystem : MonoBehaviour 
{
  void OnEnable()
  {
    EventBus eventBus = EventBus.Instance;
    if( eventBus == null )
    {
      return;
    }
    eventBus.OnActorDied += OnActorDied;
    eventBus.OnAnimEvtActorDieEnd += OnAnimEvtActorDieEnd;
  }

  void OnDisable()
  {
    EventBus eventBus = EventBus.Instance;
    if( eventBus == null )
    {
      return;
    }
    eventBus.OnActorDied -= OnActorDied;
    eventBus.OnAnimEvtActorDieEnd -= OnAnimEvtActorDieEnd;
  }

  void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
  {
    if ( actor == null )
    {
      return;
    }

    if ( actor.Type != ActorType.Critter )
    {
      return;
    }

    if ( forced == true )
    {
      return;
    }
    // Loot uses the actor's LootPreset, position and riggedReward at the moment it dies.
    EventBus.Instance.SpawnLoot(actor.LootPreset, actor.transform.position, actor.riggedReward);
  }

  void OnAnimEvtActorDieEnd(Actor sourceActor)
  {
    if (sourceActor == null)
    {
      return;
    }
    // Only bosses are handled here; critters already dropped in OnActorDied, so no actor gets loot
    // from both paths.
    if (sourceActor.Type != ActorType.Boss)
    {
      return;
    }
    if (sourceActor.ForcedKill == true)
    {
      return;
    }
    EventBus.Instance.SpawnLoot(sourceActor.LootPreset, sourceActor.transform.position, sourceActor.riggedReward);
  }
}
