// Stand-in for Unity's standard image effects (UnityStandardAssets.ImageEffects): their settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		private Material m_Material;

		/// <summary>
		/// The effect's material, made the first time it is asked for.
		/// </summary>
		protected Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
				}
				return m_Material;
			}
		}
	}

	public class Fisheye : MonoBehaviour
	{
		public float strengthX = 0.05f;
		public float strengthY = 0.05f;
	}

	public static class ImageEffects
	{
		/// <summary>
		/// Would draw source into destination twisted about center; no image is drawn here.
		/// </summary>
		public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
		{
		}
	}
}
