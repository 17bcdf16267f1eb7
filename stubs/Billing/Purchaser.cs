// Stand-in for the Unity IAP sample CompleteProject.Purchaser: no store; a purchase fails (no callback) and no price is known, unless a test sets TestStorePays.
using System;
using System.Collections.Generic;

namespace CompleteProject
{
    public static class Purchaser
    {
        public static string Rubies1 = "rubies1";
        public static string Rubies2 = "rubies2";
        public static string Rubies3 = "rubies3";
        public static string Rubies4 = "rubies4";
        public static string Rubies5 = "rubies5";
        public static string UnlimitedFuel = "unlimitedfuel";
        public static string bike = "bike";
        public static string darkfury = "darkfury";
        public static string velociraptor = "velociraptor";

        // Test switch: the store charges and confirms purchases.
        public static bool TestStorePays;
        public static readonly List<string> Attempts = new List<string>();

        // On a confirmed purchase: onBought(), then onTierBought(n) for the coin pack RubiesN.
        public static void BuyProductID(string productId, Action onBought, Action<int> onTierBought = null)
        {
            Attempts.Add(productId);
            if (!TestStorePays) return;
            if (onBought != null) onBought();
            if (onTierBought != null) onTierBought(Array.IndexOf(new[] { Rubies1, Rubies2, Rubies3, Rubies4, Rubies5 }, productId) + 1);
        }

        // The store's localised price; null while no products are loaded (always, here).
        public static string GetPrice(string productId) { return null; }
    }
}
