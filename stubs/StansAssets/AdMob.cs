// Stand-in for Stan's Assets' Google Mobile Ads (AndroidAdMobController, GoogleMobileAdBanner): set up with the ad unit ids; an ad loads while the network is up (the banner on a frame with the network up); a shown ad raises its opened event and, on the next frame, its closed or rewarded one; shown ads and the banner's Show and Hide are recorded in Calls.
using System;
using System.Collections;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
    public static readonly List<string> Calls = new List<string>();

    public event Action OnInterstitialLoaded;
    public event Action OnInterstitialOpened;
    public event Action OnInterstitialClosed;
    public event Action OnRewardedVideoLoaded;
    public event Action OnRewardedVideoAdOpened;
    public event Action<string, int> OnRewarded;
    public event Action<GoogleMobileAdBanner> OnBannerLoaded;

    private string _interstitialUnitId;
    private string _rewardedVideoUnitId;
    private Banner _banner;

    private static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

    public void Init(string interstitialUnitId, string rewardedVideoUnitId)
    {
        _interstitialUnitId = interstitialUnitId;
        _rewardedVideoUnitId = rewardedVideoUnitId;
    }

    public GoogleMobileAdBanner CreateAdBanner(string unitId, AdBannerPosition position, AdBannerSize size)
    {
        _banner = new Banner { Name = $"{unitId} {position} {size}" };
        return _banner;
    }

    private void Update()
    {
        if (_banner != null && !_banner.IsLoaded && Online)
        {
            _banner.IsLoaded = true;
            OnBannerLoaded?.Invoke(_banner);
        }
    }

    public void LoadInterstitialAd()
    {
        if (Online)
        {
            OnInterstitialLoaded?.Invoke();
        }
    }

    public void LoadRewardedVideo()
    {
        if (Online)
        {
            OnRewardedVideoLoaded?.Invoke();
        }
    }

    public void ShowInterstitialAd()
    {
        Calls.Add("interstitial " + _interstitialUnitId);
        OnInterstitialOpened?.Invoke();
        StartCoroutine(AfterView(() => OnInterstitialClosed?.Invoke()));
    }

    public void ShowRewardedVideo()
    {
        Calls.Add("rewarded video " + _rewardedVideoUnitId);
        OnRewardedVideoAdOpened?.Invoke();
        StartCoroutine(AfterView(() => OnRewarded?.Invoke("reward", 1)));
    }

    /// <summary>
    /// A view ends on the next frame.
    /// </summary>
    private static IEnumerator AfterView(Action ended)
    {
        yield return null;
        ended();
    }

    private class Banner : GoogleMobileAdBanner
    {
        public string Name;
        public bool IsLoaded { get; set; }
        public bool IsOnScreen { get; private set; }

        public void Hide()
        {
            IsOnScreen = false;
            Calls.Add("banner hidden " + Name);
        }

        public void Show()
        {
            IsOnScreen = true;
            Calls.Add("banner shown " + Name);
        }
    }
}

public interface GoogleMobileAdBanner
{
    bool IsLoaded { get; }
    bool IsOnScreen { get; }
    void Hide();
    void Show();
}

public enum AdBannerPosition
{
    BOTTOM,
}

public enum AdBannerSize
{
    BANNER,
}
