/*
 * Binds one slider to one axle parameter. Each time the slider is enabled it loads the stored
 * value, and every change is written back through SetParam.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuspensionSlider : MonoBehaviour
{
	[SerializeField]
	private Axle _axle;
	[SerializeField]
	private AxleParameter _axleParam;

	private Slider _slider;

	private void Awake()
	{
		_slider = gameObject.GetComponent<Slider>();
        _slider.onValueChanged.AddListener(ValueChanged);
	}

	private void OnEnable()
	{
		_slider.value = SuspensionController.instance.GetParam(_axle, _axleParam);
	}

	private void ValueChanged(float newValue)
	{
		SuspensionController.instance.SetParam(_axle, _axleParam, newValue);
	}
}
