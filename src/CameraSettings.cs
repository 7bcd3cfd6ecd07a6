/*
 * Binds two sliders and a dropdown to camera distance, height and mode, which are stored in
 * PlayerPrefs. Each UI change saves its value and broadcasts the PlayerPrefs key through
 * OnParamValueChange. Enabling the panel loads the saved values back into the controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSettings : MonoBehaviour
{
    [SerializeField]
    private GameObject _slidersFPS;

    [SerializeField]
    private Slider _distanceSlider;

    [SerializeField]
    private Slider _heightSlider;

    [SerializeField]
    private Dropdown _modeDropdown;

    /// <summary>
    /// Listeners get the PlayerPrefs key and the new value, and the mode arrives as its integer
    /// index.
    /// </summary>
    public static System.Action<string, float> OnParamValueChange;

    public static float Distance
    {
        get => PlayerPrefs.GetFloat("CameraDistance", 2.21f);
        set => PlayerPrefs.SetFloat("CameraDistance", value);
    }

    public static float Height
    {
        get => PlayerPrefs.GetFloat("CameraHeight", 1.12f);
        set => PlayerPrefs.SetFloat("CameraHeight", value);
    }

    public static RCC_Camera.CameraMode CameraMode
    {
        // The dropdown index is cast straight to the enum, so the option order must match the
        // CameraMode values.
        get => (RCC_Camera.CameraMode)PlayerPrefs.GetInt("CameraMode", (int)RCC_Camera.CameraMode.TPS);
        set => PlayerPrefs.SetInt("CameraMode", (int)value);
    }

    private void Awake()
    {
        _distanceSlider.onValueChanged.AddListener((value) =>
        {
            Distance = value;
            OnParamValueChange?.Invoke("CameraDistance", value);
        });

        _heightSlider.onValueChanged.AddListener((value) =>
        {
            Height = value;

            OnParamValueChange?.Invoke("CameraHeight", value);
        });

        _modeDropdown.onValueChanged.AddListener((value) =>
        {
            CameraMode = (RCC_Camera.CameraMode)value;

            OnParamValueChange?.Invoke("CameraMode", value);

            // The distance and height sliders are shown only in TPS mode.
            _slidersFPS.SetActive(CameraMode == RCC_Camera.CameraMode.TPS);
        });
    }

    private void OnEnable()
    {
        _slidersFPS.SetActive(CameraMode == RCC_Camera.CameraMode.TPS);
        // When a loaded value differs from the control's current one, setting it fires
        // onValueChanged, which saves and rebroadcasts the same value.
        _modeDropdown.value = (int)CameraMode;

        _distanceSlider.value = Distance;
        _heightSlider.value = Height;
    }
}
