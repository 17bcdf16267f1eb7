// Stand-in for Lorvizo.InAppPurchases.Purchase: the products sold in the store.
namespace Lorvizo.InAppPurchases
{
    public enum Purchase
    {
        Buggy, Bike, DarkFury, Velociraptor, SuperCar, SuperGun, Jetpack, UnlimitedFuel,
        CoinsPack1, CoinsPack2, CoinsPack3, CoinsPack4
    }
}
