using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves an actor over the water on the horizontal plane: after a target it follows, or up to
/// attack range of a target it approaches. It also keeps the path and waypoint the actor is
/// heading for, and takes push-backs from explosions.
/// </summary>
public class BaseMover : MonoBehaviour
{
	[SerializeField]
	protected float speed = 5f;
	[Tooltip("Degrees per second.")]
	[SerializeField]
	protected float turnSpeed = 180f;
	[Tooltip("Distance at which a point counts as reached.")]
	[SerializeField]
	protected float arriveDistance = 1f;
	[SerializeField]
	private float pushBackDuration = 0.5f;

	protected WaypointPath path = null;
	protected Waypoint currentWp = null;

	Transform target = null;
	float targetRange = 0f;

	public WaypointPath GetPath()
	{
		return path;
	}

	/// <summary>
	/// The waypoint the actor is heading for, or null without a path.
	/// </summary>
	public Waypoint GetCurrentWaypoint()
	{
		return currentWp;
	}

	/// <summary>
	/// Heads for the waypoint nearest to where the actor is now, e.g. after a respawn.
	/// </summary>
	public void ResetCurrentWp()
	{
		currentWp = path != null ? path.GetNearest(transform.position) : null;
	}

	public virtual void SetPath(WaypointPath newPath)
	{
		path = newPath;
		ResetCurrentWp();
	}

	public virtual void FollowPath()
	{
	}

	public virtual void FollowTarget(Transform newTarget)
	{
		target = newTarget;
		targetRange = arriveDistance;
	}

	public virtual void ApproachTarget(Transform attackTarget, float range)
	{
		target = attackTarget;
		targetRange = range;
	}

	public virtual void Stop()
	{
		target = null;
	}

	public virtual bool IsStopped()
	{
		return target == null || FlatDistance(target.position) <= targetRange;
	}

	public virtual void SlowDown(bool slow)
	{
	}

	/// <summary>
	/// Pushes the actor straight away from the blast, harder the nearer it is: at half the radius
	/// it moves half the force.
	/// </summary>
	public void PushBack(float force, Vector3 position, float radius)
	{
		Vector3 dir = transform.position - position;
		dir.y = 0f;
		float dist = dir.magnitude;
		if (dist > radius)
		{
			return;
		}

		float strength = radius > 0f ? force * (1f - dist / radius) : force;
		Vector3 away = dist > 0f ? dir / dist : transform.forward;
		transform.DOMove(transform.position + away * strength, pushBackDuration);
	}

	protected virtual void Update()
	{
		if (target == null)
		{
			return;
		}
		if (FlatDistance(target.position) > targetRange)
		{
			MoveTowards(target.position, speed);
		}
	}

	protected float FlatDistance(Vector3 point)
	{
		Vector3 dir = point - transform.position;
		dir.y = 0f;
		return dir.magnitude;
	}

	/// <summary>
	/// One frame's step towards the point, turning to face it; never overshoots.
	/// </summary>
	protected void MoveTowards(Vector3 point, float moveSpeed)
	{
		Vector3 dir = point - transform.position;
		dir.y = 0f;
		float dist = dir.magnitude;
		if (dist <= 0f)
		{
			return;
		}

		float step = Mathf.Min(moveSpeed * Time.deltaTime, dist);
		transform.position = transform.position + dir / dist * step;
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), turnSpeed * Time.deltaTime);
	}
}
