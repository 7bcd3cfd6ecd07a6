/*
 * Shows the coin balance and animates it toward each new value reported by CoinsController,
 * together with a +/- popup of the last change, and opens a panel on a not-enough-coins event.
 * Handlers are subscribed in Awake and removed in OnDestroy, while OnEnable snaps the text
 * straight to the current balance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinsIndicator: MonoBehaviour
{
	[SerializeField]
	private Text _coinsCount;
	[SerializeField]
	private int _addTime = 5;
	[SerializeField]
	private string _addAnimationName;
	[SerializeField]
	private GameObject _noEnoughtPanel;
	[SerializeField]
	private Text _addText;
	[SerializeField]
	private Animation _animationController;
	int _currentAmount;
	Coroutine _coinsCoroutine;

	void Awake ()
	{
		CoinsController.UpdateCoins += UpdateCoins;
		CoinsController.NoEnoughtsCoins += NoEnoughtsCoins;
	}

	private void OnDestroy()
	{
		CoinsController.UpdateCoins -= UpdateCoins;
		CoinsController.NoEnoughtsCoins -= NoEnoughtsCoins;
	}

	private void NoEnoughtsCoins(int shortfall)
	{
		_noEnoughtPanel.SetActive(true);
	}

	private void OnEnable()
	{
		UpdateAmount(CoinsController.Coins);
	}

	private void UpdateAmount(int amount)
	{
		_currentAmount = amount;
		_coinsCount.text = _currentAmount.ToString("N0");
	}

	public void UpdateCoins(int amount)
	{
		// Updates that arrive while the indicator is inactive are skipped, and OnEnable later
		// shows the correct total.
		if (!gameObject.activeInHierarchy)
			return;

		ShowAnimation(CoinsController.LastAdd);

		// Stops any running count animation so only one coroutine writes the text.
		if (_coinsCoroutine != null)
			StopCoroutine(_coinsCoroutine);

		_coinsCoroutine = StartCoroutine(UpdateCoinsCoroutine(amount));
	}

	void ShowAnimation(int add)
	{
		if (add is 0)
			return;

		_addText.text = (add > 0 ? "+" : "-") + System.Math.Abs(add).ToString("N0");
		_animationController.Play(_addAnimationName);
	}

	private IEnumerator UpdateCoinsCoroutine(int amount)
	{
		// Steps the count over _addTime frames. Going from 100 to 123 with _addTime 5 adds 4 per
		// frame (23/5) and reaches 120; the final UpdateAmount then sets 123 exactly.
		int difference = System.Math.Abs(amount - _currentAmount);
		int addatsecond = 0;

		if (difference <= _addTime)
			addatsecond = amount > _currentAmount ? 1 : -1;
		else
			addatsecond = (difference / _addTime) * (amount > _currentAmount ? 1 : -1);

		for (int i = 0; i < _addTime; i++)
		{
			_currentAmount += addatsecond;
			_coinsCount.text = _currentAmount.ToString("N0");
			yield return null;
		}

		UpdateAmount(amount);
	}
}
