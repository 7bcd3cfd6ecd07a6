using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the current car's number plate; Save keeps it in the car's save, Back brings the saved one
/// back.
/// </summary>
public class NumberplatePanel : MonoBehaviour
{
	[SerializeField]
	private InputField _number;
	[SerializeField]
	private InputField _region;
	[SerializeField]
	private CUIColorPicker _colorPicker;

	private static NumberController Plates => NumberController.instance;

	private void Awake()
	{
		_number.onValueChanged.AddListener(number => Plates.SetNumber(number, Plates.Region));
		_region.onValueChanged.AddListener(region => Plates.SetNumber(Plates.Number, region));
		_colorPicker.SetOnValueChangeCallback(color => Plates.SetColor(color));
	}

	private void OnEnable()
	{
		_number.text = Plates.Number;
		_region.text = Plates.Region;
		_colorPicker.Color = Plates.TextColor;
	}

	public void Save()
	{
		GarageController.CurrentCar.Save(typeof(NumberController));
		GarageController.UpdateCarIcon();
	}

	public void Back()
	{
		GarageController.CurrentCar.Reload(typeof(NumberController));
		PanelViewQueue.instance.Hide();
	}
}
