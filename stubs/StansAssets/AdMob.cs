// Stand-in for Stan's Assets' Google Mobile Ads (AndroidAdMobController, GoogleMobileAdBanner): no ad network; the calls do nothing.
using SA.Common.Pattern;

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
    public void LoadInterstitialAd()
    {
    }

    public void LoadRewardedVideo()
    {
    }

    public void ShowInterstitialAd()
    {
    }

    public void ShowRewardedVideo()
    {
    }
}

public interface GoogleMobileAdBanner
{
    bool IsLoaded { get; }
    bool IsOnScreen { get; }
    void Hide();
    void Show();
}
