using Torrobex.Game;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers the spawn requests of spawn points, skills, perks and loot: takes the object from the
/// cell's SpawnPool, places it and announces it. Objects go back to the pool when they are done
/// with, or when the ship leaves the point that spawned them. It also brings the ship back after a
/// defeat.
/// </summary>
public class SpawnSystem : MonoBehaviour
{
	[Tooltip("How far ahead of the ship a crew member spawns.")]
	[SerializeField]
	private float crewSpawnDistance = 30f;

	private static SpawnSystem current = null;

	/// <summary>
	/// Every chest in the level that has not been opened or taken yet.
	/// </summary>
	public readonly List<IngameChestObject> chestSpawns = new List<IngameChestObject>();

	/// <summary>
	/// The point that spawned each object still out; loot and skill spawns have no point.
	/// </summary>
	private readonly Dictionary<GameObject, SpawnPoint> spawnedBy = new Dictionary<GameObject, SpawnPoint>();

	private SpawnPool pool = null;

	public static SpawnSystem Current
	{
		get { return current; }
	}

	private SpawnPool Pool
	{
		get
		{
			// The pool sits on the level's cell, which exists only once the level has started.
			if (pool == null && Level.current != null && Level.current.WorldCell != null)
			{
				pool = Level.current.WorldCell.GetComponent<SpawnPool>();
			}
			return pool;
		}
	}

	void Awake()
	{
		current = this;
	}

	void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	void OnEnable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
		{
			return;
		}

		bus.OnSpawnEnemy += OnSpawnEnemy;
		bus.OnSpawnBoss += OnSpawnBoss;
		bus.OnSpawnChest += OnSpawnChest;
		bus.OnSpawnChest2 += OnSpawnChest2;
		bus.OnSpawnLoot += OnSpawnLoot;
		bus.OnSpawnPassenger += OnSpawnPassenger;
		bus.OnSpawnCrew += OnSpawnCrew;
		bus.OnSpawnMerman += OnSpawnMerman;
		bus.OnSpawnScenery += OnSpawnScenery;
		bus.OnSpawnPointUnTriggered += OnSpawnPointUnTriggered;
		bus.OnAnimEvtActorDieEnd += OnAnimEvtActorDieEnd;
		bus.OnChestDestroy += OnChestDestroy;
		bus.OnCrewDestroy += OnCrewDestroy;
		bus.OnMermanDestroy += OnMermanDestroy;
		bus.OnRespawnPlayer += OnRespawnPlayer;
	}

	void OnDisable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
		{
			return;
		}

		bus.OnSpawnEnemy -= OnSpawnEnemy;
		bus.OnSpawnBoss -= OnSpawnBoss;
		bus.OnSpawnChest -= OnSpawnChest;
		bus.OnSpawnChest2 -= OnSpawnChest2;
		bus.OnSpawnLoot -= OnSpawnLoot;
		bus.OnSpawnPassenger -= OnSpawnPassenger;
		bus.OnSpawnCrew -= OnSpawnCrew;
		bus.OnSpawnMerman -= OnSpawnMerman;
		bus.OnSpawnScenery -= OnSpawnScenery;
		bus.OnSpawnPointUnTriggered -= OnSpawnPointUnTriggered;
		bus.OnAnimEvtActorDieEnd -= OnAnimEvtActorDieEnd;
		bus.OnChestDestroy -= OnChestDestroy;
		bus.OnCrewDestroy -= OnCrewDestroy;
		bus.OnMermanDestroy -= OnMermanDestroy;
		bus.OnRespawnPlayer -= OnRespawnPlayer;
	}

	//_____________________________________________________________________________________________
	// Spawning

	GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, SpawnPoint point)
	{
		GameObject go = Pool.Get(prefab);
		go.transform.position = position;
		go.transform.rotation = rotation;

		if (point != null)
		{
			point.Spawned = go;
			spawnedBy[go] = point;
		}
		return go;
	}

	void Release(GameObject go)
	{
		spawnedBy.Remove(go);
		Pool.Release(go);
	}

	BaseEnemy SpawnEnemy(BaseEnemy prefab, SpawnPoint point)
	{
		if (prefab == null)
		{
			return null;
		}

		BaseEnemy enemy = Spawn(prefab.gameObject, point.transform.position, point.transform.rotation, point).GetComponent<BaseEnemy>();
		enemy.OnSpawn();
		return enemy;
	}

	IngameChestObject SpawnChest(ChestSpawnPreset preset, Vector3 position, Reward riggedReward, SpawnPoint point)
	{
		if (preset == null)
		{
			return null;
		}

		IngameChestObject chest = Spawn(preset.Tier.Prefab.gameObject, position, Quaternion.identity, point).GetComponent<IngameChestObject>();
		chest.OnSpawn(preset, riggedReward);
		chestSpawns.Add(chest);
		return chest;
	}

	void SpawnCastaway(CrewInfo info, CrewRescueObject.Type type, Vector3 position, SpawnPoint point)
	{
		if (info == null || info.ingameObject == null)
		{
			return;
		}

		CrewRescueObject castaway = Spawn(info.ingameObject.gameObject, position, Quaternion.identity, point).GetComponent<CrewRescueObject>();
		castaway.info = info;
		castaway.type = type;
		castaway.OnSpawn();

		EventBus.Instance.CrewSpawned(castaway);
	}

	//_____________________________________________________________________________________________
	// Spawn requests

	void OnSpawnEnemy(SpawnPoint point)
	{
		BaseEnemy enemy = SpawnEnemy(Level.current.CurrentLevelConfig.enemySpawns.GetRandom(), point);
		if (enemy != null)
		{
			EventBus.Instance.EnemySpawned(enemy);
		}
	}

	void OnSpawnBoss(SpawnPoint point)
	{
		BaseEnemy boss = SpawnEnemy(Level.current.CurrentLevelConfig.bossChances.GetRandom(), point);
		if (boss != null)
		{
			EventBus.Instance.BossSpawned(boss);
		}
	}

	/// <summary>
	/// Chest points spawn only once the chest feature is unlocked.
	/// </summary>
	void OnSpawnChest(SpawnPoint point)
	{
		if (!PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.ChestSpawn))
		{
			return;
		}

		SpawnChest(Level.current.CurrentLevelConfig.chestSpawn.GetRandom(), point.transform.position, null, point);
	}

	void OnSpawnChest2(Vector3 position, ChestSpawnPreset preset)
	{
		SpawnChest(preset, position, null, null);
	}

	/// <summary>
	/// Loot is announced so the level waits for it to be collected before it ends.
	/// </summary>
	void OnSpawnLoot(ChestSpawnPreset preset, Vector3 position, Reward riggedReward)
	{
		IngameChestObject chest = SpawnChest(preset, position, riggedReward, null);
		if (chest != null)
		{
			EventBus.Instance.LootSpawned(chest);
		}
	}

	/// <summary>
	/// A passenger is a random crew member's castaway, rescued for a reward rather than hired.
	/// </summary>
	void OnSpawnPassenger(SpawnPoint point)
	{
		if (!PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Passenger))
		{
			return;
		}

		List<CrewInfo> castaways = CrewConfig.GetInstance().AllCrewList.FindAll(x => x.ingameObject != null);
		SpawnCastaway(castaways.Random(), CrewRescueObject.Type.Passenger, point.transform.position, point);
	}

	/// <summary>
	/// A crew member appears in the water ahead of the ship.
	/// </summary>
	void OnSpawnCrew(CrewInfo crewInfo)
	{
		Transform ship = Level.current.TheShip.transform;
		SpawnCastaway(crewInfo, CrewRescueObject.Type.Crew, ship.position + ship.forward * crewSpawnDistance, null);
	}

	void OnSpawnMerman(SpawnPoint point)
	{
		if (!PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Merman))
		{
			return;
		}

		MermanObject merman = Spawn(MermandoConfig.GetInstance().ingameObject.gameObject, point.transform.position, point.transform.rotation, point).GetComponent<MermanObject>();
		merman.done = false;
	}

	void OnSpawnScenery(SpawnPoint point)
	{
		GameObject prop = Level.current.WorldCell.GetProp(point);
		if (prop == null)
		{
			return;
		}

		Spawn(prop, point.transform.position, point.transform.rotation, point);
	}

	//_____________________________________________________________________________________________
	// Returning objects

	/// <summary>
	/// When the ship leaves a point, what it spawned goes back to the pool unless it is already in
	/// use: a dying enemy, a chest being opened or a castaway being rescued. Point.Spawned is
	/// kept, so other handlers of this event still see what was there.
	/// </summary>
	void OnSpawnPointUnTriggered(SpawnPoint point)
	{
		GameObject go = point.Spawned;
		SpawnPoint owner;
		if (go == null || !spawnedBy.TryGetValue(go, out owner) || owner != point)
		{
			return;
		}

		BaseEnemy enemy = go.GetComponent<BaseEnemy>();
		if (enemy != null)
		{
			if (!enemy.Actor.IsAlive)
			{
				return;
			}
			Release(go);
			EventBus.Instance.EnemyDestroyed(enemy);
			return;
		}

		Tappable tappable = go.GetComponent<Tappable>();
		if (tappable != null && tappable.done)
		{
			return;
		}

		IngameChestObject chest = go.GetComponent<IngameChestObject>();
		if (chest != null)
		{
			chestSpawns.Remove(chest);
		}
		Release(go);
	}

	/// <summary>
	/// Enemies leave once their die animation has ended.
	/// </summary>
	void OnAnimEvtActorDieEnd(Actor actor)
	{
		BaseEnemy enemy = actor.GetComponent<BaseEnemy>();
		if (enemy == null)
		{
			return;
		}

		Release(enemy.gameObject);
		if (actor.Type == ActorType.Boss)
		{
			EventBus.Instance.BossDestroyed(enemy);
		}
		else
		{
			EventBus.Instance.EnemyDestroyed(enemy);
		}
	}

	void OnChestDestroy(IngameChestObject chestObj)
	{
		chestSpawns.Remove(chestObj);
		Release(chestObj.gameObject);
	}

	void OnCrewDestroy(CrewRescueObject crewObject)
	{
		Release(crewObject.gameObject);
	}

	void OnMermanDestroy(MermanObject mermanObject)
	{
		Release(mermanObject.gameObject);
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// A revived ship comes back where it sank; otherwise it goes back along its trail, and a boss
	/// still up is taken back, as when the ship leaves its point.
	/// </summary>
	void OnRespawnPlayer(bool revive)
	{
		Ship ship = Level.current.TheShip;
		if (!revive)
		{
			ship.transform.position = ship.GetRespawnPosition();
			foreach (SpawnPoint point in new List<SpawnPoint>(spawnedBy.Values))
			{
				if (point.spawnType == SpawnType.Boss)
				{
					OnSpawnPointUnTriggered(point);
				}
			}
		}

		ship.gameObject.SetActive(true);
		ship.SendMessage("ResetAll", SendMessageOptions.DontRequireReceiver);

		EventBus.Instance.PlayerRespawned(revive);
	}
}
