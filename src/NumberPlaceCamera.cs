/*
 * Orbit camera used while placing a number plate: enabling it turns off the garage camera's
 * movement, and disabling it turns that movement back on. StartPlace and CompleteEdit switch the
 * edit state. In the Place and Rotate states, Update casts a ray from the mouse through the main
 * camera each frame and logs the name of any hit trigger collider tagged RotateRing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NumberPlaceCamera : OrbitCamera
{
	private enum EditState
	{
		None,
		Place,
		Rotate
	}

	private void OnEnable()
	{
		_garageOrbitCamera.EnableCameraMove = false;
	}

	private void OnDisable()
	{
		_garageOrbitCamera.EnableCameraMove = true;
	}

    private void Update()
    {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// State None has no case here, so no raycast runs.
		switch (editState)
		{
			case EditState.Place:
				if (!Physics.Raycast(ray, out hit, float.PositiveInfinity, 11))
				{
					break;
				}

				if (!hit.transform.CompareTag("RotateRing"))
				{
					break;
				}

				if (hit.collider.isTrigger)
				{
					Debug.Log(hit.transform.gameObject.name);
				}
				break;
			case EditState.Rotate:
                
				if (!Physics.Raycast(ray, out hit, float.PositiveInfinity, 11))
				{
					break;
				}
                
				if (!hit.transform.CompareTag("RotateRing"))
				{
					break;
				}
                
				if (hit.collider.isTrigger)
				{
					Debug.Log(hit.transform.gameObject.name);
				}
				break;
		}
    }

	public void CompleteEdit()
	{
        editState = EditState.None;
	}

    public void StartPlace()
    {
        editState = EditState.Place;
    }

	[Space]
	[SerializeField]
	private GarageOrbitCamera _garageOrbitCamera;
    [SerializeField]
    private GameObject _completePlaceButton;
    private EditState editState;
}
