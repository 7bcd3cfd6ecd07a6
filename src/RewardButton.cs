/*
 * Shows a pulsing "double reward" button only when Appodeal reports that a rewarded video can be
 * shown. A bar under it shrinks to nothing over _availableTime seconds, after which the button
 * hides itself. Start records the start time and the bar width per tick; the Timeout coroutine
 * then resizes the bar every frame from elapsed UTC time.
 */
using System.Collections;
using System;
using I2.Loc;
using AppodealAds.Unity.Api;
using TMPro;
using UnityEngine;

public class RewardButton : MonoBehaviour
{
    [Space]
    [SerializeField]
    private float _rewardScaleSize = 1.1f;
    [SerializeField]
    private float _rewardScaleTime = 0.5f;
    [SerializeField]
    private float _availableTime = 5;
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private RectTransform _barFillImage;

    private long _spanTicks;
    private DateTime _startTime;
    private float _oneTickWidth;
    private long _currentTicks;

    private void Awake()
    {
        // Checked once; if no video can be shown the object is deactivated here, so Start and the
        // timer do not run while it stays inactive.
        if (!Appodeal.canShow(Appodeal.REWARDED_VIDEO))
        {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        _spanTicks = TimeSpan.FromSeconds(_availableTime).Ticks;
        _startTime = DateTime.UtcNow;
        // Bar width per tick is the starting width over the total ticks; for example 200 px over 5
        // s (50,000,000 ticks) gives 0.000004 px per tick.
        _oneTickWidth = _barFillImage.sizeDelta.x / _spanTicks;

        _text.text = ScriptLocalization.Get("DOUBLE_REWARD");
        LeanTween.scale(transform as RectTransform, 
            new Vector3(_rewardScaleSize, _rewardScaleSize, _rewardScaleSize), 
            _rewardScaleTime).setEase(LeanTweenType.linear).setLoopPingPong();

        StartCoroutine(Timeout());
    }

    private IEnumerator Timeout()
    {
        do
        {
            _currentTicks = (DateTime.UtcNow - _startTime).Ticks;
            // Width is per-tick width times remaining ticks; with 2.5 of 5 seconds elapsed, a 200
            // px bar is 100 px. Wall-clock time is used, so Time.timeScale does not slow it.
            _barFillImage.sizeDelta = new Vector2(_oneTickWidth * (_spanTicks - _currentTicks), _barFillImage.sizeDelta.y);

            yield return null;
        } while (_currentTicks < _spanTicks);

        // Reached once elapsed ticks reach the span; deactivating the object also ends this
        // coroutine.
        gameObject.SetActive(false);
    }
}
