// Stand-in for the Unity engine: the UnityEngine.Rendering namespace, which src/ names in a using and takes nothing from.
namespace UnityEngine.Rendering
{
	internal static class RenderingNamespace
	{
	}
}
