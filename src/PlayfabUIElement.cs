/*
 * Base for UI that follows PlayFabController: Awake subscribes to its authentication, sync and
 * name events, and OnDestroy removes the same handlers. Start also calls AuthenticateComplete with
 * the current LoggedIn value, so an element created after login still gets the current state.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class PlayfabUIElement : MonoBehaviour
{
    protected abstract void AuthenticateComplete(bool success);

    protected void Awake()
    {
        PlayFabController.AuthenticateComplete += AuthenticateComplete;
        PlayFabController.SynchronizationEvent += Synchronization;
        PlayFabController.NameChanged += NameUpdate;
    }

    protected void OnDestroy()
    {
        PlayFabController.AuthenticateComplete -= AuthenticateComplete;
        PlayFabController.SynchronizationEvent -= Synchronization;
        PlayFabController.NameChanged -= NameUpdate;
    }

    protected virtual void NameUpdate(string name)
    {
        Debug.Log("PLAYFAB New display name: " + name);
    }

    protected virtual void Synchronization(bool active)
    {
        Debug.Log("PlayFab sync " + (active ? "start" : "end"));
    }

    protected void Start()
    {
        AuthenticateComplete(PlayFabController.LoggedIn);
    }
}
