/*
 * Orbits the camera around a target on a circle of set radius and height. The angle is driven by
 * touch drags and, after release, by a fling that slows down. A drag projects the finger onto the
 * horizontal plane through the target and turns the angle by the angle swept. Angles recorded
 * while dragging are averaged into a release speed, which deceleration then reduces each frame.
 * Update skips the base flight and places the camera directly every frame, and allowedDirection
 * can limit turning to one direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeRotateCam : CameraMode
{
	public enum Direction
	{
		Both,
		Left,
		Right
	}

	public float distance = 0.0f;
	public float height = 0.0f;
	[HideInInspector]
	public Direction allowedDirection = Direction.Both;
	
	private Transform target;
	private Vector3 cachedPos = Vector3.zero;

	/// <summary>
	/// These are up to five recent samples of frame delta time and angle, used to estimate the
	/// release speed.
	/// </summary>
	private struct TimePoint { public float time; public float value; }
	private readonly Queue<TimePoint> anglePoints = new Queue<TimePoint>();
	
	private bool dragging = false;
	private Vector2 prevTouchPos = Vector2.zero;
	private float angleVel = 0.0f;

	public float currAngle = -45.0f;
	public float sensitivity = 1f;
	public float deceleration = -180f;
	public float maxVelocity = 180f;

	public FreeRotateCam(ShipCamera camera)
	{
		transform = camera.transform;
	}

	public override void Start(Transform lookTarget, Transform followTarget)
	{
		target = lookTarget;
	}

	public override void Update()
	{
		UpdateAngle();
		ForceEndFly();
	}

	private void UpdateAngle()
	{
		if (dragging)
		{
			// Each frame stores its delta time together with the angle in that frame, so the queue
			// covers the last five dragged frames.
			anglePoints.Enqueue(new TimePoint { time = GameplayTime.DeltaTime, value = currAngle  });
            while (anglePoints.Count > 5)
			{
				anglePoints.Dequeue();
			}
		}
		else
		{
			// Deceleration is negative, so adding it times the sign pulls the speed toward zero
			// from either side, and a step that would cross zero sets the speed to 0 instead; e.g.
			// 90 deg/s with -180 and 0.02 s gives 86.4. At zero, Mathf.Sign returns 1, so the
			// speed dips negative and the same check resets it to 0.
			float sign = Mathf.Sign(angleVel);
			angleVel += sign * deceleration * GameplayTime.DeltaTime;

			if (!Mathf.Approximately(Mathf.Sign(angleVel), sign))
			{
				angleVel = 0.0f;
			}

			if (Mathf.Abs(angleVel) > 0.0f)
			{
				if (allowedDirection == Direction.Both ||
					(allowedDirection == Direction.Left && angleVel < 0.0f) ||
					(allowedDirection == Direction.Right && angleVel > 0.0f))
				{
					currAngle += angleVel * GameplayTime.DeltaTime;
					// Repeat wraps the angle into the range 0 to 360.
					currAngle = Mathf.Repeat(currAngle, 360.0f);
				}
			}
		}
	}

	protected override Vector3 CalcPosition()
	{
		if (target == null)
		{
			return Vector3.zero;
		}

		// The angle is measured in the XZ plane from +X toward +Z; e.g. 90 degrees at distance 10
		// puts the camera 10 units along +Z from the target.
		cachedPos.x = target.position.x + distance * Mathf.Cos(currAngle * Mathf.Deg2Rad);
		cachedPos.y = target.position.y + height;
		cachedPos.z = target.position.z + distance * Mathf.Sin(currAngle * Mathf.Deg2Rad);

		return cachedPos;
	}

	protected override Quaternion CalcRotation()
	{
		Vector3 lookAt = target.position - CalcPosition();
		return Quaternion.LookRotation(lookAt);
	}

	public override void OnTouchDown(Vector2 screenPos)
	{
		dragging = true;
		angleVel = 0.0f;
		anglePoints.Clear();

		if (target != null)
		{
			// The start point is taken from Input.mousePosition rather than screenPos, matching
			// what the drag handler reads.
			prevTouchPos = Input.mousePosition;
		}
	}

	public override void OnTouchUp(Vector2 screenPos)
	{
		if (!dragging)
		{
			return;
		}

		dragging = false;
		CalcAngleVel();
	}

	public override void OnTouchDrag(Vector2 screenPos)
	{
		if (!dragging)
		{
			return;
		}

		if (target == null)
		{
			return;
		}
		
        Vector3 prevPos = MouseToWorldPos(prevTouchPos) - target.position;
        Vector3 currPos = MouseToWorldPos(Input.mousePosition) - target.position;

        // Vector3.Angle has no sign, so the Y of the cross product, which gives the turn direction
        // about the vertical axis, supplies it.
        float deltaAngle = Vector3.Angle(prevPos, currPos);
        float angleMult = Mathf.Sign(Vector3.Cross(prevPos, currPos).y);
        float angleApplied = deltaAngle * angleMult * sensitivity;

        // A drag in a blocked direction is dropped, but prevTouchPos still moves on, so it does
        // not build up.
        if (allowedDirection == Direction.Both ||
            (allowedDirection == Direction.Left && angleApplied < 0.0f) ||
            (allowedDirection == Direction.Right && angleApplied > 0.0f))
        {
            currAngle += angleApplied;
        }

        prevTouchPos = Input.mousePosition;
    }

	private Vector3 MouseToWorldPos(Vector2 mousePos)
	{
		Vector3 resPos = Vector3.zero;
		if (target == null)
		{
			return resPos;
		}

		Ray camRay = Camera.main.ScreenPointToRay(mousePos);
		Plane plane = new Plane(Vector3.up, target.position);

		float rayDist = 0.0f;
		// A ray parallel to the plane or pointing away from it misses, and the result stays at the
		// world origin.
		if (plane.Raycast(camRay, out rayDist))
		{
			resPos = camRay.GetPoint(rayDist);
		}

		return resPos;
	}

	private void CalcAngleVel()
	{
		if (anglePoints.Count < 2)
		{
			angleVel = 0.0f;
			return;
		}

		// Each step's speed is the angle change divided by the later sample's delta time. The head
		// is compared with itself first and adds 0, so dividing by Count - 1 averages only real
		// steps; e.g. angles 0, 2 and 5 at 0.02 s each give 100 and 150 deg/s, averaging 125.
		TimePoint prev = anglePoints.Peek();
		float sum = 0.0f;

		foreach (TimePoint tp in anglePoints)
		{
			float deltaDeg = tp.value - prev.value;
			float degPerSec = deltaDeg / tp.time;
			sum += degPerSec;
			prev = tp;
		}

        angleVel = Mathf.Clamp(sum / (anglePoints.Count - 1), -maxVelocity, maxVelocity);
    }
}
