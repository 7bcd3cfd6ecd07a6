/*
 * Shows one wheel model, with one child button per size. UpdateButton colours each size label by
 * whether that wheel and size is installed, purchased or neither. Pressing the main button asks
 * WheelPanel to open or close it, and a size click passes the matching wheel to WheelPanel to
 * preview.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WheelButton : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _sizeButtons;
    [Space]
    [SerializeField]
    private GameObject _installedIcon;
    [SerializeField]
    private Image _wheelIcon;
    [Space]
    [SerializeField]
    private Color _installedColor;
    [SerializeField]
    private Color _purchasedColor;

    private short _wheelID;
    private Animation _animation;

    public void UpdateButton(int wheelID)
    {
        _wheelID = (short)wheelID;
        UpdateButton();
    }

    public void UpdateButton()
    {
        _installedIcon.SetActive(false);
        // Index i is used as the size, so the order of _sizeButtons must match the wheel sizes;
        // the installed icon is shown if any size of this model is installed.
        for(int i = 0; i < _sizeButtons.Length; i++)
        {
            Wheel wheelObject = new Wheel(_wheelID, (byte)i);

            if (object.Equals(WheelController.instance.CurrentWheel, wheelObject))
            {
                _sizeButtons[i].GetComponentInChildren<Text>().color = _installedColor;
                _installedIcon.SetActive(true);
            }
            else if (WheelController.instance.Purchased(wheelObject))
            {
                _sizeButtons[i].GetComponentInChildren<Text>().color = _purchasedColor;
            }
            else
            {
                _sizeButtons[i].GetComponentInChildren<Text>().color = Color.white;
            }
        }
    }

    private void Awake()
    {
        _animation = GetComponent<Animation>();
        gameObject.GetComponent<Button>().onClick.AddListener(() => { WheelPanel.instance.ActiveButton(this); });
    }

    public void Click(int size)
    {
        WheelPanel.instance.SelectWheel(new Wheel(_wheelID, (byte)size));
    }

    public void DisableButton()
    {
        // Both methods rely on clips with these exact names on the attached Animation component.
        _animation.Play("WheelButtonDisable");
    }

    public void EnableButton()
    {
        _animation.Play("WheelButtonEnable");
    }
}
