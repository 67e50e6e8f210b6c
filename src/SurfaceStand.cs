using UnityEngine;

/// <summary>
/// Keeps an object standing on the water surface, with ripples around it while it is in the
/// water.
/// </summary>
public class SurfaceStand : MonoBehaviour
{
	[SerializeField]
	private GameObject ripples = null;
	[SerializeField]
	private float waterLevel = 0f;

	/// <summary>
	/// In the water the object is set at the water level; on land it keeps its height.
	/// </summary>
	public void Place()
	{
		bool onWater = HSUtil.IsOnWater(transform.position);
		if (onWater)
		{
			Vector3 pos = transform.position;
			pos.y = waterLevel;
			transform.position = pos;
		}
		ShowRipples(onWater);
	}

	public void ShowRipples(bool show)
	{
		if (ripples != null)
		{
			ripples.SetActive(show);
		}
	}
}
