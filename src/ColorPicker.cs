/*
 * Lets the player recolor parts of the current car and pay to keep the change. Awake maps each
 * type button to a PartType by its GameObject name, and OnEnable shows only the buttons for
 * paintable types that have colors. Choosing a type rebuilds one swatch per color slot and selects
 * slot 0. Every picker change paints the car at once, but switching slot or leaving reloads the
 * saved colors, so only a confirmed and paid Paint keeps them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
	[SerializeField]
	private CUIColorPicker _colorPicker;
	private int _cost;
	/// <summary>
	/// Swatches keep the last saved color of each slot, which PaintClick compares with the live
	/// color to find an unsaved change.
	/// </summary>
	private readonly List<ColorPattern> _materialButtonsList = new List<ColorPattern>();
	private readonly Dictionary<PartType, GameObject> typeButtons = new Dictionary<PartType, GameObject>();
	[Space]
	[SerializeField]
	private Button _saveButton;
	[Space]
	[SerializeField]
	private GameObject _materialButtonPrefab;
	[SerializeField]
	private Transform _materialButtonsParrent;
	[SerializeField]
	private Transform typeButtonsParrent;
	private PartType _selectedType;
	private int _matID;

	private void OnEnable()
	{
		this.SelectType(PartType.Chassis);
		List<PartType> paintableTypes = PartsController.instance.GetActive()
			.Where(p => !p.ChassisColor || (p.ChassisColor && !p.stockPart))
			.Select(p => p.Type).ToList();
		paintableTypes.Add(PartType.Chassis);
		paintableTypes.Add(PartType.Wheel);
		foreach (KeyValuePair<PartType, GameObject> pair in this.typeButtons)
			pair.Value.SetActive(paintableTypes.Contains(pair.Key)
				&& ColorController.instance.GetColors(pair.Key).Length > 0);
	}

	private void Awake()
	{
		this._colorPicker.SetOnValueChangeCallback(this.ColorChange);
		foreach (Button button in this.typeButtonsParrent.GetComponentsInChildren<Button>())
		{
			// Each button name must exactly match a PartType member, or Enum.Parse throws.
			PartType type = (PartType)System.Enum.Parse(typeof(PartType), button.name);
			this.typeButtons.Add(type, button.gameObject);
			button.onClick.AddListener(() => this.SelectType(type));
		}
	}

	private void CreateMaterialsButton()
	{
		// Old swatches are destroyed first so that list indices line up with the new type's color
		// slots.
		foreach (ColorPattern colorPattern in this._materialButtonsList)
			Object.Destroy(colorPattern.gameObject);
		this._materialButtonsList.Clear();
		Color[] colors = ColorController.instance.GetColors(this._selectedType);
		for (int index = 0; index < colors.Length; ++index)
		{
			GameObject buttonObject = Object.Instantiate<GameObject>(this._materialButtonPrefab, this._materialButtonsParrent);
			// The copy gives each listener its own slot number, since a lambda capturing the loop
			// variable itself would see its final value.
			int id = index;
			ColorPattern pattern = buttonObject.GetComponent<ColorPattern>();
			pattern.Initialize(index, colors[index]);
			buttonObject.GetComponent<Button>().onClick.AddListener(() => this.SelectMaterial(id));
			this._materialButtonsList.Add(pattern);
		}
	}

	private void UpdateColor(int matid, Color newcolor)
	{
		this._materialButtonsList[matid].color = newcolor;
	}

	public void SelectType(PartType type)
	{
		this._selectedType = type;
		this.CreateMaterialsButton();
		this.SelectMaterial(0);
	}

	public void SelectMaterial(int id)
	{
		// Reloading first discards any unpaid paint on the previous slot.
		this.RefreshCar();
		this._matID = id;
		this._colorPicker.Color = ColorController.instance.GetColors(this._selectedType)[id];
		this._saveButton.interactable = false;
	}

	private void ColorChange(Color color)
	{
		ColorController.instance.Paint(this._selectedType, this._matID, color);
		this._saveButton.interactable = true;
	}

	public void PaintClick()
	{
		// A live color equal to the saved swatch means there is nothing to buy.
		if (ColorController.instance.GetColor(this._selectedType, this._matID) == this._materialButtonsList[_matID].color)
			return;
		this._cost = PriceController.CalculatePrice(Globals.PAINT_COST);
		if (this._selectedType == PartType.Chassis || this._selectedType == PartType.Wheel)
			this._cost *= 2;
		string message = I2.Loc.ScriptLocalization.Get("COLOR_BUY") + "\n<b>" + I2.Loc.ScriptLocalization.Get("COST").Replace("<price>", "$" + this._cost.ToString("N0")) + "</b>";
		PopUpController.instance.ShowPopUp(I2.Loc.ScriptLocalization.Get("CONFIRM").ToUpper(), message, null, this.Paint);
	}

	private void Paint()
	{
		// If the coins can't be taken, nothing is saved and the unpaid color stays on the car
		// until the next reload.
		if (!CoinsController.SubtractCoins(this._cost, true, false))
			return;
		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", this._cost, "Color", this._selectedType.ToString() + "-" + ColorController.instance.GetMaterialName(this._selectedType, this._matID));
		if (this._selectedType == PartType.Wheel)
			WheelController.instance.ActiveWheel.Save();
		GarageController.CurrentCar.Save(typeof(ColorController), typeof(WheelController), typeof(PartPurchaser));
		GarageController.UpdateCarIcon();
		// Updating the swatch makes a repeat PaintClick see no change.
		this.UpdateColor(this._matID, ColorController.instance.GetColor(this._selectedType, this._matID));
		this._saveButton.interactable = false;
	}

	public void Back()
	{
		this.RefreshCar();
		PanelViewQueue.instance.Hide();
	}

	private void RefreshCar()
	{
		GarageController.CurrentCar.Reload(typeof(ColorController));
		GarageController.CurrentCar.Reload(typeof(PartPurchaser));
		WheelController.instance.ActiveWheel.Reload();
	}
}
