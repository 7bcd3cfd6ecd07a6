/*
 * Fills the shop's reward and donation window: it shows the video reward amount, hooks up the
 * video and two external-link buttons, and polls every second whether a rewarded video can be
 * shown. The video and purchase buttons are usable only while PlayFab reports a login. Watching a
 * video to the end grants coins, logs an analytics resource event and calls a cloud script.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DonateWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _videoReward = null;
    [SerializeField] private TextMeshProUGUI _instagramReward = null;
    [SerializeField] private TextMeshProUGUI _vkReward = null;
    [SerializeField] private Button _videoButton = null;
    [SerializeField] private Button _instagramButton = null;
    [SerializeField] private Button _vkButton = null;
    [SerializeField] private Button _removeADButton = null;
    [SerializeField] private Button[] _inappButtons = null;


    private ObscuredInt _socialReward;
    
    void Awake()
    {
        _videoReward.text = "+ " +  PriceController.CalculatePrice(Globals.GARAGE_REWARD_COINS) + " <sprite name=\"Money_Fill\">";
        
        _videoButton.onClick.AddListener(VideoClick);
        _instagramButton.onClick.AddListener(InstagramClick);
        _vkButton.onClick.AddListener(VKClick);

        // Polling starts half a second after Awake and then runs once a second, so the video
        // button also re-enables itself after a click.
        InvokeRepeating("CheckVideo",0.5f, 1f);
    }

    private void CheckVideo()
    {
        _videoButton.interactable =  AppodealAds.Unity.Api.Appodeal.canShow(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, "Shop") && PlayFabController.LoggedIn;
    }

    private void OnEnable()
    {
        // Ad removal is offered only when it is not already active and the player is logged in.
        _removeADButton.interactable = !AdController.RemoveAD && PlayFabController.LoggedIn;

        foreach (var button in _inappButtons)
        {
            button.interactable = PlayFabController.LoggedIn;
        }
    }

    private void VideoClick()
    {
        // The button is disabled right away to block repeat taps while the ad shows; the next
        // CheckVideo poll sets it again.
        _videoButton.interactable = false;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ShowReward:Shop");

        AdController.Show(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, "Shop", (finish) =>
        {
            // Coins are granted only when the ad reports it finished; if it is skipped or fails,
            // nothing is given.
            if (!finish)
            {
                return;
            }

            CoinsController.AddCoins(PriceController.CalculatePrice(Globals.GARAGE_REWARD_COINS));
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", PriceController.CalculatePrice(Globals.GARAGE_REWARD_COINS), "Reward", "video");
            
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "addReward"
            }, null, null);
        });
    }
    

    /// <summary>
    /// Both social buttons just open an external profile link and grant nothing here.
    /// </summary>
    private void InstagramClick()
    {
        Application.OpenURL("instagram://user?username=examplegamestudio");
    }

    private void VKClick()
    {
        Application.OpenURL("https://vk.com/examplegamestudio_page");
    }
}
