/*
 * Drives the in-race HUD. It switches between the screen groups in _uiArray and shows lap or
 * progress, score or time, the crash indicator, the start countdown, respawn and pause. Awake sets
 * the titles from the game mode and keeps the chat and respawn button only for online freeride.
 * InitializeCanvas wires the camera, dashboard, mobile buttons and drift canvas to the player car,
 * and CanRide gates driving. Scene exits go through LoadMenu, which resets the time scale before
 * loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using I2.Loc;
using Photon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TrackCanvas : Singleton<TrackCanvas>
{
    [SerializeField]
    private GameObject _alert;
    [SerializeField]
    private GameObject _playerWait;
    [SerializeField]
    private TimeOutBar _hurryUp;

    [Space]
    [SerializeField]
    private StartLight _startLight;
    [SerializeField]
    private Animation _readyAnimation;

    [Space]
    [SerializeField]
    private TextMeshProUGUI _progressTitle;
    [SerializeField]
    private TextMeshProUGUI _scoreTitle;
    [SerializeField]
    private Text _progressData;
    [SerializeField]
    private Text _scoreData;

    [Space]
    [SerializeField]
    private GameObject _progressObj;
    [SerializeField]
    private GameObject _respawnButton;
    [Header("ChatObjects")]
    [SerializeField]
    private GameObject _chat;

    [Space]
    [SerializeField]
    private Image _crushIndicator;
    [SerializeField]
    private UIScreen[] _uiArray;
    public OrbitCamera OrbitCamera;

    private UIScreen activeUI;

    [Header("Pause panel buttons")]
    [SerializeField]
    private GameObject _restartButton;
    [SerializeField]
    private float _crushIndicatorDelay = 1f;
    private const int MIN_RESPAWN_DIFFERENCE = 5;
    private DateTime _lastRespawn = DateTime.MinValue;
    private bool _pause;
    [Header("Initialize components")]
    [SerializeField]
    private DriftCanvas _driftCanvas;
    [SerializeField]
    private RCC_Camera _camera;
    [SerializeField]
    private RCC_DashboardInputs _dashboardInputs;
    [SerializeField]
    private RCC_MobileButtons _mobileButtons;
    private Coroutine _coroutine;
    private Color _crushDisableColor;
    private ScreenType _currentMode;

    private void Awake()
    {
        _crushDisableColor = _crushIndicator.color;
        _alert.SetActive(false);
        _playerWait.SetActive(false);
        _hurryUp.gameObject.SetActive(false);

        _restartButton.SetActive(!PhotonNetwork.inRoom);

        // The starting screen is the first entry whose first object is already active. activeUI is
        // what Pause and SetMode later compare against and hide.
        activeUI = Array.Find(_uiArray, ui => ui.go[0].activeInHierarchy);
        _scoreData.text = "0";
        _progressTitle.text = ScriptLocalization.Get(GameModeController.Mode == GameMode.Race ? "LAP" : "PROGRESS");
        _scoreTitle.text = ScriptLocalization.Get(GameModeController.Mode == GameMode.LongDrift ? "TIME" : "SCORE").ToUpper();

        // Online freeride shows the chat and respawn button in place of the score block; every
        // other mode destroys the chat object.
        if (GameModeController.Online && GameModeController.Mode == GameMode.Freeride)
        {
            _chat.SetActive(true);
            _respawnButton.SetActive(true);
            _scoreTitle.transform.parent.gameObject.SetActive(false);
        }
        else
            Destroy(_chat);
    }

    public RCC_Camera GetCamera() => _camera;

    public void Respawn()
    {
        // With MIN_RESPAWN_DIFFERENCE at 5, a call 3 seconds after the last respawn is ignored.
        // The DateTime.MinValue initial stamp lets the first call through.
        if ((DateTime.UtcNow - _lastRespawn).TotalSeconds < MIN_RESPAWN_DIFFERENCE)
            return;

        Track.instance.ReturnToLastPoint();
        _lastRespawn = DateTime.UtcNow;
    }

    public void ProgressActive(bool enable) => _progressObj.SetActive(enable);

    public void Alert(bool show) => _alert.SetActive(show);

    public void SetProgress(int currentLap, int totalLaps)
    {
        // currentLap is zero-based: lap 0 of 3 shows "1/3". A currentLap of totalLaps or more
        // shows "3/3".
        _progressData.text = (currentLap >= totalLaps ? totalLaps : (currentLap + 1)) + "/" + totalLaps;
    }

    public void SetProgress(float percent)
    {
        _progressData.text = percent.ToString();
    }

    public void SetScore(TimeSpan span)
    {
        _scoreData.fontSize = 47;
        // Formats a time as minutes:seconds:milliseconds, so 1 min 5.042 s shows 01:05:0042; any
        // hours are not shown.
        _scoreData.text = string.Format("{0:00}:{1:00}:{2:0000}", span.Minutes, span.Seconds, span.Milliseconds);
    }

    public void SetScore(int score)
    {
        _scoreData.text = score.ToString("N0");
    }

    public void LevelComplete() => SetMode(ScreenType.LevelComplete);

    public void LoadMenu(string name = "Garage")
    {
        // Resets the time scale here because Pause can leave it at 0.
        Time.timeScale = 1;
        LoaderUI.instance.LoadScene(name);

        if (AdController.TimeToShow(AdType.Interstitial))
            AdController.Show(AdType.Interstitial, "LevelComplete", null);
    }

    public void Restart() => LoadMenu(SceneManager.GetActiveScene().name);

    public void Menu()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
            GameModeController.Online = false;
        }

        LoadMenu();
    }

    public void Reward() => Track.instance.ShowReward();

    private void OnApplicationPause(bool pauseStatus)
    {
        // Sending the app to the background opens the pause screen unless the game is already
        // paused.
        if (pauseStatus && !_pause)
            Pause(true);
    }

    public void Pause(bool pause)
    {
        // Does nothing once the level has stopped. Inside a Photon room time keeps running, so
        // pausing only switches screens.
        if (Track.instance.LevelStop)
            return;

        _pause = pause;
        if (!PhotonNetwork.inRoom)
            Time.timeScale = pause ? 0 : 1;

        // Pausing and unpausing leave the completion and opponent-wait screens in place.
        if (activeUI.type != ScreenType.DuelComplete
            && activeUI.type != ScreenType.LevelComplete
            && activeUI.type != ScreenType.OpponentWait)
            SetMode(pause ? ScreenType.Pause : ScreenType.Game);
    }

    public void Crash(int count, int maxcount)
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);

        // At maxcount the indicator stays solid yellow. Otherwise it blinks faster with more
        // crashes: a 1 s delay and 2 crashes give 0.5 s on and 0.5 s off.
        if (count >= maxcount)
        {
            _crushIndicator.color = Color.yellow;
            return;
        }

        _coroutine = StartCoroutine(IndicatorPingPong(_crushIndicatorDelay / count));
    }

    private IEnumerator IndicatorPingPong(float delay = 1f)
    {
        while (true)
        {
            _crushIndicator.color = Color.yellow;
            yield return new WaitForSeconds(delay);
            _crushIndicator.color = _crushDisableColor;
            yield return new WaitForSeconds(delay);
        }
    }

    public void SetMode(ScreenType type)
    {
        var nextUI = Array.Find(_uiArray, ui => ui.type == type);

        // A screen entry whose object array is null aborts the switch and keeps the current
        // screen.
        if (nextUI.go == null)
        {
            Debug.LogError("Next UI is null");
            return;
        }

        // Hides the current screen's objects before showing the next, so objects shared by both
        // screens end up active.
        Array.ForEach(activeUI.go, go => go.SetActive(false));
        activeUI = nextUI;
        Array.ForEach(activeUI.go, go => go.SetActive(true));
    }

    /// <summary>
    /// This string overload is for UI events. Enum.Parse here is case-sensitive, so the name must
    /// match a ScreenType member exactly.
    /// </summary>
    public void SetMode(string type) => SetMode((ScreenType)Enum.Parse(typeof(ScreenType), type));

    public void InitializeCanvas(CarController carController)
    {
        _camera.SetPlayerCar(carController.gameObject);
        _dashboardInputs.SetController(carController.GetCarController());
        _mobileButtons.SetController(carController.GetCarController());
        carController.GetDriftManager().SetCanvas(_driftCanvas);

        OrbitCamera.CentralPoint = carController.transform;
    }

    /// <summary>
    /// startWait is a static member of RCC_CarControllerV3, so it is shared by every instance
    /// rather than set per car.
    /// </summary>
    public void CanRide(bool enable) => RCC_CarControllerV3.startWait = !enable;

    public void StartCountDown(float seconds, string info = "")
    {
        StartCoroutine(CountDownCoroutine(seconds, info));
    }

    private IEnumerator CountDownCoroutine(float seconds, string info)
    {
        // Driving stays locked for the whole countdown. After a 1 s wait, three lights each take a
        // third of seconds (3 s gives 1 s per light), then the fourth light marks the start and
        // driving is released. Realtime waits keep the countdown running at any time scale.
        CanRide(false);

        yield return new WaitForSecondsRealtime(1);

        _startLight.SetInfo(info);
        _startLight.gameObject.SetActive(true);
        _readyAnimation.Play("ReadyEnable");

        var oneSecond = seconds / 3;
        for (int i = 0; i < 3; i++)
        {
            _startLight.EnableLight(i + 1);
            yield return new WaitForSecondsRealtime(oneSecond);
            _readyAnimation.Stop();
        }

        CanRide(true);

        _startLight.EnableLight(4);
        yield return new WaitForSecondsRealtime(0.15f);

        _readyAnimation.Play("ReadyDisable");
        // Waits for ReadyDisable to finish before hiding the start light, and always yields at
        // least one frame.
        do
        {
            yield return null;

        } while (_readyAnimation.isPlaying);

        _startLight.gameObject.SetActive(false);
    }

    public void PlayerWait(bool wait) => _playerWait.SetActive(wait);

    public void HurryUp(float seconds)
    {
        _hurryUp.StartTimer(seconds);
        _driftCanvas.HideDistance();
    }

    public void HurryUpStop() => _hurryUp.Stop();
}
