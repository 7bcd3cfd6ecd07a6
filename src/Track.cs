using System;
using AppodealAds.Unity.Api;
using UnityEngine;

/// <summary>
/// One per map scene: spawns the player's car, takes checkpoints in id order, keeps the run's score
/// and pays the result when the run ends.
/// </summary>
public class Track : Singleton<Track>
{
    [SerializeField]
    private CheckPoint[] _checkPoints;
    [SerializeField]
    private int _laps = 3;
    [SerializeField]
    private float _countDown = 3f;

    // Set by the Track to its failure handler; CarCrushController invokes it at the crash limit.
    public Action Crush;
    public bool LevelStop;

    private const int SCORE_PER_COIN = 10;

    private CheckPoint _lastPoint;
    private int _nextPoint;
    private int _lap;
    private int _score;
    private int _coins;
    private bool _rewarded;
    private Vector3 _startPosition;
    private Quaternion _startRotation = Quaternion.identity;

    private void Awake()
    {
        Crush = () => Finish(false);
    }

    private void Start()
    {
        GarageController.CarCreated += CarCreated;

        if (PhotonNetwork.inRoom)
            CarSpawner.instance.OnlineSpawn(GarageController.CurrentObj);
        else
            GarageController.CreateCurrentCar();
    }

    private void OnDestroy()
    {
        GarageController.CarCreated -= CarCreated;
    }

    private void CarCreated(CarController car)
    {
        // An online car carries its save as instantiation data.
        var view = car.GetComponent<PhotonView>();
        if (PhotonNetwork.inRoom && view != null && view.instantiationData != null && view.instantiationData.Length > 0
            && view.instantiationData[0] is byte[] save && save.Length > 0)
            car.Load(save);
        // An online car's label shows the player's name.
        if (PhotonNetwork.inRoom && car.GetComponentInChildren<CarNickname>(true) is CarNickname nickname)
            nickname.GetComponent<TMPro.TMP_Text>().text = PhotonNetwork.playerName;

        // The car's solid collider is the one checkpoints see.
        var collider = Array.Find(car.GetComponentsInChildren<Collider>(), c => !c.isTrigger);
        if (collider != null)
            car.ColliderObject = collider.gameObject;

        _startPosition = car.transform.position;
        _startRotation = car.transform.rotation;

        TrackCanvas.instance.InitializeCanvas(car);
        if (GameModeController.Mode == GameMode.Race)
            TrackCanvas.instance.SetProgress(0, _laps);
        else
            TrackCanvas.instance.SetProgress(0f);
        TrackCanvas.instance.StartCountDown(_countDown);
    }

    /// <summary>
    /// Only the next checkpoint in id order counts. Passing the last one ends a lap (Race) or the
    /// run; Freeride starts over instead.
    /// </summary>
    public void EnterPoint(CheckPoint point)
    {
        if (point == null || LevelStop || point.Id != _nextPoint)
            return;

        _lastPoint = point;
        _nextPoint++;

        if (GameModeController.Mode == GameMode.Race)
        {
            if (_nextPoint < _checkPoints.Length)
                return;
            _nextPoint = 0;
            _lap++;
            if (_lap >= _laps)
                Finish(true);
            else
                TrackCanvas.instance.SetProgress(_lap, _laps);
            return;
        }

        TrackCanvas.instance.SetProgress(100 * _nextPoint / _checkPoints.Length);
        if (_nextPoint < _checkPoints.Length)
            return;
        if (GameModeController.Mode == GameMode.Freeride)
            _nextPoint = 0;
        else
            Finish(true);
    }

    public void ReturnToLastPoint()
    {
        var car = GarageController.CurrentCar;
        if (car == null)
            return;

        if (_lastPoint != null)
            car.SetPosition(_lastPoint.transform.position, _lastPoint.transform.rotation);
        else
            car.SetPosition(_startPosition, _startRotation);
        car.GetRigidbody().velocity = Vector3.zero;
    }

    /// <summary>
    /// Takes a finished drift: its points, or in LongDrift its length in milliseconds, where the
    /// longest drift is the score.
    /// </summary>
    public void AddScore(int score)
    {
        if (LevelStop)
            return;

        if (GameModeController.Mode == GameMode.LongDrift)
        {
            _score = Mathf.Max(_score, score);
            TrackCanvas.instance.SetScore(TimeSpan.FromMilliseconds(_score));
        }
        else
        {
            _score += score;
            TrackCanvas.instance.SetScore(_score);
        }
    }

    private void Finish(bool success)
    {
        if (LevelStop)
            return;
        LevelStop = true;

        TrackCanvas.instance.LevelComplete();

        _coins = success ? _score / SCORE_PER_COIN : 0;
        CoinsController.AddCoins(_coins);

        LadaStatistic.RidesCount++;
        if (success)
            LadaStatistic.FinishCount++;
        else
            LadaStatistic.CrushCount++;
        LadaStatistic.Scores += _score;
        LadaStatistic.MaxScores = Mathf.Max(LadaStatistic.MaxScores, _score);
        LadaStatistic.Money += _coins;
    }

    /// <summary>
    /// A finished rewarded video pays the run's coins once more, once.
    /// </summary>
    public void ShowReward()
    {
        if (_rewarded)
            return;

        AdController.Show(Appodeal.REWARDED_VIDEO, "Reward", finished =>
        {
            if (!finished || _rewarded)
                return;
            _rewarded = true;
            CoinsController.AddCoins(_coins);
            LadaStatistic.Money += _coins;
        });
    }
}
