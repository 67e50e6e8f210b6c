// Stand-in for the Unity engine: renderers, materials, textures and sprites; nothing is drawn.
namespace UnityEngine
{
	public enum MotionVectorGenerationMode
	{
		Camera = 0,
		Object = 1,
		ForceNoMotion = 2
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class RenderTexture : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class MeshFilter : Component
	{
	}

	public class Renderer : Component
	{
		private Material m_Material;

		public int sortingOrder;
		public MotionVectorGenerationMode motionVectorGenerationMode;

		// The renderer's own material, made on first use.
		public Material material
		{
			get
			{
				if(m_Material == null) { m_Material = new Material(); }
				return m_Material;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public bool skinnedMotionVectors = true;
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
	}
}
