/*
 * Starts LoaderUI's first-launch routine when this component starts.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    private void Start()
    {
        LoaderUI.instance.FirstLaunch();
    }
}
