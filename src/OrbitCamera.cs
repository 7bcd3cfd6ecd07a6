/*
 * Orbits the camera around a point from touch input. Update turns touches into yaw, pitch and
 * distance, but only while CanMove allows it. LateUpdate clamps the pitch and places the camera
 * from these values. Subclasses gate input through CanMove or replace CameraInput.
 */
using UnityEngine;

/// <summary>
/// Orbits the camera around CentralPoint: one finger turns, two fingers zoom.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
    public Transform CentralPoint;
    public float _orbitX = 90f;
    public float _orbitY = 5f;
    public float _distance = 5f;

    [SerializeField]
    protected float _orbitXSpeed = 1f;
    [SerializeField]
    protected float _orbitYSpeed = 1f;
    [SerializeField]
    protected float _zoomSpeed = 0.01f;
    [SerializeField]
    protected float _minDistance = 2f;
    [SerializeField]
    protected float _maxDistance = 5f;
    [SerializeField]
    protected float _minOrbitY = -10f;
    [SerializeField]
    protected float _maxOrbitY = 40f;

    protected virtual bool CanMove => true;

    private void Update()
    {
        if (CanMove)
            CameraInput();
    }

    protected virtual void CameraInput()
    {
        switch (Input.touchCount)
        {
            case 1:
                // 0.02 scales pixel deltas down to degrees.
                _orbitX += Input.GetTouch(0).deltaPosition.x * _orbitXSpeed * 0.02f;
                // The minus sign means an upward drag lowers the pitch.
                _orbitY -= Input.GetTouch(0).deltaPosition.y * _orbitYSpeed * 0.02f;
                break;
            case 2:
                Touch one = Input.GetTouch(0);
                Touch two = Input.GetTouch(1);
                // The last frame's gap is rebuilt by subtracting each finger's delta. If the
                // fingers move from 100 to 140 pixels apart, distance changes by -40 × 0.01 =
                // -0.4, clamped to 2..5.
                float previous = (one.position - one.deltaPosition - (two.position - two.deltaPosition)).magnitude;
                float current = (one.position - two.position).magnitude;
                // Pinching outward brings the camera closer.
                _distance = Mathf.Clamp(_distance + (previous - current) * _zoomSpeed, _minDistance, _maxDistance);
                break;
        }
    }

    /// <summary>
    /// Placed after all input of the frame; derived cameras keep their own Update.
    /// </summary>
    private void LateUpdate()
    {
        // Without CentralPoint the transform is left alone, while input keeps accumulating.
        if (CentralPoint == null)
            return;
        // Pitch is clamped here rather than in the input step, so values set from outside are
        // limited too. Yaw is never wrapped.
        _orbitY = Mathf.Clamp(_orbitY, _minOrbitY, _maxOrbitY);
        Quaternion rotation = Quaternion.Euler(_orbitY, _orbitX, 0);
        transform.rotation = rotation;
        // Rotating (0,0,-distance) puts the camera distance units behind its forward axis, facing
        // the point. At angles (0,0) and distance 5, it sits 5 units down -z from CentralPoint.
        transform.position = rotation * new Vector3(0, 0, -_distance) + CentralPoint.position;
    }
}
