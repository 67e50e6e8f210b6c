// Stand-in for the Unity engine: navigation; no nav mesh is built, so no position is found on one, and an agent walks straight.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		private Vector3 m_Position;

		public Vector3 position { get { return m_Position; } }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = default(NavMeshHit);
			return false;
		}
	}

	// Once placed (Warp) and while enabled, it is on the mesh and walks straight toward its destination at its speed each
	// frame (Engine.MoveAgents), stopping at it; Stop holds it and Resume lets it go on.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		private Vector3 destination;
		private bool placed;
		private bool held;
		private Vector3 lastVelocity;

		public bool isOnNavMesh { get { return placed && enabled; } }
		public Vector3 velocity { get { return lastVelocity; } }
		public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return isOnNavMesh;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			destination = newPosition;
			placed = true;
			return true;
		}

		public void Stop() { held = true; }

		public void Resume() { held = false; }

		internal void Walk(float deltaTime)
		{
			lastVelocity = Vector3.zero;
			if(!isOnNavMesh || held || deltaTime <= 0f) { return; }
			Vector3 way = destination - transform.position;
			Vector3 next = way.magnitude <= speed * deltaTime ? destination : transform.position + way.normalized * speed * deltaTime;
			lastVelocity = (next - transform.position) / deltaTime;
			transform.position = next;
		}
	}
}
