/*
 * Base for camera behaviours: subclasses supply a wanted position and rotation, and Update flies
 * the camera toward them at a fixed speed, then sets them exactly once they are within one step.
 * When a flight ends, OnSnappingFinish lets the subclass react. Start, Stop and the touch hooks do
 * nothing here and are overridden where needed.
 */
using UnityEngine;

public class CameraMode
{
	protected Transform transform;
	protected const float snapSpeed = 100.0f;

	private bool snapping = false;
	private float fullSnapTime = 0.0f;
	private float currSnapTime = 0.0f;
	private Vector3 snapStartPos = Vector3.zero;
	private Quaternion snapStartRot = Quaternion.identity;

	public CameraMode()
	{

	}

	public virtual void Start(Transform lookTarget, Transform followTarget)
	{

	}

	public virtual void Stop()
	{
		
	}

	public virtual void Update()
	{
		Vector3 targetPos = CalcPosition();
		Quaternion targetRot = CalcRotation();

		Vector3 posApplied = targetPos;
		Quaternion rotApplied = targetRot;

		Vector3 toTarget = targetPos - transform.position;
		float targetDist = toTarget.magnitude;
		// This is how far the camera may move this frame; e.g. at 100 units per second and a 0.02
		// s delta it is 2 units.
		float stepDist = snapSpeed * GameplayTime.DeltaTime;

		if (targetDist > stepDist)
		{
			snapping = true;

			posApplied = transform.position + toTarget.normalized * stepDist;
			targetDist = Vector3.Distance(targetPos, posApplied);
			// The rotation speed is chosen so the remaining angle closes in the time the remaining
			// distance takes at snapSpeed, so position and rotation arrive together; e.g. 10 units
			// and 90 degrees left give 0.1 s and 900 degrees per second.
			float fullRotTime = targetDist / snapSpeed;
			float rotSpeed = Quaternion.Angle(transform.rotation, targetRot) / fullRotTime;
			rotApplied = Quaternion.RotateTowards(transform.rotation, targetRot, rotSpeed * GameplayTime.DeltaTime);
		}
		else if (snapping)
		{
			snapping = false;
			OnSnappingFinish();
		}

		transform.position = posApplied;
		transform.rotation = rotApplied;
	}

	/// <summary>
	/// Sets the wanted pose at once with no flight, and leaves the snapping flag as it is.
	/// </summary>
	public void ForceEndFly()
	{
		transform.position = CalcPosition();
		transform.rotation = CalcRotation();
	}

	protected void InitSnap()
	{
		snapStartPos = transform.position;
		snapStartRot = transform.rotation;

		fullSnapTime = Vector3.Distance(snapStartPos, CalcPosition()) / snapSpeed;
		currSnapTime = 0.0f;
	}

	protected virtual Vector3 CalcPosition()
	{
		return Vector3.zero;
	}

	protected virtual Quaternion CalcRotation()
	{
		return Quaternion.identity;
	}

	public virtual void OnSnappingFinish() {}

	public virtual void OnTouchDown(Vector2 screenPos) {}
	public virtual void OnTouchUp(Vector2 screenPos) {}
	public virtual void OnTouchDrag(Vector2 screenPos) {}
}
