using UnityEngine;

/// <summary>
/// On the car: measures drift from the Rigidbody's velocity against the car's heading, shows it on
/// the DriftCanvas and hands each finished drift to the Track. Idle until a canvas is set.
/// </summary>
public class DriftManager : MonoBehaviour
{
    public enum Mode
    {
        Master,
        Slave
    }

    [SerializeField]
    private float _minSpeed = 5f;
    [SerializeField]
    private float _minAngle = 15f;
    // Seconds of drifting per factor step.
    [SerializeField]
    private float _factorTime = 2f;
    // How much faster the factor grows while a barrier is near.
    [SerializeField]
    private float _closerBoost = 2f;

    private Rigidbody _rigidbody;
    private DriftCanvas _canvas;
    private bool _drifting;
    private bool _closer;
    private float _score;
    private float _time;
    private float _factorProgress;
    private int _factor;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        var closer = GetComponentInChildren<CloserMultipler>();
        if (closer != null)
            closer.ToCloser += near => _closer = near;
    }

    public void SetCanvas(DriftCanvas canvas)
    {
        _canvas = canvas;
        canvas.SetMode(Mode.Master);
    }

    private void Update()
    {
        if (_canvas == null || _rigidbody == null)
            return;

        var velocity = _rigidbody.velocity;
        var speed = velocity.magnitude;
        var angle = speed > 0f ? Vector3.Angle(transform.forward, velocity) : 0f;
        var longDrift = GameModeController.Mode == GameMode.LongDrift;

        if (speed > _minSpeed && angle > _minAngle)
        {
            if (!_drifting)
            {
                _drifting = true;
                _score = _time = _factorProgress = 0f;
                _canvas.ShowInfo(true);
            }

            _time += Time.deltaTime;
            _score += speed * angle * Time.deltaTime;
            _factorProgress += Time.deltaTime * (_closer ? _closerBoost : 1f);
            _factor = 1 + (int)(_factorProgress / _factorTime);

            if (longDrift)
                _canvas.UpdateScore(_time);
            else
                _canvas.UpdateScore((int)_score, _factor);
            return;
        }

        if (!_drifting)
            return;
        _drifting = false;
        _canvas.ShowInfo(false);

        var track = Track.instance;
        if (track != null && !track.LevelStop)
            track.AddScore(longDrift ? (int)(_time * 1000f) : (int)_score * _factor);
    }
}
