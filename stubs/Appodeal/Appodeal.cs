// Stand-in for the Appodeal ads SDK: ads are ready once initialised, and a shown ad closes a frame later.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        // Stand-in only: what the game set up, and how many ads were shown.
        public static bool Initialized;
        public static bool HasConsent;
        public static int InitializedTypes;
        public static int Shows;
        public static readonly List<string> DisabledNetworks = new List<string>();
        public static readonly Dictionary<int, bool> AutoCache = new Dictionary<int, bool>();

        private static IInterstitialAdListener _interstitialListener;
        private static IRewardedVideoAdListener _rewardedListener;

        public static void setAutoCache(int adTypes, bool autoCache)
        {
            AutoCache[adTypes] = autoCache;
        }

        public static void disableNetwork(string network)
        {
            DisabledNetworks.Add(network);
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            Initialized = true;
            InitializedTypes |= adTypes;
            HasConsent = hasConsent;
            Debug.Log("Appodeal: initialized " + adTypes + ", consent " + hasConsent);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            _interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            _rewardedListener = listener;
        }

        public static bool isLoaded(int adTypes)
        {
            // Here an ad counts as loaded as soon as its type was initialised, unlike Appodeal,
            // which reports whether an ad has actually been downloaded.
            return Initialized && adTypes != 0 && (InitializedTypes & adTypes) == adTypes;
        }

        public static bool canShow(int adTypes)
        {
            return isLoaded(adTypes);
        }

        public static bool canShow(int adTypes, string placement)
        {
            // The placement is ignored in this stub, while Appodeal also checks the placement's
            // settings.
            return isLoaded(adTypes);
        }

        public static bool show(int adTypes, string placement)
        {
            if (!canShow(adTypes, placement))
            {
                return false;
            }
            Shows++;
            Debug.Log("Appodeal: show " + adTypes + " at " + placement);
            Engine.Later(() =>
            {
                // No ad plays here: shown and closed come a frame later, closed always with true,
                // and onRewardedVideoFinished is never called, unlike the real SDK, which reports
                // the reward when a video is finished.
                if (adTypes == REWARDED_VIDEO)
                {
                    _rewardedListener?.onRewardedVideoShown();
                    _rewardedListener?.onRewardedVideoClosed(true);
                }
                else
                {
                    _interstitialListener?.onInterstitialShown();
                    _interstitialListener?.onInterstitialClosed();
                }
            });
            return true;
        }
    }
}
