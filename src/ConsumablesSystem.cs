/*
 * Runs the player's active consumables in the scene. Each frame it ticks every active item and
 * drops those marked done. It attaches each item's effect object to the ship while the item lasts
 * and destroys it when the effect ends. Boss tickets get extra handling through EventBus events:
 * using one summons the boss or reaches the level goal, each summon spends a ticket, and a run
 * ending without revive clears them. Handlers are added in OnEnable and removed in OnDisable.
 */
using Torrobex.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsumablesSystem : MonoBehaviour
{
	/// <summary>
	/// Maps each consumable to its spawned effect object, so that OnConsumableEffectEnded can
	/// destroy the right one.
	/// </summary>
	private Dictionary<PlayerConsumable, GameObject> spawned = new Dictionary<PlayerConsumable, GameObject>();

    private void OnEnable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
		{
			return;
		}

		eventBus.OnConsumableUsed += OnConsumableUsed;
		eventBus.OnConsumableEffectEnded += OnConsumableEffectEnded;
		
		eventBus.OnBeforeNextLevelLoad += OnBeforeNextLevelLoad;
		eventBus.OnGameplayStarted += OnGameplayStarted;
		eventBus.OnPlayerNotRevived += OnPlayerNotRevived;
		eventBus.OnBossSummoned += OnBossSummoned;
	}

	private void OnDisable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
		{
			return;
		}

		eventBus.OnConsumableUsed -= OnConsumableUsed;
		eventBus.OnConsumableEffectEnded -= OnConsumableEffectEnded;
		
		eventBus.OnBeforeNextLevelLoad -= OnBeforeNextLevelLoad;
		eventBus.OnGameplayStarted -= OnGameplayStarted;
		eventBus.OnPlayerNotRevived -= OnPlayerNotRevived;
		eventBus.OnBossSummoned -= OnBossSummoned;
	}

	private void Update()
	{
		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
		{
			return;
		}

		foreach (PlayerConsumable pc in playerData.consumables.active)
		{
			pc.Update();
		}

		// Removal waits until after the loop, because removing from a List while enumerating it
		// throws.
		playerData.consumables.active.RemoveAll(x => x.done);
	}

	private void OnConsumableUsed(PlayerConsumable consumable)
	{
		if (consumable == null)
		{
			return;
		}

		ConsumableInfo info = consumable.Info;
		if (info == null)
		{
			return;
		}

		if (info.vfxPrefab != null)
		{
			GameObject vfx = Instantiate(info.vfxPrefab);
			Actor ship = Level.current.TheShip.Actor;
			// Effects go under the ship's boost node when it has one, otherwise under the ship
			// root; passing false keeps the prefab's local transform.
			Transform parent = ship.BoostVfxNode != null ? ship.BoostVfxNode : ship.transform;
			vfx.transform.SetParent(parent, false);
			
			spawned[consumable] = vfx;
		}

		if (info.type == ConsumableInfo.Type.BossTicket)
		{
			// A ticket used while the level has a boss that is not yet active summons it;
			// otherwise it raises LevelGoalReached instead.
			if (Level.current.HasBoss() && !Level.current.IsBossModeActive())
			{
				EventBus.Instance.BossSummoned();
			}
			else
			{
				EventBus.Instance.LevelGoalReached();
			}
        }
	}

	private void OnConsumableEffectEnded(PlayerConsumable consumable)
	{
		// Items without an effect prefab have no entry and are skipped.
		if (spawned.ContainsKey(consumable))
		{
			GameObject vfx = spawned[consumable];
			spawned.Remove(consumable);
			Destroy(vfx);
		}
        
	}

	private void OnBeforeNextLevelLoad()
	{
		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
		{
			return;
		}

		// With tickets still held, the level-reached stat is set in every scope to what
		// AllLevelsConfig reports as the next boss level from the current one.
		if (playerData.consumables.bossTicketsLeft <= 0)
		{
			return;
		}

		PlayerStats stats = playerData.stats;
		if (stats == null)
		{
			return;
		}

		int levelReached = AllLevelsConfig.GetInstance().GetNextBossLevel(playerData.GetCurrentGameLevel());
		stats.SetStatAllScopes(StatType.LevelReached, levelReached);
	}

	private void OnGameplayStarted()
	{
		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
		{
			return;
		}
		
		// Held tickets summon the boss as soon as play starts.
		if (playerData.consumables.bossTicketsLeft > 0)
		{
			EventBus.Instance.BossSummoned();
		}

		// Effects are spawned again for every active item carried into this run, in the same way
		// as in OnConsumableUsed.
		foreach (PlayerConsumable pc in playerData.consumables.active)
		{
			if (pc == null)
			{
				continue;
			}

			if (pc.Info == null)
			{
				continue;
			}

			if (pc.Info.vfxPrefab != null)
			{
				GameObject vfx = Instantiate(pc.Info.vfxPrefab);
				Actor ship = Level.current.TheShip.Actor;
				Transform parent = ship.BoostVfxNode != null ? ship.BoostVfxNode : ship.transform;
				vfx.transform.SetParent(parent, false);

				spawned[pc] = vfx;
			}
		}
    }

	private void OnPlayerNotRevived()
	{
		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
		{
			return;
		}

		if (playerData.consumables.bossTicketsLeft <= 0)
		{
			return;
		}

		// All remaining tickets are forfeited at once, and the active ticket item is ended.
		playerData.consumables.bossTicketsLeft = 0;
		PlayerConsumable bossTicket = playerData.consumables.GetFirstOfTypeActive(ConsumableInfo.Type.BossTicket);
		bossTicket.DoEnd();
	}

	private void OnBossSummoned()
	{
		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
		{
			return;
		}

		if (playerData.consumables.bossTicketsLeft <= 0)
		{
			return;
		}

		// Each summon spends one ticket, and the ticket item ends only when the count reaches
		// zero; e.g. 2 tickets leave 1, and the item stays active.
		playerData.consumables.bossTicketsLeft--;
		if (playerData.consumables.bossTicketsLeft <= 0)
		{
			PlayerConsumable bossTicket = playerData.consumables.GetFirstOfTypeActive(ConsumableInfo.Type.BossTicket);
			if (bossTicket != null)
			{
				bossTicket.DoEnd();
			}
		}
	}
}
