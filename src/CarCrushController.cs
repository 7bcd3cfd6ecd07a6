/*
 * Counts hard hits against objects tagged "Barrier" during a track run and calls
 * Track.instance.Crush once the current game mode's limit is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CarCrushController : MonoBehaviour {
	[SerializeField]
	private float _energyLimit = 13;
	[SerializeField]
	private float _crushWaitTime = 1.5f;
	/// <summary>
	/// The mode sets the limit: 3 for Classic and ConeDestroy, 1 for LongDrift and Duel. Freeride
	/// disables counting.
	/// </summary>
	private int _crushCount = 3;
	private int _currentCrushCount;
	private bool _canCrush = true;

	private void Start() {
		if (!Track.instance)
			return;
		switch (GameModeController.Mode) {
			case GameMode.Classic:
			case GameMode.ConeDestroy:
				_crushCount = 3;
				break;
			case GameMode.LongDrift:
			case GameMode.Duel:
				_crushCount = 1;
				break;
			case GameMode.Freeride:
				_crushCount = 0;
				_canCrush = false;
				break;
		}
	}

	/// <summary>
	/// The cooldown makes one impact's repeated collision events count once. Counting resumes only
	/// while under the limit.
	/// </summary>
	private IEnumerator Wait () {
		_canCrush = false;
		yield return new WaitForSeconds(_crushWaitTime);
		_canCrush = _currentCrushCount < _crushCount;
	}

	private void OnCollisionEnter(Collision other) {
		if (!_canCrush || !other.gameObject.CompareTag ("Barrier"))
			return;
		if (other.contacts.Length >= 1)
			if (other.relativeVelocity.magnitude > _energyLimit) {
				++_currentCrushCount;
				TrackCanvas.instance.Crash(_currentCrushCount, _crushCount);
				StartCoroutine (Wait());
			}
		if (_currentCrushCount < _crushCount)
			return;
		_canCrush = false;
		if (Track.instance.Crush != null)
			Track.instance.Crush();
	}
}
