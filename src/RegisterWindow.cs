/*
 * Lets a signed-in player attach a username, email and password or a Facebook account to their
 * PlayFab account. Each time the window opens, it clears the form and locks whichever options
 * PlayFabController's shared flags mark as already linked. EmailLogin checks the fields locally
 * before calling AddUsernamePassword. FacebookLogin signs into Facebook only if needed, then
 * LinkFacebookAccount sends the session token. Both paths show the loader first. On success they
 * set the matching flag, refresh the inputs and fade the window out; on error they hand the error
 * to GenerateErrorMessage. Either way they hide the loader.
 */
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class RegisterWindow : MonoBehaviour
{
    [SerializeField]
    private InputField _username;
    [SerializeField]
    private InputField _email;
    [SerializeField]
    private InputField _password;
    [SerializeField]
    private InputField _passwordConfirm;
    [SerializeField]
    private Button _registerButton;
    [SerializeField]
    private Button _facebookButton;

    private const int MIN_PASSWORD_LENGHT = 6;
    private const int MIN_USERNAME_LENGHT = 3;

    /// <summary>
    /// Fetched from the same GameObject in Awake and used only to hide the window after a
    /// successful link.
    /// </summary>
    private FadeBackgroundAnimation _animation;

    private void Awake()
    {
        _animation = gameObject.GetComponent<FadeBackgroundAnimation>();
    }

    /// <summary>
    /// Clears all four fields on every call and disables the controls for an account type that is
    /// already linked, so a linked email form cannot be submitted again.
    /// </summary>
    private void UpdateInputs()
    {
        _facebookButton.interactable = !PlayFabController.FacebookConnect;

        _username.text = string.Empty;
        _email.text = string.Empty;
        _password.text = string.Empty;
        _passwordConfirm.text = string.Empty;

        _username.interactable = !PlayFabController.EmailConnect;
        _email.interactable = !PlayFabController.EmailConnect;
        _password.interactable = !PlayFabController.EmailConnect;
        _passwordConfirm.interactable = !PlayFabController.EmailConnect;
        _registerButton.interactable = !PlayFabController.EmailConnect;
    }

    /// <summary>
    /// Runs every time the window is shown, so text left from an earlier visit is wiped and the
    /// lock state picks up flags changed since then.
    /// </summary>
    private void OnEnable()
    {
        UpdateInputs();
    }

    /// <summary>
    /// Checks stop at the first failure, with one popup each: any empty field, then either password
    /// under 6 characters, then a username under 3, then a mismatch. For example "ab" with "abcdef"
    /// twice fails on SMALL_USERNAME, while "abc" passes on to the match check. The email text is
    /// only checked for being non-empty.
    /// </summary>
    public void EmailLogin()
    {
        if (string.IsNullOrEmpty(_username.text) || string.IsNullOrEmpty(_email.text) || 
            string.IsNullOrEmpty(_password.text) || string.IsNullOrEmpty(_passwordConfirm.text))
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("EMPTY_FIELDS"), null);
            return;
        }
        if (_password.text.Length < MIN_PASSWORD_LENGHT || _passwordConfirm.text.Length < MIN_PASSWORD_LENGHT)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("SMALL_PASSWORD"), null);
            return;
        }
        if (_username.text.Length < MIN_USERNAME_LENGHT)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("SMALL_USERNAME"), null);
            return;
        }
        if (!_password.text.Equals(_passwordConfirm.text))
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("PASSWORD_CONFIRM_WRONG"), null);
            // Only a mismatch clears the password fields; earlier failures leave all input in
            // place to be corrected.
            _password.text = string.Empty;
            _passwordConfirm.text = string.Empty;
            return;
        }

        // The loader appears only after validation passes, so a failed check never leaves it
        // showing; both callbacks hide it again.
        LoaderUI.instance.ShowInfo();
        PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest
        {
            Username = _username.text,
            Email = _email.text,
            Password = _password.text
        }, (result) =>
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("SUCCESS"), ScriptLocalization.Get("LINK_EMAIL_SUCCESS"), null);
            // Set before UpdateInputs so the refresh disables the email form and register button.
            PlayFabController.EmailConnect = true;

            UpdateInputs();
            LoaderUI.instance.HideInfo();
            _animation.Hide();
        }, (error) =>
        {
            PlayFabController.GenerateErrorMessage(error);
            LoaderUI.instance.HideInfo();
        });
    }

    /// <summary>
    /// The loader is shown before branching, and every later path (cancel, Facebook error, link
    /// success or link error) hides it.
    /// </summary>
    public void FacebookLogin()
    {
        LoaderUI.instance.ShowInfo();
        if (FB.IsLoggedIn == true)
        {
            LinkFacebookAccount();
            return;
        }

        // The result arrives in OnFacebookLoggedIn, which either continues to the PlayFab link or
        // reports the failure.
        FB.LogInWithReadPermissions(null, OnFacebookLoggedIn);
    }

    private void OnFacebookLoggedIn(ILoginResult result)
    {
        // A null or cancelled result is a silent exit: the loader is hidden and no popup is shown.
        if (result == null || result.Cancelled )
        {
            LoaderUI.instance.HideInfo();
            return;
        }

        if (string.IsNullOrEmpty(result.Error) == true)
        {
            Debug.Log("Facebook Auth Complete!" +
                   "\nLogging into PlayFab...");
            LinkFacebookAccount();
        }
        else
        {
            LoaderUI.instance.HideInfo();
            Debug.LogError("Facebook Auth Failed: " + result.Error + "\n" + result.RawResult);
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), result.Error, null);
        }
    }

    private void LinkFacebookAccount()
    {
        // Takes the token from the current Facebook session; callers reach this only after
        // FB.IsLoggedIn or an error-free login result.
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
        {
            AccessToken = AccessToken.CurrentAccessToken.TokenString
        }, (result) =>
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("SUCCESS"), ScriptLocalization.Get("LINK_FACEBOOK_SUCCESS"), null);
            // Set before UpdateInputs so the refresh makes the Facebook button non-interactive.
            PlayFabController.FacebookConnect = true;

            UpdateInputs();
            _animation.Hide();
            LoaderUI.instance.HideInfo();
        }, (error) =>
        {
            PlayFabController.GenerateErrorMessage(error);
            LoaderUI.instance.HideInfo();
        });
    }
}
