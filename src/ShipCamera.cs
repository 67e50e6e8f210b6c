/*
 * Owns the game camera and its camera modes, and each LateUpdate runs only the current mode,
 * except while a DOTween tween is moving the camera. Awake builds all modes, starts free rotate
 * around the serialized default target, then applies ShipCameraConfig for offset, field of view
 * and free-rotate feel. Level touch events are passed to the current mode, and EventBus boss-intro
 * events switch to the BossIntro mode and back. The follow offset is shared state: setting it also
 * recomputes the free-rotate radius and height.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class ShipCamera : MonoBehaviour
{
	public enum CameraModes
	{
		FreeRoate,
		Follow,
		FirstPerson,
		BossIntro
	}

	[SerializeField]
	private Camera thisCamera = null;
	[SerializeField]
	public Camera uiCamera = null;
	[SerializeField]
	public Camera spriteCamera = null;
	[SerializeField]
	private Transform target = null;

	[SerializeField]
	private bool editorLookAt = false;
	[SerializeField]
	private bool editorFollow = false;

	private Fisheye fishEye;

	private FreeRotateCam freeRotateMode;
	public FreeRotateCam FreeRotateMode
	{
		get { return freeRotateMode; }
	}

	private FollowCam followMode;
	private CameraMode currentMode;

	private FirstPersonCam firstPersonMode;

	private BossIntroCam bossIntroCam;

	public Transform DefaultTarget
	{
		get { return target; }
	}

	public Vector3 Offset
	{
		get { return followMode.offset; }
		set
		{
			// Writing the offset also rebuilds the free-rotate orbit from it, so the two modes
			// stay in step.
			followMode.offset = value;
			InitFreeModeParams();
		}
	}

	public float FishEyeX
	{
		get { return fishEye.strengthX; }
		set { fishEye.strengthX = value; }
	}

	public float FishEyeY
	{
		get { return fishEye.strengthY; }
		set { fishEye.strengthY = value; }
	}

	public float Fov
	{
		get { return thisCamera.fieldOfView; }
		set { thisCamera.fieldOfView = value; }
	}

	public bool Orthographic
	{
		get { return thisCamera.orthographic; }
		set { thisCamera.orthographic = value; }
	}

	private void Awake()
	{
		fishEye = GetComponent<Fisheye>();

		freeRotateMode = new FreeRotateCam(this);
		followMode = new FollowCam(this);
		firstPersonMode = new FirstPersonCam(this);
		bossIntroCam = new BossIntroCam(this);

		// currentMode must be set before LoadFromConfig, which ends by updating it.
		currentMode = freeRotateMode;
		currentMode.Start(target, null);

		LoadFromConfig();
	}

	private void OnEnable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
		{
			return;
		}

		eventBus.OnStartBossIntro += OnStartBossIntro;
		eventBus.OnBossIntroCompleted += OnBossIntroCompleted;
	}

	private void OnDisable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
		{
			return;
		}

		eventBus.OnStartBossIntro -= OnStartBossIntro;
		eventBus.OnBossIntroCompleted -= OnBossIntroCompleted;
	}

	private void Start()
	{
		// Touch events are hooked in Start, and only when a level exists.
		if (Level.current == null)
		{
			return;
		}

		Level.current.onTouchDown += OnTouchDown;
		Level.current.onTouchUp += OnTouchUp;
		Level.current.onTouchDrag += OnTouchDrag;
	}

	private void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		
		if (HandledByEditor())
		{
			return;
		}

		if (currentMode == null)
		{
			return;
		}

		// While a DOTween tween drives this transform, the mode is not updated, so the two do not
		// both set the pose.
		if (DOTween.IsTweening(transform, false))
		{
			return;
		}
		
		currentMode.Update();
	}

	public Vector3 GetOffscreenOffset()
	{
		Vector3 shipPos = Level.current.TheShip.transform.position;
		Vector3 camPos = Camera.main.transform.position;
		camPos.y = shipPos.y;

		// The main camera's position, taken at ship height, snaps to the nearest NavMesh point
		// within 3 units if one exists. The result is its offset from the ship, with Y replaced by
		// the ship's height.
		NavMeshHit hit;
		if (NavMesh.SamplePosition(camPos, out hit, 3, NavMesh.AllAreas))
		{
			camPos = hit.position;
		}

		Vector3 res = camPos - shipPos;
		res.y = shipPos.y;
		return res;
	}

	public void SwitchToDefault()
	{
		// While following, a switch to default is ignored; otherwise the camera returns to free
		// rotate around the default target.
		if (currentMode == followMode)
		{
			return;
		}

		SetCameraMode(CameraModes.FreeRoate, target, null);
    }

	public void SetCameraMode(CameraModes mode, Transform lookTarget, Transform followTarget)
	{
		CameraMode newMode = TranslateMode(mode);

		// The old mode is stopped before the new one starts, so it can drop its event handlers;
		// switching to the mode already in use restarts it.
		currentMode.Stop();

		currentMode = newMode;
		currentMode.Start(lookTarget, followTarget);
	}
    
	public void ForceEndFly()
	{
		if (currentMode == null)
		{
			return;
		}

		currentMode.ForceEndFly();
	}

	private CameraMode TranslateMode(CameraModes mode)
	{
		CameraMode res;

		switch (mode)
		{
			case CameraModes.FreeRoate: res = freeRotateMode; break;
			case CameraModes.Follow: res = followMode; break;
			case CameraModes.FirstPerson: res = firstPersonMode; break;
			case CameraModes.BossIntro: res = bossIntroCam; break;
			// Unknown values fall back to the follow mode.
			default: res = followMode; break;
		}

		return res;
	}

	private void InitFreeModeParams()
	{
		if (freeRotateMode == null)
		{
			return;
		}

		if (followMode == null)
		{
			return;
		}

		// The radius is the horizontal length of the follow offset and the height is its Y; e.g.
		// an offset of (3, 8, 4) gives distance 5 and height 8.
		freeRotateMode.distance = Mathf.Sqrt(followMode.offset.x * followMode.offset.x + followMode.offset.z * followMode.offset.z);
		freeRotateMode.height = followMode.offset.y;
	}

	public void LoadFromConfig()
	{
		if (thisCamera == null)
		{
			return;
		}

		ShipCameraConfig config = ShipCameraConfig.GetInstance();

		Offset = config.offset;

		if (freeRotateMode != null)
		{
			freeRotateMode.sensitivity = config.freeCamSensitivity;
			freeRotateMode.deceleration = config.freeCamDeceleration;
			freeRotateMode.maxVelocity = config.freeCamMaxVelocity;
		}

		InitFreeModeParams();

		thisCamera.fieldOfView = config.fov;

		// One update of the current mode applies the new settings without waiting for LateUpdate.
		currentMode.Update();
	}

	public void SaveToConfig()
	{
		// The camera's present offset from the target is captured first, so the saved offset
		// matches the current view.
		UpdateOffset();

		ShipCameraConfig config = ShipCameraConfig.GetInstance();
		config.offset = Offset;
		config.fov = thisCamera.fieldOfView;
	}

	private void OnTouchDown(Vector2 screenPos)
	{
		if (currentMode != null)
		{
			currentMode.OnTouchDown(screenPos);
        }
	}

	private void OnTouchUp(Vector2 screenPos)
	{
		if (currentMode != null)
		{
			currentMode.OnTouchUp(screenPos);
        }
	}

	private void OnTouchDrag(Vector2 screenPos)
	{
		if (currentMode != null)
		{
			currentMode.OnTouchDrag(screenPos);
        }
	}

	private void OnStartBossIntro(BaseEnemy boss)
	{
		SetCameraMode(CameraModes.BossIntro, boss.transform, null);
	}

	private void OnBossIntroCompleted()
	{
        SwitchToDefault();
	}
	
	private bool HandledByEditor()
	{
		return false;
	}

	private void UpdateOffset()
	{
		if (target == null)
		{
			return;
		}

		Offset = transform.position - target.position;
	}
}
