// Stand-in for the Kochava tracker SDK: settings and consent are logged, consent is kept.
using UnityEngine;

namespace Kochava
{
    public delegate void ConsentStatusChangeDelegate();

    public enum DebugLogLevel
    {
        none
    }

    public static class Tracker
    {
        // Stand-in only: the last consent given, and the handler the tracker would call when consent must be asked again.
        public static bool ConsentGranted;
        public static ConsentStatusChangeDelegate ConsentStatusChangeHandler;

        public static void Initialize()
        {
            Debug.Log("Kochava: initialized");
        }

        public static void SetConsentGranted(bool isGranted)
        {
            ConsentGranted = isGranted;
            Debug.Log("Kochava: consent granted " + isGranted);
        }

        public static void SetConsentStatusChangeHandler(ConsentStatusChangeDelegate callback)
        {
            ConsentStatusChangeHandler = callback;
        }

        /// <summary>
        /// Each setter here only logs its value, and Initialize only logs too. The real SDK stores
        /// these settings and uses them once Initialize starts the tracker.
        /// </summary>
        public static class Config
        {
            public static void SetAppGuid(string value)
            {
                Debug.Log("Kochava: app guid " + value);
            }

            public static void SetAppLimitAdTracking(bool value)
            {
                Debug.Log("Kochava: limit ad tracking " + value);
            }

            public static void SetIntelligentConsentManagement(bool value)
            {
                Debug.Log("Kochava: intelligent consent management " + value);
            }

            public static void SetLogLevel(DebugLogLevel value)
            {
                Debug.Log("Kochava: log level " + value);
            }

            public static void SetPartnerName(string value)
            {
                Debug.Log("Kochava: partner name " + value);
            }

            public static void SetRetrieveAttribution(bool value)
            {
                Debug.Log("Kochava: retrieve attribution " + value);
            }
        }
    }
}
