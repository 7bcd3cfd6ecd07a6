/*
 * Keeps the consent answer in PlayerPrefs. Start either replays a stored answer through the static
 * GDPRResult or shows the panel. Accept and Decline store the answer, hide the panel and raise
 * GDPRResult. Handlers attached after Start miss a replayed answer.
 */
using System;
using UnityEngine;

/// <summary>
/// Consent panel: asks once, keeps the answer and raises GDPRResult with it.
/// </summary>
public class GDPRPanelController : MonoBehaviour
{
    private const string CONSENT_KEY = "GDPR_CONSENT";

    public static Action<bool> GDPRResult;
    /// <summary>
    /// Set by the latest Awake. Before that, WithdrawConsent only deletes the stored answer.
    /// </summary>
    private static GDPRPanelController _instance;

    [SerializeField]
    private GameObject _panel;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        if (PlayerPrefs.HasKey(CONSENT_KEY))
            GDPRResult?.Invoke(PlayerPrefs.GetInt(CONSENT_KEY) == 1);
        else
            _panel.SetActive(true);
    }

    public void Accept() => Answer(true);

    public void Decline() => Answer(false);

    private void Answer(bool consent)
    {
        PlayerPrefs.SetInt(CONSENT_KEY, consent ? 1 : 0);
        PlayerPrefs.Save();
        _panel.SetActive(false);
        GDPRResult?.Invoke(consent);
    }

    /// <summary>
    /// Forgets the answer and asks again.
    /// </summary>
    public static void WithdrawConsent()
    {
        PlayerPrefs.DeleteKey(CONSENT_KEY);
        PlayerPrefs.Save();
        if (_instance != null)
            _instance._panel.SetActive(true);
    }
}
