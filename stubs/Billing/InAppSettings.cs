// Stand-in for Lorvizo.InAppPurchases.InAppSettings: the store product id (SKU) of each Purchase.
namespace Lorvizo.InAppPurchases
{
    public class InAppSettings
    {
        public static readonly InAppSettings instance = new InAppSettings();

        public string GetSKU(Purchase purchase) { return purchase.ToString().ToLowerInvariant(); }
    }
}
