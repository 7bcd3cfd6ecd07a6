/*
 * Lets the player browse cars listed in the Data/Cars text resource, spawning each one and showing
 * its name with either a price or a lock, then buying it after a confirmation popup. Awake fills
 * the list, OnEnable resets to the first entry, and Next or Previous step the index and respawn.
 * An empty garage at Start switches on free-car mode, where only a car marked FirstCar can be
 * bought and the price shows as zero. A completed purchase adds the car and loads the Garage scene
 * after a realtime delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using static System.Math;

public class CarShop : MonoBehaviour
{
	[SerializeField]
	private Button _nextCar;
	[SerializeField]
	private Button _previousCar;

	[SerializeField]
	private Button _buyButton;
	[SerializeField]
	private GameObject _lock;
	[Space]
	[SerializeField]
	private float _waitTime = 1.5f;

	[SerializeField]
	private Text _costText;
	[SerializeField]
	private Text _nameText;

	ObscuredBool _freeCar = false;
	int carIndex;
	ObscuredInt _cost;
	bool buyCompelete;
	List<string> _carList;

	private void OnEnable()
	{
		carIndex = 0;
		Spawn();
	}

	private void Awake()
	{
		var mapData = Resources.Load("Data/Cars") as TextAsset;

		if (!mapData)
			return;

		// Holds one car identifier per line. RemoveEmptyEntries drops blank lines, so a trailing
		// newline adds no entry.
		_carList = mapData.text.Split(new char[] {'\n'}, System.StringSplitOptions.RemoveEmptyEntries).ToList();
		Resources.UnloadAsset(mapData);
	}

	private void Start()
	{
		_nextCar.onClick.AddListener(Next);
		_previousCar.onClick.AddListener(Previous);

		if(GarageController.Garage.Count is 0)
		{
			_freeCar = true;
			GeneralCanvas.instance.HideLocationsButton();
			PopUpController.instance.ShowPopUp(ScriptLocalization.Get("HELLO"), ScriptLocalization.Get("HELLO_TEXT"), null);
		}
	}

	private void Spawn()
	{
		_previousCar.interactable = carIndex != 0;
		// Next stays enabled only while a later entry exists: with 3 cars, index 2 disables it.
		_nextCar.interactable = _carList.Count > 1 && carIndex < _carList.Count - 1;
		CarSpawner.instance.Spawn(CarInformation.Instance.GetPrefab(_carList[carIndex]), true);

		// In free-car mode only the FirstCar car can be bought; otherwise every car can.
		var enableToBuy = ((bool)_freeCar && GarageController.CurrentCar.FirstCar) || !_freeCar;

		_cost = GarageController.Garage.Count is 0 ? 0 : PriceController.CalculatePrice(GarageController.CurrentCar.CarCost);

		if (enableToBuy is false)
		{
			_costText.text = ScriptLocalization.Get("SHOP_CAR_LOCK").ToUpper();
		}
		else
		{
			_costText.text = (int) _cost is 0
			? ScriptLocalization.Get("FREE").ToUpper()
			: ScriptLocalization.Get("COST").Replace("<price>", "$" + _cost.ToString("N0")).ToUpper();
		}

		_nameText.text = GarageController.CurrentCar.Name;
		_buyButton.gameObject.SetActive(enableToBuy);
		_lock.SetActive(!enableToBuy);
	}

	public void Next()
	{
		carIndex += 1;
		Spawn();
	}

	public void Previous()
	{
		carIndex -= 1;
		Spawn();
	}

	IEnumerator SceneLoadWait()
	{
		GeneralCanvas.instance.DisableLocationButtons();
		yield return new WaitForSecondsRealtime(_waitTime);
		LoaderUI.instance.LoadScene("Garage");
	}

	public void BuyClick()
	{
		// buyCompelete blocks a second purchase while the delayed scene load is pending.
		if (buyCompelete)
			return;

		var text = ScriptLocalization.Get("BUY_QUESTION") + "\n<b>" + ((int)_cost is 0 ? ScriptLocalization.Get("FREE") : ScriptLocalization.Get("COST").Replace("<price>", "$" + _cost.ToString("N0"))).ToUpper() + "</b>";
		PopUpController.instance.ShowPopUp(ScriptLocalization.Get("CONFIRM").ToUpper(), text, null, Buy);
	}

	private void Buy()
	{
		if (buyCompelete)
			return;

		if (!(bool)_freeCar)
		{
			// A failed coin subtraction leaves the purchase open, so the player can try again.
			if (!CoinsController.SubtractCoins(_cost, true, true))
				return;

			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", _cost, "Car", _nameText.text);
		}

		GarageController.AddCar();
		GarageController.UpdateCarIcon();

		buyCompelete = true;
		StartCoroutine(SceneLoadWait());
	}
}
