using UnityEngine;

public static class Vector2Extensions
{
	/// <summary>
	/// The direction's angle from the x axis towards the y axis, in degrees from 0 up to 360:
	/// (1, 0) gives 0, (0, 1) gives 90, (0, -1) gives 270.
	/// </summary>
	public static float Angle360(this Vector2 v)
	{
		float angle = (float)System.Math.Atan2(v.y, v.x) * Mathf.Rad2Deg;
		return angle < 0 ? angle + 360f : angle;
	}
}
