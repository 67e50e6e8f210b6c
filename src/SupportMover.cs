/*
 * Moves a support unit with a NavMeshAgent in one of two modes. It either follows a target at a
 * fixed offset in the target's local space, re-aimed every physics step, or heads to an attack
 * spot near an enemy. FollowTarget sets followTarget; ApproachTarget clears it so FixedUpdate
 * stops steering toward the follow point. IsStopped reports arrival from the agent's speed and
 * remaining distance.
 */
using UnityEngine;

public class SupportMover : BaseMover
{
    [SerializeField]
    private Vector3 positionDelta;

    private UnityEngine.AI.NavMeshAgent navMeshAgent;
    private Rigidbody body;
    private Transform followTarget;

    private void  Awake()
    {
        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        body = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        if (navMeshAgent != null)
        {
            // Warp places the agent at the unit's current position before any destination is set.
            navMeshAgent.Warp(transform.position);
        }
    }

    private void FixedUpdate()
    {
        if (followTarget == null)
        {
            return;
        }

        if (navMeshAgent != null && navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.SetDestination(CalcDestination());
        }
    }

    public override void FollowTarget(Transform newTarget)
    {
        followTarget = newTarget;

        if (navMeshAgent != null && navMeshAgent.enabled && navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.Resume();

            navMeshAgent.SetDestination(CalcDestination());
        }
    }

    private Vector3 CalcDestination()
    {
        if (followTarget == null)
        {
            return transform.position;
        }

        // positionDelta is in the target's local space, so the follow point turns and moves with
        // the target. For example, (0,0,-2) is two units behind it at unit scale.
        return followTarget.TransformPoint(positionDelta);
    }

    public override void ApproachTarget(Transform attackTarget, float range)
    {
        followTarget = null;
        Vector3 attackPos = FindAttackSpot(attackTarget, range);

        if (navMeshAgent != null && navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.Resume();

            navMeshAgent.SetDestination(attackPos);
        }
    }

    public override void Stop()
    {
        if (navMeshAgent == null)
        {
            return;
        }

        navMeshAgent.Stop();
    }

    public override bool IsStopped()
    {
        // With no Rigidbody the unit counts as moving, and off the NavMesh it counts as stopped.
        if (body == null)
        {
            return false;
        }

        if (!navMeshAgent.isOnNavMesh)
        {
            return true;
        }

        // Stopped means speed under 0.1 and remaining distance within 0.1 of the stopping
        // distance.
        return navMeshAgent.velocity.magnitude < 0.1f && navMeshAgent.remainingDistance < navMeshAgent.stoppingDistance + 0.1f;
    }

    private Vector3 FindAttackSpot(Transform attackTarget, float range)
    {
        if (attackTarget == null)
        {
            return transform.position;
        }

        Vector3 dirToMe = (transform.position - attackTarget.position);

        // Raycasts hit only the Player layer, so a direction counts as blocked only by colliders
        // on that layer.
        int mask = 1 << LayerMask.NameToLayer("Player");

        float angle = 0;
        float angleStep = 45;

        int step = 0;

        // Each pass casts from the target toward a rotated copy of the unit's current offset, for
        // the length of that offset, and takes the first direction with no hit. If every direction
        // is blocked, the last one tried is kept.
        while (Mathf.Abs(angle) < 180)
        {
            dirToMe = Quaternion.AngleAxis(angle, Vector3.up) * (transform.position - attackTarget.position);

            if (!Physics.Raycast(attackTarget.position, dirToMe, dirToMe.magnitude, mask))
            {
                break;
            }

            step++;
            // Each step moves the angle further than the last and flips direction: +45, then -90,
            // then +135, so the directions tried are 0, 45, -45, 90, -90, 135 and -135 degrees
            // from the side this unit is on before the loop ends at |angle| 180.
            angle += angleStep * step * (step % 2 <= 0 ? -1 : 1);
        }

        // The spot lies range units from the target along the chosen direction. For example, range
        // 3 puts it 3 units from the target however far away this unit is.
        return attackTarget.position + dirToMe.normalized * range;
    }

    private void OnRenderObject()
    {
    }
}
