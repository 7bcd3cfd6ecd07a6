/*
 * Runs scene changes behind a fade overlay and shows a localized info line. LoadScene fades in,
 * switches the scene and fades out again. FirstLaunch initialises CarCore and then opens Shop when
 * the garage is empty, or Garage otherwise. For online play the room is made visible in the lobby,
 * and a coroutine waits for enough players before it loads.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The loading canvas of the Loading scene; it stays through every scene change.
/// </summary>
public class LoaderUI : Singleton<LoaderUI>
{
    [SerializeField]
    private GameObject _fade;
    [SerializeField]
    private GameObject _info;
    [SerializeField]
    private Text _infoText;
    [SerializeField]
    private float _fadeTime = 0.3f;

    private void Awake()
    {
        // The whole root object is kept, so the canvas and the coroutines running on this
        // component outlive scene loads.
        DontDestroyOnLoad(transform.root.gameObject);
    }

    public void FirstLaunch()
    {
        CarCore.Initialize(() => LoadScene(GarageController.Garage.Count == 0 ? "Shop" : "Garage"));
    }

    public void LoadScene(string scene)
    {
        FadeIn(() =>
        {
            // FadeOut starts right after the load call, so the overlay stays up for _fadeTime
            // before it is hidden.
            SceneManager.LoadScene(scene);
            FadeOut(null);
        });
    }

    /// <summary>
    /// Opens the room to the lobby list and waits while it has fewer players than the mode needs
    /// (Duel: 2), then loads.
    /// </summary>
    public void LoadSceneAndWaitOnline(string scene)
    {
        PhotonNetwork.room.IsVisible = true;
        StartCoroutine(WaitPlayers(scene));
    }

    private IEnumerator WaitPlayers(string scene)
    {
        ShowInfo(ScriptLocalization.Get("WAITING_PLAYERS"));
        int players = GameModeController.Mode == GameMode.Duel ? 2 : 1;
        // The loop also ends when the player leaves the room, and the scene is then still loaded.
        while (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount < players)
            yield return null;
        HideInfo();
        LoadScene(scene);
    }

    public void FadeIn(Action complete)
    {
        StartCoroutine(Fade(true, complete));
    }

    public void FadeOut(Action complete)
    {
        StartCoroutine(Fade(false, complete));
    }

    /// <summary>
    /// Showing turns the overlay on at once and then waits, while hiding waits and then turns it
    /// off; both call complete after the wait. WaitForSecondsRealtime keeps the timing working even
    /// when Time.timeScale is 0.
    /// </summary>
    private IEnumerator Fade(bool show, Action complete)
    {
        if (show)
            _fade.SetActive(true);
        yield return new WaitForSecondsRealtime(_fadeTime);
        if (!show)
            _fade.SetActive(false);
        complete?.Invoke();
    }

    public void ShowInfo(string info = null)
    {
        // A null info falls back to the localized LOADING term.
        _infoText.text = info ?? ScriptLocalization.Get("LOADING");
        _info.SetActive(true);
    }

    public void HideInfo()
    {
        _info.SetActive(false);
    }

    public void UpdateInfo(string term, bool localize)
    {
        ShowInfo(localize ? ScriptLocalization.Get(term) : term);
    }
}
