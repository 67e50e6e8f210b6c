using UnityEngine;

/// <summary>
/// Camera vignette settings: how strongly the screen edges darken, and in which colour.
/// </summary>
public class Vignette : MonoBehaviour
{
	[Range(0f, 1f)]
	public float intensity = 0.3f;
	public Color vignetteColor = Color.black;
}
