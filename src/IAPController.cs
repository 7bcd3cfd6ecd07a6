using System;
using UnityEngine.Purchasing;

public static class IAPController
{
    public static Action<bool> PurchaseCompleted;

    public static void Buy(string productId)
    {
        Store.Purchase(productId, paid => PurchaseCompleted?.Invoke(paid));
    }
}
