// Stand-in for the Unity engine: Random, seeded by InitState (System.Random underneath).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// 0 to 1, both ends included.
		public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

		// The maximum is included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// The maximum is excluded; an empty range gives min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = (float)(rng.NextDouble() * 2.0 * System.Math.PI);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
