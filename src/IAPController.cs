/*
 * Buys a store product and applies it once paid: remove_ad turns ads off, while any other product
 * adds its coin pack after PriceController.CalculatePrice; PurchaseCompleted reports the outcome.
 */
using System;
using UnityEngine.Purchasing;

public static class IAPController
{
    public const string REMOVE_AD = "remove_ad";

    public static Action<bool> PurchaseCompleted;

    // Coin packs by product id, in base prices (PriceController.CalculatePrice).
    private static int PackCoins(string productId) => productId switch { "coins_small" => 10, "coins_big" => 50, _ => 0 };

    public static void Buy(string productId)
    {
        Store.Purchase(productId, paid =>
        {
            if (paid && productId == REMOVE_AD)
                AdController.RemoveAD = true;
            else if (paid)
                CoinsController.AddCoins(PriceController.CalculatePrice(PackCoins(productId)));
            // It is raised on failed purchases too, with false.
            PurchaseCompleted?.Invoke(paid);
        });
    }
}
