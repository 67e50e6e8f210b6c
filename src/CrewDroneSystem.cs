/*
 * Keeps one support drone out for each crew member in the current deck, driven by game events.
 * Gameplay start and player respawn rebuild the drones at once. A deck change only sets a flag,
 * which triggers a delayed rebuild on the next resume, and player death sends every drone away.
 * The rebuild coroutine first dismisses drones of crew who have left the deck, waits, then spawns
 * any missing drones around the ship. Skill charges are saved before the next level loads and
 * restored at gameplay start unless the config resets cooldowns.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Torrobex.Game;

public class CrewDroneSystem : MonoBehaviour
{
	/// <summary>
	/// Set by deck changes and cleared by OnResume, so several changes made while paused lead to a
	/// single rebuild.
	/// </summary>
	bool needRespawn = false;

	void OnEnable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)	return;
		bus.OnGameplayStarted += OnGameplayStarted;
		bus.OnBeforeNextLevelLoad += OnBeforeNextLevelLoad;
		bus.OnCrewTakenToDeck += OnCrewTakenToDeck;
		bus.OnCrewRemovedFromDeck += OnCrewRemovedFromDeck;
		bus.OnResume += OnResume;
		bus.OnActorDied += OnActorDied;
		bus.OnRespawnPlayer += OnRespawnPlayer;
	}

	void OnDisable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)	return;
		bus.OnGameplayStarted -= OnGameplayStarted;
		bus.OnBeforeNextLevelLoad -= OnBeforeNextLevelLoad;
		bus.OnCrewTakenToDeck -= OnCrewTakenToDeck;
		bus.OnCrewRemovedFromDeck -= OnCrewRemovedFromDeck;
		bus.OnResume -= OnResume;
		bus.OnActorDied -= OnActorDied;
		bus.OnRespawnPlayer -= OnRespawnPlayer;
	}

	void OnGameplayStarted()
	{
		StartCoroutine(DoRespawnCR(0));

		var playerCrewList = PlayerData.Instance.crewDeck.crew;

		foreach (PlayerCrew crew in playerCrewList)
		{
			// Charges are restored after the skills are recreated, so the values saved in
			// OnBeforeNextLevelLoad land on the fresh skill objects.
			crew.RecreateIngameSkills(true);
			if (!CrewConfig.GetInstance().resetSkillCooldown)
				crew.RestoreSkillsCharges();
		}
	}

	void OnBeforeNextLevelLoad()
	{
		var playerCrewList = PlayerData.Instance.crewDeck.crew;
		
		foreach (PlayerCrew crew in playerCrewList)
			crew.SaveSkillsCharges();
	}

	void OnCrewTakenToDeck(PlayerCrew playerCrew)
	{
		needRespawn = true;
	}
	void OnCrewRemovedFromDeck(PlayerCrew playerCrew)
	{
		needRespawn = true;
	}

	void OnResume()
	{
		if (needRespawn)
		{
			needRespawn = false;
			StartCoroutine(DoRespawnCR(CrewConfig.GetInstance().crewDroneAppearDelay));
		}
	}

	void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
	{
		// Deaths of other actors are ignored. The player's drones are cleared here so the respawn
		// rebuild can create new ones.
		if (actor.Type == ActorType.Player)
		{
			SendAwayAll();
		}
	}

	void OnRespawnPlayer(bool isRevive)
	{
		StartCoroutine(DoRespawnCR(0));
	}

	void SendAwayAll()
	{
		var playerCrewList = PlayerData.Instance.crewDeck.crew;

		foreach (PlayerCrew crew in playerCrewList)
		{
			if (crew == null)
				continue;
			if (crew.SpawnedSupport != null)
			{
				crew.SpawnedSupport.GoAway();
				crew.SpawnedSupport = null;
			}
		}
	}

	IEnumerator DoRespawnCR(float delay)
	{
		var playerCrewList = PlayerData.Instance.crewDeck.crew;

		foreach (PlayerCrew crew in playerCrewList)
		{
			if (crew == null)
				continue;
			if (!crew.IsInDeck)
			{
				if (crew.SpawnedSupport != null)
				{
					crew.SpawnedSupport.GoAway();
					crew.SpawnedSupport = null;
				}
			}
		}

		// Departed crew lose their drones before the wait, while newly added crew get theirs only
		// after the delay.
		yield return new WaitForSeconds(delay);

		var playerCrewDeck = PlayerData.Instance.crewDeck.GetCurrentDeck();

		foreach (PlayerCrew crew in playerCrewDeck)
		{
			if (crew == null)
				continue;
			// Crew who already have a drone keep it, so repeated rebuilds do not duplicate drones.
			if (crew.SpawnedSupport != null)
				continue;
			CrewInfo crewInfo = crew.Info;
			if (crewInfo == null)
				continue;

			if (crewInfo.spawnSupport == null)
				continue;

			// insideUnitCircle has length 0 to 1, so the drone lands anywhere up to 15 units from
			// the ship in the XZ plane. For example, a scale of 12 and a circle point of (0.5,
			// -0.25) give an offset of (6, 0, -3).
			Vector2 rnd = Random.Range(10f, 15f) * Random.insideUnitCircle;
			Vector3 pos = Level.current.TheShip.transform.position + new Vector3(rnd.x, 0, rnd.y);

			BaseSupport support = Instantiate(crewInfo.spawnSupport);
			if (support != null)
			{
				support.transform.position = pos;
				// DontRequireReceiver keeps a prefab without a ResetAll handler from raising an
				// error.
				support.SendMessage("ResetAll", SendMessageOptions.DontRequireReceiver);

				crew.SpawnedSupport = support;
			}
		}
	}
}
