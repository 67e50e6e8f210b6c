// Stand-in for the Unity engine: physics types; a non-kinematic Rigidbody falls and moves by its velocity, every query reports no hit.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		private Collider m_Collider;
		private Vector3 m_Point;
		private Vector3 m_Normal;
		private float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return 0;
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return 0;
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return new Collider[0];
		}
	}

	//______________________________________________________________________________________________

	public class Collider : Component
	{
		public bool enabled = true;

		/// <summary>
		/// A zero-size box at the object's position here, while Unity's bounds cover the collider's
		/// real extent in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position); } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	// Holds its values; when not kinematic the player loop's fixed step moves it under gravity (Engine.MoveBodies).
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		public Vector3 position { get { return transform.position; } }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Only VelocityChange has any effect here; Force, Acceleration and Impulse are
			// ignored, while Unity applies all four.
			if(mode == ForceMode.VelocityChange) { velocity += force; }
		}

		/// <summary>
		/// An empty body: torque never turns the body here, unlike Unity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
		}
	}
}
