using UnityEngine;

/// <summary>
/// Holds the ship light values that the level shaders read; the ship sets them every frame.
/// </summary>
public class ShaderParameters : MonoBehaviour
{
	public Vector3 ShipLightPos { get; set; }
	public Color ShipLightColor { get; set; }
	public float ShipLightIntensity { get; set; }
	public float ShipLightDistance { get; set; }
}
