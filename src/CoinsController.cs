/*
 * Keeps the player's coin balance in ObscuredPrefs and announces each write through UpdateCoins.
 * SubtractCoins refuses when the balance is short and reports the shortfall, while
 * SubtractCoinsGaranted skips that check. Synchronization either pushes a new user's balance to
 * PlayFab or adopts the server's CN value, and calls next on success or error.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using System;
using UnityEngine;

public class CoinsController
{
    private const string COINS_SAVE = "COINS_SAVE";
    public static System.Action<int> UpdateCoins;
    public static System.Action<int> NoEnoughtsCoins;
    
    public static int Coins
    {
        // Until a value has been saved, reads fall back to the computed starting amount, and a
        // read never writes anything.
        get => ObscuredPrefs.GetInt(COINS_SAVE, PriceController.CalculatePrice(Globals.START_COINS));
        private set
        {
            ObscuredPrefs.SetInt(COINS_SAVE, value);
            UpdateCoins?.Invoke(value);
        }
    }

    public static int LastAdd { get; private set; }

    public static void AddCoins(int amount)
    {
        if (amount < 0)
        {
            return;
        }

        LastAdd = amount;
        Coins += amount;
    }
    
    public static bool SubtractCoins(int amount, bool car = false, bool sellamount = false)
    {
        if(amount < 0)
        {
            return false;
        }
        if (Coins < amount)
        {
            // Reports the missing amount: a balance of 30 and a price of 100 raise 70.
            NoEnoughtsCoins?.Invoke(amount-Coins);
            return false;
        }
        LastAdd = -amount;
        Coins -= amount;

        if (!car)
        {
            return true;
        }

        // A car purchase is also added to the current car's garage object, and with sellamount it
        // is added to its sell price too.
        GarageController.CurrentCar.GarageObj.SubtractAmount += amount;
        if (sellamount)
        {
            GarageController.CurrentCar.GarageObj.SellPrice += amount;
        }

        return true;
    }

    /// <summary>
    /// Deducts without checking the balance, so 30 minus 100 is saved as -70.
    /// </summary>
    public static bool SubtractCoinsGaranted(int amount)
    {
        if (amount < 0)
        {
            return false;
        }

        LastAdd = -amount;
        Coins -= amount;

        return true;
    }

    public static bool FakeSubtractCoins()
    {
        UpdateCoins?.Invoke(0);
        return true;
    }

    public static void Synchronization(bool newuser, System.Action next)
	{
		if (newuser)
		{
			PlayFabClientAPI.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
			{
				FunctionName = "synchronizeCoins",
				FunctionParameter = new { someValue = Coins }
			}, changeRes => {
				PlayFabController.WriteLog(changeRes);
				next?.Invoke();
			}, changeError =>
			{
				Debug.Log(string.Format("Error! Code {0}, Message: {1}", changeError.HttpCode, changeError.ErrorMessage));
				next?.Invoke();
			});
		}
		else
		{
			PlayFabClientAPI.GetUserInventory(new PlayFab.ClientModels.GetUserInventoryRequest(), res => {
				PlayFabController.UserInventory = res.Inventory;
				// The server balance wins, and the setter and its listeners run only when the two
				// values differ.
				if (res.VirtualCurrency["CN"] != Coins)
				{
					Coins = res.VirtualCurrency["CN"];
				}
				next?.Invoke();
			}, err =>
			{
				next?.Invoke();
			});
		}
	}
}
