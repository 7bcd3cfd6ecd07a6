/*
 * Gates and shows Appodeal interstitial and rewarded ads, and hands each ad's close back to one
 * pending caller callback. Awake registers the SDK listeners and subscribes to the GDPR result.
 * The first GDPR result configures and initializes the SDK and seeds the per-type show counters.
 * Show relies on that step having run, since it increments those counter entries.
 */
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using GameAnalyticsSDK;
using I2.Loc;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public class AdController : MonoBehaviour {
	/// <summary>
	/// Blocks every ad type except rewarded video, so rewarded ads still show after a purchase.
	/// </summary>
	public static bool RemoveAD = false;
	
	private static bool _initialized;
	/// <summary>
	/// Holds the time of the first TimeToShow request for each ad type.
	/// </summary>
	private static readonly Dictionary<int, float> _lastShow = new Dictionary<int, float>();
	private static readonly Dictionary<int, int> _showCount = new Dictionary<int, int>();
	
	/// <summary>
	/// This is a single slot, so a second Show before the first ad closes replaces the earlier
	/// callback.
	/// </summary>
	private static Action<bool> _afterShow;
	private const string AD_ID = "YOUR_APPODEAL_APP_KEY";

	private void Awake() {
		Appodeal.setRewardedVideoCallbacks(new AppodealRevardedVideoListener());
		Appodeal.setInterstitialCallbacks(new AppodealInterstitialVideoListener());
		GDPRPanelController.GDPRResult += GDPRResult;
	}

	public static void CheckPlayerInventory() {
		if (PlayFabController.UserInventory == null)
			return;
		foreach (ItemInstance item in PlayFabController.UserInventory) {
			if(item.ItemClass != "RemoveAD")
				continue;
			RemoveAD = true;
			return;
		}
	}

	private static void GDPRResult(bool gdprState) {
		if(_initialized)
			return;
		Appodeal.setAutoCache(Appodeal.INTERSTITIAL, false);
		Appodeal.disableNetwork("vungle");
		Appodeal.disableNetwork("facebook");
		Appodeal.disableNetwork("mobivista");
		Appodeal.disableNetwork("ogury");
		if (SystemInfo.operatingSystem.Contains("API-26"))
			Appodeal.disableNetwork("mopub");
		Appodeal.initialize (AD_ID, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, gdprState);
		_showCount.Add(Appodeal.INTERSTITIAL, 0);
		_showCount.Add(Appodeal.REWARDED_VIDEO, 0);
		_initialized = true;
	}

	public static void ShowComplete(bool finish = true) {
		if(_afterShow == null)
			return;
		_afterShow (finish);
		_afterShow = null;
	}

	/// <summary>
	/// The first request for a type records the time and returns true. Later requests pass once the
	/// elapsed time reaches the timeout: with 10 recorded and a timeout of 60, time 70 gives 60,
	/// which is not below 60, so it returns true.
	/// </summary>
	public static bool TimeToShow(int adType) {
		if (!_lastShow.ContainsKey(adType)) {
			_lastShow.Add (adType, Time.fixedTime);
			return true;
		}
		return !(Time.fixedTime - _lastShow[adType] < Globals.AD_SHOW_TIMEOUT);
	}

	public static void Show(int adType, string placement, Action<bool> action = null) {
		Debug.Log($"RemoveAD = {RemoveAD}, adType: {adType}, canShow: {Appodeal.canShow(adType, placement)}, isLoaded: {Appodeal.isLoaded(adType)}");
		if (RemoveAD && Appodeal.REWARDED_VIDEO != adType)
			return;
		if (!Appodeal.canShow(adType, placement))
			return;

		_afterShow = action;

		// Only the first three shows per type send an analytics event, such as
		// "ADShow:Rewarded:2", with the rounded play time as its value.
		if (++_showCount[adType] <= 3)
			GameAnalytics.NewDesignEvent($"ADShow:{GetAdTypeName(adType)}:{_showCount[adType]}", (float)Math.Round(Time.time));
		Appodeal.show (adType, placement);
	}

	private static string GetAdTypeName(int adType) {
		switch (adType) {
			case Appodeal.INTERSTITIAL:
				return "Interstitial";
			case Appodeal.REWARDED_VIDEO:
				return "Rewarded";
			default:
				return "Unknown";
		}
	}
}
