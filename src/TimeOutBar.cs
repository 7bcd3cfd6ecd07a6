/*
 * Shrinks a fill bar from its full width to zero over a given number of seconds, then hides
 * itself. Time is measured from UTC wall-clock time, not frame time. StartTimer restarts the
 * countdown, and Stop or disabling the object ends it and restores the full width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeOutBar : MonoBehaviour
{
	[SerializeField]
	private RectTransform _barFillImage;

	private Coroutine _coroutine;
    private long _spanTicks;
    private System.DateTime _startTime;
    private float _oneTickWidth;
    private long _currentTicks;

    private Vector2 startWidth;

    private void Awake()
    {
        // The full width is captured once, so that OnDisable can restore it.
        startWidth = _barFillImage.sizeDelta;
    }

    public void StartTimer(float seconds)
	{
        gameObject.SetActive(true);
        // A timer still running is replaced, not run alongside.
        if(_coroutine != null)
            StopCoroutine(_coroutine);
        _spanTicks = System.TimeSpan.FromSeconds(seconds).Ticks;
        _startTime = System.DateTime.UtcNow;
        // This is the width per tick, so the width left is this value times the ticks remaining;
        // for example, a 200-unit bar over 2 seconds (20,000,000 ticks) gives 0.00001 per tick.
        _oneTickWidth = startWidth.x / _spanTicks;
		_coroutine = StartCoroutine(Timeout());
    }

    public void Stop()
	{
		if(_coroutine != null)
			StopCoroutine(_coroutine);
		gameObject.SetActive(false);
    }

	private void OnDisable()
	{
		Stop();
		_barFillImage.sizeDelta = startWidth;
    }

	IEnumerator Timeout()
	{
		do
		{
			_currentTicks = (System.DateTime.UtcNow - _startTime).Ticks;
			_barFillImage.sizeDelta = new Vector2(_oneTickWidth * (_spanTicks - _currentTicks), _barFillImage.sizeDelta.y);
            yield return null;
        }
		while (_currentTicks < _spanTicks);

        _barFillImage.sizeDelta = new Vector2(startWidth.x, _barFillImage.sizeDelta.y);
        gameObject.SetActive(false);
    }
}
