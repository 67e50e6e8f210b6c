// Stand-in for the Unity engine: Matrix4x4, Ray, Plane, Bounds, LayerMask, AnimationCurve.
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Row-major: m[row * 4 + column].
		private float[] m;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
			Vector3 c1 = q * new Vector3(0f, s.y, 0f);
			Vector3 c2 = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 r = new Matrix4x4();
			r.m = new float[]
			{
				c0.x, c1.x, c2.x, pos.x,
				c0.y, c1.y, c2.y, pos.y,
				c0.z, c1.z, c2.z, pos.z,
				0f, 0f, 0f, 1f
			};
			return r;
		}

		public Vector4 GetColumn(int index)
		{
			float[] a = m ?? new float[16];
			return new Vector4(a[index], a[4 + index], a[8 + index], a[12 + index]);
		}

		// Gauss-Jordan elimination; a singular matrix gives all zeros.
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for(int r = 0; r < 4; r++)
				{
					for(int c = 0; c < 4; c++) { a[r, c] = m == null ? 0.0 : m[r * 4 + c]; }
					a[r, 4 + r] = 1.0;
				}
				Matrix4x4 res = new Matrix4x4();
				res.m = new float[16];
				for(int col = 0; col < 4; col++)
				{
					int pivot = col;
					for(int r = col + 1; r < 4; r++)
					{
						if(Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) { pivot = r; }
					}
					if(Math.Abs(a[pivot, col]) < 1e-12) { return res; }
					for(int c = 0; c < 8; c++)
					{
						double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
					}
					double p = a[col, col];
					for(int c = 0; c < 8; c++) { a[col, c] /= p; }
					for(int r = 0; r < 4; r++)
					{
						if(r == col) { continue; }
						double f = a[r, col];
						for(int c = 0; c < 8; c++) { a[r, c] -= f * a[col, c]; }
					}
				}
				for(int r = 0; r < 4; r++)
				{
					for(int c = 0; c < 4; c++) { res.m[r * 4 + c] = (float)a[r, 4 + c]; }
				}
				return res;
			}
		}
	}

	//______________________________________________________________________________________________

	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		internal Vector3 origin { get { return m_Origin; } }
		internal Vector3 direction { get { return m_Direction; } }

		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}

	//______________________________________________________________________________________________

	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// Distance along the ray to the plane; false when parallel or behind the origin.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if(Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	//______________________________________________________________________________________________

	public struct Bounds
	{
		private Vector3 m_Center;

		internal Bounds(Vector3 center) { m_Center = center; }

		public Vector3 center { get { return m_Center; } }
	}

	//______________________________________________________________________________________________

	public struct LayerMask
	{
		// The engine's built-in layers; a project defines no others here.
		private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		/// <summary>
		/// Unity also returns the index of layers named in the project's settings; here any name
		/// but the six built-in ones gives -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if(string.IsNullOrEmpty(layerName)) { return -1; }
			return Array.IndexOf(builtIn, layerName);
		}
	}

	//______________________________________________________________________________________________

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		// Hermite between the neighbouring keys; clamped before the first and after the last.
		public float Evaluate(float time)
		{
			if(keys == null || keys.Length == 0) { return 0f; }
			if(time <= keys[0].time) { return keys[0].value; }
			Keyframe last = keys[keys.Length - 1];
			if(time >= last.time) { return last.value; }
			int i = 1;
			while(keys[i].time < time) { i++; }
			Keyframe k0 = keys[i - 1];
			Keyframe k1 = keys[i];
			float dt = k1.time - k0.time;
			if(dt <= 0f) { return k1.value; }
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}
	}
}
