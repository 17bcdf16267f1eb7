// Stand-in for the Chartboost ads helper AdsWrapper: no network, so nothing is ever cached.
public static class AdsWrapper
{
    public static bool ChartboostHasCachedInterstitial(string location) { return false; }
}
