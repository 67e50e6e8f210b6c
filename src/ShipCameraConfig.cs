/*
 * Holds camera tuning values, read through a singleton lazily loaded from
 * Data/Common/CameraConfig: offsets, field of view, and free-camera sensitivity, deceleration and
 * maximum velocity.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/CameraConfig", menuName = "Holy Ship Configs/Global Game Camera config")]
[Serializable]
public class ShipCameraConfig : ScriptableObject
{
    public static ShipCameraConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<ShipCameraConfig>("Data/Common/CameraConfig");

        return instance;
    }
    
    public Vector3 offset;
    public Vector3 bossIntroOffset;
    public float fov = 45;

    [Range(0.1f, 2f)]
    public float freeCamSensitivity = 0.05f;

    /// <summary>
    /// This range lies wholly below zero, from -360 to -90. It bounds only the inspector slider.
    /// </summary>
    [Range(-360, -90)]
    public float freeCamDeceleration = -180;

    [Range(90, 360)]
    public float freeCamMaxVelocity = 180;

    static ShipCameraConfig instance = null;
}
