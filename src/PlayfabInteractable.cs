using UnityEngine.UI;

/// <summary>
/// A control that needs a PlayFab login: interactable only after a successful login.
/// </summary>
public class PlayfabInteractable : PlayfabUIElement
{
    protected override void AuthenticateComplete(bool success)
    {
        GetComponent<Selectable>().interactable = success;
    }
}
