// Stand-in for the Realistic Car Controller asset (RCC): settings and components as plain state, no vehicle physics.
using UnityEngine;

public class RCC_Settings
{
    static RCC_Settings instance;
    /// <summary>
    /// In RCC, RCC_Settings is a ScriptableObject asset loaded from Resources; this stub makes a
    /// plain object holding the defaults below.
    /// </summary>
    public static RCC_Settings Instance => instance ??= new RCC_Settings();
    public enum Units { KMH, MPH }
    public Units units = Units.KMH;
    public bool useAccelerometerForSteering, useSteeringWheelForSteering;
    public float gyroSensitivity = 2.5f;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool engineRunning, engineStarting, canControl = true;
    public float steerAngle = 40f, highspeedsteerAngle = 15f, highspeedsteerAngleAtspeed = 100f;
    public bool ABS = true, TCS = true, ESP = true;
}

public class RCC_WheelCollider : MonoBehaviour { }

public class RCC_Skidmarks : MonoBehaviour
{
    public static RCC_Skidmarks Instance;
    void Awake() => Instance = this;
    void OnDestroy() { if (Instance == this) Instance = null; }
    public void ClearMark() { }
}

public class RCC_Camera : MonoBehaviour
{
    public static RCC_Camera Instance;
    public GameObject pivot;
    void Awake() => Instance = this;
    void OnDestroy() { if (Instance == this) Instance = null; }
}

public class RCC_MobileButtons : MonoBehaviour
{
    public GameObject leftButton;
}
