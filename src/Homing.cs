/*
 * Steers this object's NavMeshAgent toward the nearest enemy within homingMaxRadius, asking the
 * current level again on each physics step until a target is reached.
 */
using UnityEngine;

using UnityEngine.AI;

public class Homing : MonoBehaviour
{
	private const float distanceThreshold = 1f;

	private NavMeshAgent navMeshAgent;

	private BaseEnemy currentEnemy;

	public float homingMaxRadius = 30f;
	private void Awake()
	{
		navMeshAgent = GetComponent<NavMeshAgent>();
	}

	private void Start()
	{
		if (navMeshAgent != null)
		{
			navMeshAgent.Warp(transform.position);
		}
		ChooseCurrentEnemy();
	}

	private void FixedUpdate()
	{
		UpdateHoming();
	}

	private void UpdateHoming()
	{
		// Only a live target within one unit is kept; otherwise the nearest enemy is chosen again
		// and the destination is reset to its current position.
		if (currentEnemy != null && 
			currentEnemy.Actor.IsAlive && 
			Vector3.Distance(transform.position, currentEnemy.transform.position) <= distanceThreshold)
		{
			return;
		}
		ChooseCurrentEnemy();
	}

	private void ChooseCurrentEnemy()
	{
		if (navMeshAgent == null)
		{
			return;
		}
		currentEnemy = Level.current.NearestEnemy(transform.position, homingMaxRadius);
		if (currentEnemy != null)
		{
			navMeshAgent.SetDestination(currentEnemy.transform.position);
		}
	}
}
