// Stand-in for the in-app purchase store (billing): answers unpaid.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        // Only a test's own call sets it.
        public static bool Paid;

        public static void Purchase(string productId, Action<bool> result)
        {
            Engine.Later(() => result(Paid));
        }
    }
}
