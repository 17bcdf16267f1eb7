// Stand-in for Lorvizo.InAppPurchases.InAppManager: no store; a purchase fails (its success callback is not called) and restore finds nothing, unless a test sets TestStorePays / TestOwnedSkus.
using System;
using System.Collections.Generic;

namespace Lorvizo.InAppPurchases
{
    public class InAppManager
    {
        public static readonly InAppManager instance = new InAppManager();

        // Test switches: the store charges and confirms purchases; SKUs the account owns (given back by restore).
        public static bool TestStorePays;
        public static readonly List<string> TestOwnedSkus = new List<string>();

        public static readonly List<Purchase> Attempts = new List<Purchase>();

        public void Purchase(Purchase purchase, Action onSuccess)
        {
            Attempts.Add(purchase);
            if (TestStorePays && onSuccess != null) onSuccess();
        }

        public void RestorePurchases(Action<List<string>> onRestored)
        {
            onRestored(new List<string>(TestOwnedSkus));
        }
    }
}
