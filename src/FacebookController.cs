/*
 * Activates the app with the Facebook SDK on Awake, initializing the SDK first if needed.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    void Awake()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(FB.ActivateApp);
        }
    }
}
