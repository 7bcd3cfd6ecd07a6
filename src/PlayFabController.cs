/*
 * Signs the player in to PlayFab with the device id, reads the account info and synchronises coins
 * before it reports success. Login chains LoginWithCustomID, GetAccountInfo and Synchronize. An
 * account info error still goes on to Synchronize with the default title info, while a login error
 * reports false and calls complete at once. The static fields hold the results for other code, and
 * AuthenticateComplete, SynchronizationEvent and NameChanged tell listeners about each stage.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Sign-in with the device id, account info, coin synchronisation and display name.
/// </summary>
public static class PlayFabController
{
    public static string PlayFabId;
    public static bool LoggedIn;
    public static bool EmailConnect;
    public static bool FacebookConnect;
    /// <summary>
    /// It starts non-null, so DisplayName can be read before any login without a null check.
    /// </summary>
    public static UserTitleInfo UserTitleInfo = new UserTitleInfo();
    public static List<ItemInstance> UserInventory;

    public static Action<bool> AuthenticateComplete;
    public static Action<bool> SynchronizationEvent;
    public static Action<string> NameChanged;

    /// <summary>
    /// complete is called whether the login succeeds or not.
    /// </summary>
    public static void Login(Action complete, bool createAccount)
    {
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = createAccount
        }, result =>
        {
            LoggedIn = true;
            PlayFabId = result.PlayFabId;
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), info =>
            {
                var account = info.AccountInfo;
                // A missing TitleInfo is replaced with an empty one, so later reads of DisplayName
                // do not throw.
                UserTitleInfo = account.TitleInfo ?? new UserTitleInfo();
                // An account counts as email-linked when it has a username.
                EmailConnect = !string.IsNullOrEmpty(account.Username);
                FacebookConnect = account.FacebookInfo != null;
                Synchronize(result.NewlyCreated, complete);
            }, error =>
            {
                Debug.Log("PlayFab account info error: " + error.ErrorMessage);
                Synchronize(result.NewlyCreated, complete);
            });
        }, error =>
        {
            Debug.Log("PlayFab login error: " + error.ErrorMessage);
            AuthenticateComplete?.Invoke(false);
            complete?.Invoke();
        });
    }

    private static void Synchronize(bool newUser, Action complete)
    {
        // The event is raised with true when synchronisation starts and with false once the coins
        // are in.
        SynchronizationEvent?.Invoke(true);
        CoinsController.Synchronization(newUser, () =>
        {
            AdController.CheckPlayerInventory();
            // From now on the server keeps every change of the player's coins.
            CoinsController.UpdateCoins += coins => CoinsController.Synchronization(true, null);
            SynchronizationEvent?.Invoke(false);
            AuthenticateComplete?.Invoke(true);
            // Photon's player name is taken from PlayFab's display name, so online play shows the
            // same name.
            PhotonNetwork.playerName = UserTitleInfo.DisplayName;
            NameChanged?.Invoke(UserTitleInfo.DisplayName);
            complete?.Invoke();
        });
    }

    public static void UpdateName(string name, Action<string> callback)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, result =>
        {
            // Both values take the name the server returns, not the requested one.
            UserTitleInfo.DisplayName = PhotonNetwork.playerName = result.DisplayName;
            NameChanged?.Invoke(result.DisplayName);
            callback?.Invoke(result.DisplayName);
        }, GenerateErrorMessage);
    }

    public static void GenerateErrorMessage(PlayFabError error)
    {
        PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), error.ErrorMessage);
    }

    public static void WriteLog(ExecuteCloudScriptResult result)
    {
        Debug.Log("PlayFab cloud script " + result.FunctionName + ": " + result.FunctionResult);
    }
}
