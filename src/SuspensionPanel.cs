/*
 * Lets the player confirm and pay for suspension changes. SaveClick shows a priced confirmation
 * popup whose callback, Save, takes the coins, saves the car's suspension and hides the panel;
 * Back reloads the stored suspension, dropping any unsaved edits.
 */
using System;
using I2.Loc;
using UnityEngine;

public class SuspensionPanel : MonoBehaviour
{
	private int _cost;

	private void Awake()
	{
		_cost = PriceController.CalculatePrice(Globals.SUSPENSION_COST);
	}

	public void SaveClick()
	{
		string text = I2.Loc.ScriptLocalization.Get("SUSPENSION_BUY") + "\n<b>" + I2.Loc.ScriptLocalization.Get("COST").Replace("<price>", "$" + _cost.ToString("N0")) + "</b>";
		PopUpController.instance.ShowPopUp(I2.Loc.ScriptLocalization.Get("CONFIRM").ToUpper(), text, null, Save);
	}

	private void Save()
	{
		// If the coins can't be taken, nothing is saved and the panel stays open.
		if (!CoinsController.SubtractCoins(_cost, true, false))
			return;

		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", _cost, "Parts", "Suspension");
		GarageController.CurrentCar.Save(typeof(SuspensionController));
		GarageController.UpdateCarIcon();
		PanelViewQueue.instance.Hide();
	}

	public void Back()
	{
		GarageController.CurrentCar.Reload(typeof(SuspensionController));
		PanelViewQueue.instance.Hide();
	}
}
