// Stand-in for Realistic Car Controller parts (RCC_CarControllerV3, RCC_WheelCollider, RCC_Camera, RCC_DashboardInputs, RCC_MobileButtons, RCC_Chassis): state only, no vehicle physics.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public RCC_WheelCollider[] allWheelColliders;
    public RCC_WheelCollider FrontLeftWheelCollider, FrontRightWheelCollider, RearLeftWheelCollider, RearRightWheelCollider;
    public bool PhotonCar;
    public bool sleepingRigid;
    public static bool startWait;

    private void Awake()
    {
        if (allWheelColliders == null || allWheelColliders.Length == 0)
        {
            allWheelColliders = GetComponentsInChildren<RCC_WheelCollider>();
        }
    }
}

public class RCC_WheelCollider : MonoBehaviour
{
    public Transform wheelModel;
    // Suspension settings, read and written by the game's SuspensionController.
    public float camber, suspensionDistance, spring, damper, offset;
    public float radius;
    public Transform installedWheel;

    // The given transform becomes the wheel shown here; the one installed before is destroyed.
    public void InstallWheel(Transform wheel, float radius)
    {
        if (installedWheel != null && installedWheel != wheel)
        {
            Destroy(installedWheel.gameObject);
        }
        installedWheel = wheel;
        this.radius = radius;
    }
}

public class RCC_Camera : MonoBehaviour
{
    public enum CameraMode
    {
        TPS,
        FPS
    }

    public GameObject playerCar;

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player;
    }
}

public class RCC_DashboardInputs : MonoBehaviour
{
    public RCC_CarControllerV3 carController;

    public void SetController(RCC_CarControllerV3 controller)
    {
        carController = controller;
    }
}

public class RCC_MobileButtons : MonoBehaviour
{
    public RCC_CarControllerV3 carController;

    public void SetController(RCC_CarControllerV3 controller)
    {
        carController = controller;
    }
}

public class RCC_Chassis : MonoBehaviour
{
}
