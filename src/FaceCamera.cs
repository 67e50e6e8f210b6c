/*
 * Each LateUpdate, turns this object so its forward axis is opposite the main camera's, caching
 * Camera.main.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
	private Camera camera;

	private void LateUpdate()
	{
		if(camera == null)
		{
			camera = Camera.main;
		}

		if(camera == null) { return; }

		transform.LookAt(transform.position - camera.transform.forward);
	}
}
