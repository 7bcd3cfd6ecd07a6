/*
 * Shows or hides a shop button and picks which of its Buy, Install and Remove child objects is
 * visible for a part, wheel or decal. Each UpdateButton overload hides the whole button when no
 * action applies and otherwise calls SetState, which first re-activates the button so a hidden one
 * can reappear.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BuyButton : MonoBehaviour
{
    [SerializeField]
    private GameObject _buyObject;
    [SerializeField]
    private GameObject _installObject;
    [SerializeField]
    private GameObject _removeObject;

    public void UpdateButton(Part part)
    {
        // A null part hides the button. A part that is purchased but not installed offers Install,
        // and an installed part hides it again.
        if (part == null)
            gameObject.SetActive(false);
        else if (PartPurchaser.instance.Purchased(part) is false)
            SetState(BuyButtonState.Buy);
        else if (PartsController.instance.Installed(part) is false)
            SetState(BuyButtonState.Install);
        else
            gameObject.SetActive(false);
    }

    public void UpdateButton(Wheel wheel)
    {
        // object.Equals also treats a null current wheel and a null argument as equal, which hides
        // the button.
        if (object.Equals(WheelController.instance.CurrentWheel, wheel))
            gameObject.SetActive(false);
        else if (WheelController.instance.Purchased(wheel))
            SetState(BuyButtonState.Install);
        else
            SetState(BuyButtonState.Buy);
    }

    public void UpdateButton(Decal decal)
    {
        if (object.Equals(DecalController.instance.CurrentDecal, decal))
            gameObject.SetActive(false);
        else
            SetState(BuyButtonState.Buy);
    }

    private void SetState(BuyButtonState state)
    {
        gameObject.SetActive(true);

        // Exactly one child stays active, so stale labels from an earlier state disappear.
        _buyObject.SetActive(state == BuyButtonState.Buy);
        _installObject.SetActive(state == BuyButtonState.Install);
        _removeObject.SetActive(state == BuyButtonState.Remove);
    }

    public enum BuyButtonState
    {
        Buy,
        Install,
        Remove
    }
}
