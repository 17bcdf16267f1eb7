// Stand-in for the AdMob rewarded-video manager: no network; requests are counted.
public class AdsManagerForAdMob
{
    public static readonly AdsManagerForAdMob instance = new AdsManagerForAdMob();

    public int Requests;

    public void RequestRewardedVideo() { Requests++; }
}
