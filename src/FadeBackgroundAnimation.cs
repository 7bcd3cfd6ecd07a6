using UnityEngine;

/// <summary>
/// A window over a faded background; Hide closes it.
/// </summary>
public class FadeBackgroundAnimation : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
