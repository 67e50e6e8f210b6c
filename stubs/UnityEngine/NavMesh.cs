// Stand-in for the Unity engine: navigation; there is no nav mesh, so nothing is found or walked.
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

	// Holds its destination; off any nav mesh, so it never moves.
	public class NavMeshAgent : Behaviour
	{
		public float stoppingDistance;
		private Vector3 destination;

		public bool isOnNavMesh { get { return false; } }
		public Vector3 velocity { get { return Vector3.zero; } }
		public float remainingDistance { get { return 0f; } }

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return false;
		}

		public bool Warp(Vector3 newPosition) { return false; }

		public void Stop() {}

		public void Resume() {}
	}
}
