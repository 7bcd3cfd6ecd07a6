/*
 * Rebuilds the garage car list on every enable by instantiating one list prefab per car in
 * GarageController.Garage and initializing its GarageCarIcon with that car.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarGarage : MonoBehaviour
{
	[SerializeField]
	private Transform _carListParrent;
	[SerializeField]
	private GameObject _carListElementPrefab;

	readonly List<GameObject> _carObjectsList = new List<GameObject>();

	private void OnEnable()
	{
		// Destroys the icons from the previous enable so cars are not listed twice.
		_carObjectsList.ForEach(Destroy);
		_carObjectsList.Clear();

		foreach (var car in GarageController.Garage)
		{
			var garageCarIcon = Instantiate(_carListElementPrefab, _carListParrent).GetComponent<GarageCarIcon>();
			garageCarIcon.Initilize(car);
			_carObjectsList.Add(garageCarIcon.gameObject);
		}
	}
}
