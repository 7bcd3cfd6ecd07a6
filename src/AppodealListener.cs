/*
 * Forwards the close of a rewarded or interstitial ad to AdController.ShowComplete and ignores
 * every other SDK event.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AppodealRevardedVideoListener : IRewardedVideoAdListener {
    public void onRewardedVideoLoaded(bool precache){}
    public void onRewardedVideoFailedToLoad(){}
    public void onRewardedVideoShown(){}
    /// <summary>
    /// finished reports whether the video was watched to the end. An interstitial close always
    /// passes the default of true.
    /// </summary>
    public void onRewardedVideoClosed(bool finished){ AdController.ShowComplete(finished); }
    public void onRewardedVideoExpired(){}
    public void onRewardedVideoFinished(double amount, string name){}
}

public class AppodealInterstitialVideoListener : IInterstitialAdListener {
    public void onInterstitialLoaded(bool isPrecache){}
    public void onInterstitialFailedToLoad(){}
    public void onInterstitialShown(){}
    public void onInterstitialClosed(){ AdController.ShowComplete(); }
    public void onInterstitialClicked(){}
    public void onInterstitialExpired(){}
}
