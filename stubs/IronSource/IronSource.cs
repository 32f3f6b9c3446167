// Stand-in for the ironSource ads SDK (IronSource, IronSourceIAgent, IronSourceEvents and their types): ads are always ready, a shown rewarded video raises the rewarded event of a finished view; calls are recorded in IronSource.Calls.
using System;
using System.Collections.Generic;

public class IronSource
{
    public static readonly List<string> Calls = new List<string>();

    public static IronSourceIAgent Agent { get; } = new StandInAgent();

    private class StandInAgent : IronSourceIAgent
    {
        public void init(string appKey, params string[] adUnits) { Calls.Add("init"); }
        public void onApplicationPause(bool isPaused) { }
        public void loadInterstitial() { Calls.Add("loadInterstitial"); }
        /// <summary>
        /// Always true here, whereas the real ironSource SDK reports an interstitial as ready only
        /// after one has loaded.
        /// </summary>
        public bool isInterstitialReady() { return true; }
        public bool isInterstitialPlacementCapped(string placementName) { return false; }
        /// <summary>
        /// Always true here; the real SDK reports a rewarded video as available only once one has
        /// loaded.
        /// </summary>
        public bool isRewardedVideoAvailable() { return true; }
        public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) { Calls.Add("loadBanner"); }
        public void hideBanner() { Calls.Add("hideBanner"); }

        public void showRewardedVideo(string placementName)
        {
            Calls.Add("showRewardedVideo " + placementName);
            // The reward is raised at once and synchronously when the video is shown, whereas the
            // real SDK raises it later, after the user has watched the video.
            IronSourceEvents.RaiseRewarded(new IronSourcePlacement(placementName));
        }
    }
}

public interface IronSourceIAgent
{
    void init(string appKey, params string[] adUnits);
    void onApplicationPause(bool isPaused);
    void loadInterstitial();
    bool isInterstitialReady();
    bool isInterstitialPlacementCapped(string placementName);
    bool isRewardedVideoAvailable();
    void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position);
    void hideBanner();
    void showRewardedVideo(string placementName);
}

public class IronSourceAdUnits
{
    public static string INTERSTITIAL => "interstitial";
    public static string REWARDED_VIDEO => "rewardedvideo";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    BOTTOM,
}

public class IronSourceError
{
}

public class IronSourcePlacement
{
    private readonly string _name;

    public IronSourcePlacement(string name)
    {
        _name = name;
    }

    public string getPlacementName()
    {
        return _name;
    }
}

public class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    // Handlers of destroyed components (after a host reset) are skipped.
    internal static void RaiseRewarded(IronSourcePlacement placement)
    {
        foreach (Action<IronSourcePlacement> h in onRewardedVideoAdRewardedEvent?.GetInvocationList() ?? new Delegate[0])
        {
            UnityEngine.Object target = h.Target as UnityEngine.Object;
            if ((object)target == null || target != null)
            {
                h(placement);
            }
        }
    }
}
