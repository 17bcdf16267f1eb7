// Stand-in for the ironSource banner wrapper and ironSource's IronSourceBannerPosition: no network; the banner state is kept.
public enum IronSourceBannerPosition { TOP = 1 }

public class IronSourceAdsWrapper
{
    public static readonly IronSourceAdsWrapper Instance = new IronSourceAdsWrapper();

    public bool BannerShown;
    public IronSourceBannerPosition BannerPosition;

    public void ShowBaner(IronSourceBannerPosition position) { BannerShown = true; BannerPosition = position; }
    public void DestroyBaner() { BannerShown = false; }
}
