/*
 * Runs one-time game startup. A static guard lets Initialize do its work only once. That work
 * loads car, quality, garage and decal data, asks for gallery permission, starts the analytics SDK
 * and the tracker, and then either logs in to PlayFab or calls the completion callback directly.
 * Start on the component only initializes game settings.
 */
using GameAnalyticsSDK;
using Kochava;
using UnityEngine;

public class CarCore : MonoBehaviour {
    private static bool _initialize, _loaded;

    private static void LoadGameData() {
        CarInformation.Instance.Load();
        UnityEngine.QualitySettings.SetQualityLevel(GameSettings.Quality, true);
        GarageController.Load();
        DecalLoader.Initialize();
        _loaded = true;
    }

    /// <summary>
    /// A repeat call returns at once without invoking complete. _initialize is set right after the
    /// login request is made, not when login finishes.
    /// </summary>
    public static void Initialize(System.Action complete) {
        if (_initialize) return;
        if (!_loaded) LoadGameData();


        if (NativeGallery.CheckPermission(false) != NativeGallery.Permission.Granted)
            NativeGallery.RequestPermission(false);

        GameAnalytics.Initialize();
        KochavaInitialize();
        if (!PlayFabController.LoggedIn)
            PlayFabController.Login(complete, true);
        else
            complete();
        _initialize = true;
    }

    private void Start() {
        GameSettings.Init();
    }

    /// <summary>
    /// Tracker options are all set before Tracker.Initialize. Later GDPR panel results are
    /// forwarded to the tracker through the GDPRResult subscription.
    /// </summary>
    private static void KochavaInitialize() {
        Tracker.Config.SetLogLevel(DebugLogLevel.none);
        Tracker.Config.SetAppGuid(Globals.KOCHAVA_ID);
        Tracker.Config.SetRetrieveAttribution(true);
        Tracker.Config.SetAppLimitAdTracking(true);
        Tracker.Config.SetIntelligentConsentManagement(true);
        Tracker.Config.SetPartnerName(Globals.KOCHAVA_PARTNER_NAME);
        Tracker.SetConsentStatusChangeHandler(GDPRPanelController.WithdrawConsent);
        Tracker.Initialize();
        GDPRPanelController.GDPRResult += Tracker.SetConsentGranted;
    }
}
