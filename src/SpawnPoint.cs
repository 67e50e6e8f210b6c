/*
 * Polls the ship's distance to this point every half second, after a random first delay, and
 * toggles an active state with hysteresis. The point enters when the ship is closer than
 * spawnDistance and exits only when it is at twice that distance or more. On enter it reports the
 * trigger to the event bus and, if the level's boss and normal spawn rules allow it, asks the bus
 * to spawn its type. On exit it reports the untrigger. Distance is either straight-line or
 * measured along the ship's waypoint path to the waypoint nearest this point. The polling stops
 * for good once the path, that waypoint, the level or the ship is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpawnPoint : MonoBehaviour {

	public SpawnType spawnType;
    public bool bossModeOnly;
    public int stuckTaps;
    public GameObject Spawned { get; set; }
    /// <summary>
    /// Ship distance below which the point activates; Start reads it once to set
    /// reactivateDistance.
    /// </summary>
    public float spawnDistance = 150;
    public ActivationType activationType;

    /// <summary>
    /// Twice spawnDistance: with 150, the point enters under 150 and leaves only at 300 or more, so
    /// small ship movements near the edge cause no flicker.
    /// </summary>
    float reactivateDistance;
    const float updateInterval = 0.5f;

    WaypointPath path;
    Waypoint nearestWp;

    bool active;

    void Start()
    {
        reactivateDistance = spawnDistance * 2;
        StartCoroutine(UpdateCR());
    }

    void InitPath()
    {
        var level = Level.current;
        if (level == null)
            return;

        var ship = level.TheShip;
        if (ship == null)
            return;

        path = ship.Actor.Mover.GetPath();

        if (path == null)
            return;

        // Found once, so moving the spawn point afterwards does not change which waypoint path
        // distances are measured to.
        nearestWp = path.GetNearest(transform.position);
    }

    System.Collections.IEnumerator UpdateCR()
    {
        // A random delay between 0 and 0.5 s spreads the polls of many spawn points across
        // different frames.
        yield return new WaitForSeconds(Random.value * updateInterval);

        if (path == null)
        {
            InitPath();
        }

        while (true)
        {
            // If InitPath found no path or waypoint, the coroutine ends here on its first pass and
            // the point never activates.
            if (path == null || nearestWp == null)
                yield break;

            var currLevel = Level.current;
            if (currLevel == null)
                yield break;

            var theShip = currLevel.TheShip;
            if (theShip == null)
                yield break;

            var shipWaypoint = theShip.Actor.Mover.GetCurrentWaypoint();

            if (shipWaypoint == null)
            {
                // While the ship has no current waypoint, this rechecks every frame instead of
                // every interval.
                yield return null;
            }
            else
            {
                var activateDistance = 0f;
                var deactivateDistance = 0f;

                if (activationType == ActivationType.SimpleDistance)
                {
                    activateDistance = Vector3.Distance(theShip.transform.position, transform.position);
                    deactivateDistance = activateDistance;
                }
                else
                {
                    // Path mode adds the ship's straight distance to its current waypoint onto a
                    // path distance from there to nearestWp. For example, 10 plus a forward
                    // distance of 120 gives 130, which is under 150, so the point activates.
                    var distToCurrentWithDir = Vector3.Distance(theShip.transform.position, shipWaypoint.Position);

                    activateDistance = distToCurrentWithDir + path.ForwardDistance(shipWaypoint, nearestWp);
                    deactivateDistance = distToCurrentWithDir + path.ShortestDistance(shipWaypoint, nearestWp);
                }

                var shipInSpawnRadius = activateDistance < spawnDistance;
                var shipInReactivateRadius = deactivateDistance < reactivateDistance;

                // Enter and exit are checked in the same pass. In SimpleDistance mode both
                // distances are equal, so a point cannot enter and exit at once; in path mode it
                // can, if the shortest-path figure reaches reactivateDistance.
                if(!active)
                {
                    if (shipInSpawnRadius)
                    {
                        active = true;
                        OnShipEnter();
                    }
                }

                if (active)
                {
                    if (!shipInReactivateRadius)
                    {
                        active = false;
                        OnShipExit();
                    }
                }

                yield return new WaitForSeconds(updateInterval);
            }
        }
    }
    
    void OnShipEnter()
    {
        var currLevel = Level.current;
        if (currLevel == null)
            return;

        var bus = EventBus.Instance;
        if (bus == null)
            return;
        
        // Raised before the spawn rules are checked, so listeners hear of every entry even when
        // nothing spawns.
        bus.SpawnPointTriggered(this);

        var bossSummoned = currLevel.IsBossSummoned();
        // Boss points spawn only after a boss is summoned. Other types need normal spawning to be
        // allowed, or bossModeOnly together with a summoned boss.
        var validBossSpawn = spawnType == SpawnType.Boss && bossSummoned;
        var validNormalSpawn = spawnType != SpawnType.Boss && (currLevel.IsNormalSpawnAllowed() || (bossModeOnly && bossSummoned));
        
        if (!validBossSpawn && !validNormalSpawn)
            return;

        switch (spawnType)
        {
            case SpawnType.Boss:
                bus.SpawnBoss(this);
                break;
            case SpawnType.Chest:
                bus.SpawnChest(this);
                break;
            case SpawnType.Crew:
                break;
            case SpawnType.Passenger:
                bus.SpawnPassenger(this);
                break;
            case SpawnType.Enemy:
                bus.SpawnEnemy(this);
                break;
            case SpawnType.Merman:
                bus.SpawnMerman(this);
                break;
            case SpawnType.Scenery:
                bus.SpawnScenery(this);
                break;
        }
    }
    
    void OnShipExit()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;

        bus.SpawnPointUnTriggered(this);
    }
}
