/*
 * Debug panel that ties on-screen controls to the main camera's ShipCamera and to object scales.
 * Start finds the ShipCamera, seeds sliders from the live camera and prefab values, and shows only
 * the camera group. Update then writes the camera offset, FOV, projection, fish-eye and size
 * values into labels each frame. The public Change methods read one control and write its value to
 * the camera or the ship. ShowGroup and ShowNavGroup hide every panel of their kind and then show
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelTest : MonoBehaviour
{
    [SerializeField]
    private Ship theShip;

    [SerializeField]
    private GameObject chestPrefab;

    [SerializeField]
    private GameObject crewPrefab;

    [SerializeField]
    private Text speedText;

    [SerializeField]
    private Text cameraOffsetsText;

    [SerializeField]
    private Text cameraFovText;

    [SerializeField]
    private Slider cameraFovSlider;

    [SerializeField]
    private Toggle cameraPerspToggle;

    [SerializeField]
    private Text cameraPerspText;

    [SerializeField]
    private Text fishEyeXTxt;

    [SerializeField]
    private Text fishEyeYTxt;

    [SerializeField]
    private Slider fishEyeXSlider;

    [SerializeField]
    private Slider fishEyeYSlider;

    [SerializeField]
    private Dropdown shipReaction;

    [SerializeField]
    private Dropdown swipes;

    [SerializeField]
    private Slider shipSize;

    [SerializeField]
    private Slider crewSize;

    [SerializeField]
    private Slider chestSize;

    [SerializeField]
    private Text shipSizeTxt;

    [SerializeField]
    private Text crewSizeTxt;

    [SerializeField]
    private Text chestSizeTxt;

    [SerializeField]
    private Dropdown pickupCameraMode;

    [SerializeField]
    private Slider pickupCameraD;
    [SerializeField]
    private Slider pickupCameraH;

    [SerializeField]
    private Text pickupCameraDTxt;
    [SerializeField]
    private Text pickupCameraHTxt;

    [SerializeField]
    private Dropdown battleCameraMode;

    [SerializeField]
    private Slider battleCameraD;
    [SerializeField]
    private Slider battleCameraH;

    [SerializeField]
    private Text battleCameraDTxt;
    [SerializeField]
    private Text battleCameraHTxt;

    [SerializeField]
    private Dropdown shipBattleMove;

    [SerializeField]
    private Dropdown enemiesBattleMove;

    [SerializeField]
    private Dropdown enemyCount;

    [SerializeField]
    private GameObject groupNavBtns;

    [SerializeField]
    private GameObject groupNavBtns1;

    [SerializeField]
    private GameObject groupCam;

    [SerializeField]
    private GameObject groupSpeed;

    [SerializeField]
    private GameObject groupFisheye;

    [SerializeField]
    private GameObject groupShipmove;

    [SerializeField]
    private GameObject groupSwipes;

    [SerializeField]
    private GameObject groupSizes;

    [SerializeField]
    private GameObject groupPickupCamera;
    [SerializeField]
	private GameObject groupBattleMove, groupBattleCamera, groupEnemyCount;

    /// <summary>
    /// Found once in Start on Camera.main. Many methods return early while it is null, which leaves
    /// those controls with no effect.
    /// </summary>
    private ShipCamera shipCamera;

    /// <summary>
    /// Both start at 1. InitSizes replaces each with its prefab's x scale when the prefab is
    /// assigned. The crew and chest sliders overwrite them later, and UpdateSizes shows them.
    /// </summary>
    private float chestsScale = 1.0f;

    private float crewsScale = 1.0f;

    private void Start()
    {
        shipCamera = Camera.main.GetComponent <ShipCamera>();
        // Setting Slider.value raises its onValueChanged event, so any callback wired to this
        // slider runs once with the camera's own FOV.
        if(cameraFovSlider != null && shipCamera != null)
        {
            cameraFovSlider.value = shipCamera.Fov;
        }
        // These run after shipCamera is assigned because several of them read from it.
        InitFishEye();
        InitReaction();
        InitSwipes();
        InitSizes();
        InitPickupCamera();
        InitBattleMove();
		InitBattleCamera();
        InitEnemyCount();
        // HideAll runs first inside ShowGroup, so the panel opens with only the camera group
        // active.
        ShowGroup(groupCam);
    }

    // Update is called once per frame
    private void Update()
    {
        // If the ship or camera is missing, every label stops refreshing. The ship check matters
        // because UpdateSizes reads theShip.transform.
        if (theShip == null)
        {
            return;
        }
        if (shipCamera == null)
        {
            return;
        }

        if (cameraOffsetsText != null)
        {
            // Prints the raw float components with default formatting, for example "0, 2.5, -4".
            cameraOffsetsText.text = string.Format("{0}, {1}, {2}", shipCamera.Offset.x, shipCamera.Offset.y, shipCamera.Offset.z);
        }
        if (cameraFovText != null)
        {
            cameraFovText.text = string.Format("{0}", shipCamera.Fov);
        }
        if (cameraPerspText != null)
        {
            // Reports the camera's real projection. This can differ from the toggle until
            // ChangeCameraPerspective runs.
            cameraPerspText.text = "Current: " + (shipCamera.Orthographic ? "Isometric" : "Perspective");
        }
        UpdateFishEye();
        UpdateSizes();
        UpdatePickupCamera();
        UpdateBattleCamera();
    }

    private void InitEnemyCount()
    {

    }

    private void InitBattleMove()
    {
    }
    
    private void InitReaction()
    {
    }

    private void InitPickupCamera()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (pickupCameraMode != null)
        {
        }
        if (pickupCameraD != null)
        {
        }
        if (pickupCameraH != null)
        {
        }
        UpdatePickupCamera();
    }


    private void InitBattleCamera()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (battleCameraMode != null)
        {
        }
        if (battleCameraD != null)
        {
        }
        if (battleCameraH != null)
        {
        }
        UpdateBattleCamera();
    }

    private void InitSwipes()
    {
    }

    private void InitSizes()
    {
        // Unity's bool conversion on an Object is false for both null and destroyed objects.
        if (crewPrefab)
        {
            // Only the x component is read, so scales are treated as uniform. For example, a
            // prefab scaled (0.8, 0.8, 0.8) gives crewsScale 0.8.
            crewsScale = crewPrefab.transform.localScale.x;
        }
        if (chestPrefab)
        {
            chestsScale = chestPrefab.transform.localScale.x;
        }
        if (shipSize != null)
        {
            // The ship slider starts at the ship's current x scale, the same axis that
            // ChangeShipScale writes to all three components.
            shipSize.value = theShip.transform.localScale.x;
        }
        if (crewSize != null)
        {
            crewSize.value = crewsScale;
        }
        if (chestSize != null)
        {
            chestSize.value = chestsScale;
        }
    }

    private void InitFishEye()
    {
        // The labels read the camera directly, so refreshing them before the sliders are set gives
        // the same text.
        UpdateFishEye();
        if (fishEyeXSlider != null)
        {
            fishEyeXSlider.value = shipCamera.FishEyeX;
        }
        if (fishEyeYSlider != null)
        {
            fishEyeYSlider.value = shipCamera.FishEyeY;
        }
    }

    private void UpdatePickupCamera()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (pickupCameraDTxt != null)
        {
        }
        if (pickupCameraHTxt != null)
        {
        }
    }

    private void UpdateBattleCamera()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (battleCameraDTxt != null)
        {
        }
        if (battleCameraHTxt != null)
        {
        }
    }

    private void UpdateFishEye()
    {
        if (fishEyeXTxt != null)
        {
            // With FishEyeX at 0.25, the label reads "X (0.25):".
            fishEyeXTxt.text = string.Format("X ({0}):", shipCamera.FishEyeX);
        }
        if (fishEyeYTxt != null)
        {
            fishEyeYTxt.text = string.Format("Y ({0}):", shipCamera.FishEyeY);
        }
    }

    private void UpdateSizes()
    {
        if (shipSizeTxt != null)
        {
            // A ship at scale 1.5 shows "Ship (1.5): ".
            shipSizeTxt.text = string.Format("Ship ({0}): ", theShip.transform.localScale.x);
        }
        if (crewSizeTxt != null)
        {
            crewSizeTxt.text = string.Format("Crew ({0}): ", crewsScale);
        }
        if (chestSizeTxt != null)
        {
            chestSizeTxt.text = string.Format("Chest ({0}): ", chestsScale);
        }
    }

    /// <summary>
    /// Writes the slider value straight into the camera. The X label picks up the new value on the
    /// next Update.
    /// </summary>
    public void ChangeFisheyeX()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (fishEyeXSlider == null)
        {
            return;
        }
        shipCamera.FishEyeX = fishEyeXSlider.value;
    }

    public void ChangeFisheyeY()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (fishEyeYSlider == null)
        {
            return;
        }
        shipCamera.FishEyeY = fishEyeYSlider.value;
    }

    public void ChangeSpeed(int delta)
    {
    }

    /// <summary>
    /// ChangeCameraX, ChangeCameraY and ChangeCameraZ each pass one axis to ChangeCameraOffset and
    /// zero for the other two.
    /// </summary>
    public void ChangeCameraX(float dx)
    {
        ChangeCameraOffset(dx, 0.0f, 0.0f);
    }

    public void ChangeCameraY(float dy)
    {
        ChangeCameraOffset(0.0f, dy, 0.0f);
    }

    public void ChangeCameraZ(float dz)
    {
        ChangeCameraOffset(0.0f, 0.0f, dz);
    }

    /// <summary>
    /// TransformDirection applies only the camera's rotation, not its scale. With the camera turned
    /// 90 degrees about y, dx = 1 becomes (0, 0, -1), so the offset moves along world -z.
    /// </summary>
    private void ChangeCameraOffset(float dx, float dy, float dz)
    {
        if (shipCamera == null)
        {
            return;
        }
        // translate in screen space directions to local directions, so that it works with angled camera;
        // dx, as per shipcamera, left is "negative"; dy, up is "positive"; dz - forward is "positive").
        shipCamera.Offset += shipCamera.transform.TransformDirection(new Vector3(dx, dy, dz));    
    }

    public void ChangeCameraFov()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (cameraFovSlider == null)
        {
            return;
        }
        // Sets the FOV from the slider. Update shows the value the camera then reports.
        shipCamera.Fov = cameraFovSlider.value;
    }

    public void ChangeCameraPerspective()
    {
        if (shipCamera == null)
        {
            return;
        }
        if (cameraPerspToggle == null)
        {
            return;
        }
        // A checked toggle means perspective and an unchecked one means orthographic. The flag is
        // inverted before it is assigned.
        shipCamera.Orthographic = !cameraPerspToggle.isOn;
    }

    public void ChangeShipReaction()
    {
        if (theShip == null)
        {
            return;
        }
        if (shipReaction == null)
        {
            return;
        }
    }

    public void ChangeSwipeDirection()
    {
        if (theShip == null)
        {
            return;
        }
        if (swipes == null)
        {
            return;
        }
    }

    public void ChangeShipScale()
    {
        if (theShip == null)
        {
            return;
        }
        if (shipSize == null)
        {
            return;
        }
        // Uses the single slider value for all three axes, keeping the ship uniformly scaled.
        theShip.transform.localScale = new Vector3(shipSize.value, shipSize.value, shipSize.value);
    }

    public void ChangeCrewScales()
    {
        if (crewSize == null)
        {
            return;
        }

        // The stored value is what UpdateSizes shows in the crew label.
        crewsScale = crewSize.value;
        UpdateCrewsScales();
    }

    private void UpdateCrewsScales()
    {
    }

    public void ChangeChestScales()
    {
        if (chestSize == null)
        {
            return;
        }
        // The stored value is what UpdateSizes shows in the chest label.
        chestsScale = chestSize.value;
        UpdateChestScales();
    }

    private void UpdateChestScales()
    {
    }

    public void ChangePickupCameraMode()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangePickupCameraD()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangePickupCameraH()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangeShipBattleMove()
    {
    }

    public void ChangeEnemiesBattleMove()
    {
        if (enemiesBattleMove != null)
        {
        }
    }

    public void ChangeBattleCameraMode()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangeBattleCameraD()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangeBattleCameraH()
    {
        if (shipCamera == null)
        {
            return;
        }
    }

    public void ChangeEnemyCount()
    {
    }

    private void OnCellAdded()
    {
        UpdateCrewsScales();
        UpdateChestScales();
    }

    /// <summary>
    /// Expects every group field to be assigned, since each one is deactivated without a null
    /// check.
    /// </summary>
    public void HideAll()
    {
        groupCam.SetActive(false);
        groupSpeed.SetActive(false);
        groupFisheye.SetActive(false);
        groupShipmove.SetActive(false);
        groupSwipes.SetActive(false);
        groupSizes.SetActive(false);
        groupPickupCamera.SetActive(false);
        groupBattleMove.SetActive(false);
        groupBattleCamera.SetActive(false);
        groupEnemyCount.SetActive(false);
    }

    public void HideAllNav()
    {
        groupNavBtns.SetActive(false);
        groupNavBtns1.SetActive(false);
    }

    /// <summary>
    /// If group is one of the ten content groups, it is the only one left active. A group outside
    /// that set is shown alongside whatever HideAll left.
    /// </summary>
    public void ShowGroup(GameObject group)
    {
        HideAll();
        group.SetActive(true);
    }

    /// <summary>
    /// Passing null hides both navigation groups and shows neither.
    /// </summary>
    public void ShowNavGroup(GameObject group)
    {
        HideAllNav();
        if (group != null)
        {
            group.SetActive(true);
        }
    }
}
