/*
 * Listens for IAPController purchase results. Every result hides the coins shop, and a successful
 * one also shows the thank-you popup.
 */
using UnityEngine;

public class ThankYouPopUp : Singleton<ThankYouPopUp>
{
	[SerializeField]
	private GameObject _popup;

	[SerializeField]
	private PopUpAnimation _coinsShop;

	private void Awake()
	{
		IAPController.PurchaseCompleted += PurchaseCompleted;
	}

	private void OnDisable()
	{
		IAPController.PurchaseCompleted -= PurchaseCompleted;
	}

	private void PurchaseCompleted(bool success)
	{
		_coinsShop.Hide();
		if (success)
		{
			ThankYou();
		}
	}

	/// <summary>
	/// Only activates _popup; nothing in this class hides it again.
	/// </summary>
	public void ThankYou()
	{
		_popup.SetActive(true);
	}
}
