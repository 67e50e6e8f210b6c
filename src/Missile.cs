/*
 * Steers a launched projectile toward an enemy as a homing missile. OnLaunch picks a target and
 * starts a countdown. Each physics step drops a dead target, counts down on gameplay time, turns
 * the velocity toward the target at a rate scaled by speed, and accelerates up to maxSpeed. When
 * the time runs out, the missile clears its lock flag on the target and makes the Projectile
 * explode in place.
 */
using UnityEngine;
using Torrobex.Game;
using System.Linq;

public class Missile : MonoBehaviour
{
    [SerializeField]
    float       steeringSpeed = 360;
    [SerializeField]
    float       maxSpeed = 100;
    [SerializeField]
    float       acceleration = 100;
    [SerializeField]
    float       targetLockDistance = 50;
    [SerializeField]
    float       selfDistructTime = 5f;

    BaseEnemy   currentTarget;

    Rigidbody   body;
    Projectile  projectile;

    float       timeLeft;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        projectile = GetComponent<Projectile>();
    }

    /// <summary>
    /// Faces the current velocity, so it must be called after the Rigidbody's velocity has been
    /// set.
    /// </summary>
    public void OnLaunch()
    {
        currentTarget = null;
        AcquireTarget();
        timeLeft = selfDistructTime;
        
        transform.LookAt(transform.position + body.velocity);
    }

    void FixedUpdate()
    {
        if (body == null)
            return;
        
        // Once the target dies, the missile flies straight on and keeps accelerating until its
        // timer ends.
        if (currentTarget != null && !currentTarget.Actor.IsAlive)
        {
            currentTarget = null;
        }

        timeLeft -= GameplayTime.DeltaTime;
        if (timeLeft <= 0)
        {
            SelfDestruct();
            return;
        }

        UpdateSteering();
        UpdateSpeed();
    }

    void AcquireTarget()
    {
        Level level = Level.current;
        if (level == null)
            return;

        var enemyList = level.activeEnemies.FindAll(
            x => x.gameObject.activeInHierarchy && x.Actor.IsAlive && Vector3.Distance(transform.position, x.transform.position) <= targetLockDistance
        ).OrderBy(
            x => Vector3.Distance(transform.position, x.transform.position)
        ).ToList();

        BaseEnemy freeTarget = null;
        BaseEnemy fallbackTarget = null;

        // Walks from nearest to farthest, so freeTarget is the nearest enemy without a lock;
        // if all are locked, the fallback is the farthest.
        for (int i = 0; i < enemyList.Count; ++i)
        {
            var enemy = enemyList[i];

            if (i == enemyList.Count - 1)
            {
                fallbackTarget = enemy;
            }

            if (!enemy.hasMissileLock)
            {
                freeTarget = enemy;
                break;
            }
        }


        if (freeTarget == null)
        {
            freeTarget = fallbackTarget;
        }

        if (freeTarget != null)
        {
            currentTarget = freeTarget;
            // Marks the enemy so later missiles prefer other targets; SelfDestruct clears the
            // flag.
            currentTarget.hasMissileLock = true;
        }
    }

    void UpdateSpeed()
    {
        transform.LookAt(transform.position + body.velocity);

        // Acceleration is added only while under maxSpeed, so the last step can go past it by up
        // to acceleration * DeltaTime.
        if (body.velocity.magnitude < maxSpeed)
        {
            body.velocity += transform.forward * acceleration * GameplayTime.DeltaTime;
        }
    }

    void UpdateSteering()
    {
        if (currentTarget == null)
            return;

        if (body == null)
            return;
        
        Vector3 delta, dir;
        {
            delta = currentTarget.transform.position - transform.position;
            dir = delta.normalized;
        }

        float angle = Vector3.Angle(transform.forward, dir);
        if (Mathf.Approximately(angle, 0f))
            return;
        
        // Example: steeringSpeed 360 at speed 50 with maxSpeed 100 gives 180 degrees per second,
        // which is 3.6 degrees in a 0.02 step.
        float turnRate = steeringSpeed * body.velocity.magnitude / maxSpeed;

        float rate = turnRate * GameplayTime.DeltaTime;
        // Clamped to the remaining angle, so a turn never goes past the target direction.
        rate = Mathf.Clamp(rate, -angle, angle);

        // A magnitude delta of 0 turns the velocity without changing its speed.
        body.velocity = Vector3.RotateTowards(body.velocity, dir, rate * Mathf.Deg2Rad, 0);
    }

    void SelfDestruct()
    {
        if (currentTarget != null)
        {
            currentTarget.hasMissileLock = false;
        }

        if (projectile != null)
        {
            projectile.Explode(transform.position, null);
        }
    }
}
