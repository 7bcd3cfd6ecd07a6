using UnityEngine;

/// <summary>
/// A pop-up window; Hide closes it.
/// </summary>
public class PopUpAnimation : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
