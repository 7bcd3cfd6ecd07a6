/// <summary>
/// The garage camera; editors turn EnableCameraMove off while they use the touches.
/// </summary>
public class GarageOrbitCamera : OrbitCamera
{
    public bool EnableCameraMove = true;

    protected override bool CanMove => EnableCameraMove;
}
