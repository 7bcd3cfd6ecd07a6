/*
 * Spins the object about its Y axis at rotateSpeed degrees per second, setting an absolute
 * rotation in LateUpdate.
 */
using UnityEngine;

public class SmoothRotate : MonoBehaviour
{
	[SerializeField]
	private float rotateSpeed = 1f;

	private Transform _transform;

	private float _angle;

	private void Awake()
	{
		_transform = gameObject.transform;
	}

	private void LateUpdate()
	{
		_angle += Time.deltaTime * rotateSpeed;
		// Wraps the angle so it stays within one turn.
		if (_angle >= 360f)
		{
			_angle = 0f;
		}
		_transform.rotation = Quaternion.Euler(new Vector3(0f, _angle, 0f));
	}
}
