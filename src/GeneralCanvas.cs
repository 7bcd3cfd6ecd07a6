using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The canvas shared by the Shop and Garage scenes, with the location buttons.
/// </summary>
public class GeneralCanvas : Singleton<GeneralCanvas>
{
    [SerializeField]
    private GameObject _locationButtons;
    [SerializeField]
    private Button[] _locationButtonsList;

    public void HideLocationsButton()
    {
        _locationButtons.SetActive(false);
    }

    public void DisableLocationButtons()
    {
        foreach (var button in _locationButtonsList)
            button.interactable = false;
    }
}
