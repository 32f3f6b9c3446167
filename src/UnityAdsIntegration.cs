/*
 * Runs interstitial, rewarded-video and banner ads across Unity Ads (Advertisement), an AdMob
 * controller singleton and IronSource, and resumes the game and music around them. Start wires
 * AdMob callbacks and preloads its ads, while a coroutine delays IronSource setup; OnEnable hooks
 * IronSource events. Load callbacks set the AdMob ready flags, and opening an ad clears its flag
 * and requests the next one. Interstitials are rationed by a countdown saved under "ISShownCount",
 * which ShowInterstitial decrements and HandleReward resets. Update checks BannerVisibility every
 * frame to hide or reshow the banner.
 */
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsIntegration : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several instances the last one to wake is the one returned.
    /// </summary>
    public static UnityAdsIntegration Instance { get; private set; }
    public const string PlacementInterstitials = "DefaultInterstitial";
    public const string PlacementCharacterAd = "Character_Ad";
    public const string PlacementStarAd = "Star_Ad";
    private int showCounter;
    int eventCounter;
    
    public bool BannerAvailable { get; private set; }
    /// <summary>
    /// True from an AdMob interstitial load until that ad opens or ShowInterstitial uses it; lets
    /// IsInterstitialAvailable and ShowInterstitial fall back to AdMob.
    /// </summary>
    private bool AdmobInterReady = false;
    private bool AdmobRewardReady = false;
    private const string BannersAdUnitId = "YOUR_BANNER_AD_UNIT_ID"; 
    private const string InterstisialsAdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    private const string RewardedVideoAdUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";  
    private GoogleMobileAdBanner _banner;
    private CrossPromoFullScreen _promo;
    /// <summary>
    /// Records that Update already hid the banner, so Hide runs once per change and ShowBanner only
    /// on the hidden-to-visible change.
    /// </summary>
    private bool _hidden;
    private bool _enableBanners = true;

    private void Awake()
    {
        Instance = this;
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }
    void Start()
    {
        // IronSource starts after a delay, while AdMob below is set up in this frame.
        StartCoroutine(InitIronAndroid());
        AndroidAdMobController admob = Singleton<AndroidAdMobController>.Instance;
        // Handlers are attached before Init and the first load requests, so an early load callback
        // is not missed.
        admob.OnInterstitialLoaded += OnInterstisialsLoaded;
        admob.OnInterstitialOpened += OnInterstisialsOpened;
        // Closing an AdMob interstitial goes through the same resume path as the Unity Ads
        // interstitial callback.
        admob.OnInterstitialClosed += IronSourceEventsOnOnInterstitialAdClosedEvent;
        admob.OnRewardedVideoLoaded += OnRewardsLoaded;
        admob.OnRewardedVideoAdOpened += RewardedVideoAdOpenedEventAdmob;
        admob.OnRewarded += OnRewarded;
        admob.OnBannerLoaded += BannerLoaded;
        admob.Init(InterstisialsAdUnitId, RewardedVideoAdUnitId);
        admob.LoadInterstitialAd();
        admob.LoadRewardedVideo();
        _banner = admob.CreateAdBanner(BannersAdUnitId, AdBannerPosition.BOTTOM, AdBannerSize.BANNER);
    }

    /// <summary>
    /// Both arguments are ignored; every AdMob reward is credited as the character placement,
    /// matching ShowAdForCharacter's AdMob fallback.
    /// </summary>
    private void OnRewarded(string arg1, int arg2)
    {
        HandleReward(PlacementCharacterAd);
    }

    private void RewardedVideoAdOpenedEventAdmob()
    {
        // Cleared on open and a new video requested at once, so OnRewardsLoaded can set the flag
        // again for the next show.
        AdmobRewardReady = false;
        Singleton<AndroidAdMobController>.Instance.LoadRewardedVideo();
    }
    void OnRewardsLoaded()
    {
        AdmobRewardReady = true;
    }    
    
    void OnInterstisialsOpened()
    {
        Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
        AdmobInterReady = false;
    }
        
    void OnInterstisialsLoaded()
    {
        AdmobInterReady = true;
    }

    System.Collections.IEnumerator InitIronAndroid()
    {
        float timer = 0;
        // Sampled once, so the wait counts frames: with a 0.02 s sample the timer passes 2.5 after
        // about 126 frames, whatever later frames take.
        float delta = UnityEngine.Time.unscaledDeltaTime;
        while (timer <= 2.5f)
        {
            timer += delta;
            yield return null;
        }
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.INTERSTITIAL,
           IronSourceAdUnits.REWARDED_VIDEO);
        // Preloads the first interstitial; later ones are requested after each show success or
        // failure.
        IronSource.Agent.loadInterstitial();
    }

    private void BannerLoaded(GoogleMobileAdBanner banner)
    {
        // Mirrors IsLoaded, so a load that reports not loaded clears the flag.
        BannerAvailable = banner.IsLoaded;
        if (BannerAvailable && BannerVisibility()){ ShowBanner();}
    }

    void IronSourceEventsOnOnInterstitialAdSucceededEvent()
    {

    }
    /// <summary>
    /// Restores normal music, restarts and resumes the race when a UIController exists, and in the
    /// menu opens the level that was waiting for the ad.
    /// </summary>
    void IronSourceEventsOnOnInterstitialAdClosedEvent()
    {
        AudioController.Instance.FadeToNormalMusic();
        if (UIController.Instance != null)
        {
            UIController.Instance.RestartAndCountdown();
            UIController.Instance.Resume();
        }
        if (Main.Instance.InMenu && FindObjectOfType<MenuTrackScrollList>() != null)
        {
            FindObjectOfType<MenuTrackScrollList>().OpenLevelAfterAd();
        }
    }

    public void LoadBanner()
    {
        if (!_enableBanners) return;
        IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
    }

    void BannerAdLeftApplicationEvent()
    {

    }

    void BannerAdScreenDismissedEvent()
    {

    }

    void BannerAdScreenPresentedEvent()
    {

    }

    void BannerAdClickedEvent()
    {

    }
    void BannerAdLoadFailedEvent(IronSourceError error)
    {
    }

    /// <summary>
    /// Shows the AdMob banner when visibility allows it, otherwise hides the IronSource banner.
    /// </summary>
    void BannerAdLoadedEvent()
    {
        BannerAvailable = true;
        if (BannerVisibility()){
            ShowBanner();
        } else
            IronSource.Agent.hideBanner();
    }


    /// <summary>
    /// Does nothing until the AdMob banner exists and has loaded.
    /// </summary>
    private void ShowBanner()
    {
        if (_banner != null && _banner.IsLoaded)
        {
            _banner.Show();
        }
    }

    /// <summary>
    /// True only when no purchase is recorded, the cross-promo overlay is not active, and either no
    /// UIController exists or its pause pop-up or race-over screen is open; during a race with
    /// neither open it returns false.
    /// </summary>
    private static bool BannerVisibility()
    {
        if (SaveGame.Instance.IAPDone <= 0)
            if (CrossPromoFullScreen.Instance == null || !CrossPromoFullScreen.Instance.Content.activeSelf)
                if (UIController.Instance == null || UIController.Instance.PausePopUp.gameObject.activeSelf || UIController.Instance.ChallengeUi.RaceOverUi.gameObject.activeSelf)
                    return true;
        return false;
    }

    private void Update()
    {
        // Example: opening the pause pop-up makes visibility true while _hidden is set, so the
        // banner is shown and _hidden cleared; resuming hides it again once.
        if (!_hidden && !BannerVisibility())
        {
            _hidden = true;
            if (_banner != null && _banner.IsOnScreen)
            {
                _banner.Hide();
            }
        } else if (BannerVisibility())
        {
            if (_hidden) ShowBanner();
            _hidden = false;
        }
    }
    void OnEnable()
    {
        // Subscribed each time the component is enabled; these five IronSource events are the ones
        // hooked here.
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {

    }

    void RewardedVideoAdClosedEvent()
    {

    }

        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // The IronSource placement name picks the branch in HandleReward.
        HandleReward(placement.getPlacementName());
    }

    /// <summary>
    /// Any placement other than Star_Ad counts as a character reward and requires a CarTrialUi in
    /// the scene. Both branches reset the interstitial countdown to AdCounter: with AdCounter 3,
    /// the third ShowInterstitial call afterwards is the one that tries an ad.
    /// </summary>
    private void HandleReward(string reward)
    {
        if (reward != PlacementStarAd)
        {
            FindObjectOfType<CarTrialUi>().AdCompleted();
            GameDataController.Save(RemoteSettingLoader.AdCounter,"ISShownCount");
            
            AudioController.Instance.FadeToNormalMusic();
        }  else
        {
            // Stars are refreshed and saved only when the menu track list is present.
            SaveGame.Instance.AdStars++;
            MenuTrackScrollList list = FindObjectOfType<MenuTrackScrollList>();
            if (list != null)
            {
                list.UpdateStars();
                SaveGame.Instance.SaveStats(true);
                AudioController.Instance.FadeToNormalMusic();
            }
            GameDataController.Save(RemoteSettingLoader.AdCounter,"ISShownCount");
        }
    }

        void RewardedVideoAdStartedEvent()
    {

    }

    void RewardedVideoAdEndedEvent()
    {

    }
    public bool IsRewardVideoAvailable(string placement)
    {
        // The placement argument is ignored; this reports Unity Ads "rewardedVideo" readiness.
        return Advertisement.IsReady("rewardedVideo");
    }

    void InterstitialReadyEvent()
    {
    }

    void InterstitialLoadFailedEvent(IronSourceError error)
    {

    }

    void InterstitialShowFailEvent(IronSourceError error)
    {
        IronSource.Agent.loadInterstitial();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
    }
    void InterstitialShowSuccessEvent()
    {
        IronSource.Agent.loadInterstitial();
    }
    public bool IsInterstitialAvailable()
    {
        // && binds tighter than ||, so this means no purchase and (AdMob ready or (IronSource
        // ready and not capped)).
        return SaveGame.Instance.IAPDone == 0 && (AdmobInterReady || IronSource.Agent.isInterstitialReady() && !IronSource.Agent.isInterstitialPlacementCapped(PlacementInterstitials));
    }
    /// <summary>
    /// Tries Unity Ads first, then AdMob; the analytics event is logged even when neither shows.
    /// </summary>
    public void ShowAdForCharacter(int carId)
    {
        if (IsRewardVideoAvailable(PlacementCharacterAd))
        {
            AudioController.Instance.FadeToAdsMusic();
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = AdCallbackhandler });
        } else if (AdmobRewardReady)
        {
            AudioController.Instance.FadeToAdsMusic();
            Singleton<AndroidAdMobController>.Instance.ShowRewardedVideo();
        }
        
        CustomAnalytics.Instance.CustomEvent(CustomAnalytics.AdCharacter);
    }

    private void AdCallbackhandler(ShowResult result)
    {
        // Only Finished grants the reward; a skipped or failed view just restores normal music.
        switch (result)
        {
            case ShowResult.Finished:
                HandleReward(PlacementCharacterAd);
                break;
            default:
                AudioController.Instance.FadeToNormalMusic();
                break;
        }
    }
    
    private void InterAdCallback(ShowResult result)
    {
        // Runs for every result, so the game resumes whether the ad finished, was skipped or
        // failed.
        IronSourceEventsOnOnInterstitialAdClosedEvent();
    }

    /// <summary>
    /// Star ads use IronSource alone, and the reward arrives later through
    /// RewardedVideoAdRewardedEvent with placement Star_Ad.
    /// </summary>
    public void ShowStarVideo()
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            AudioController.Instance.FadeToAdsMusic();
            IronSource.Agent.showRewardedVideo(PlacementStarAd);
        }
        if (CustomAnalytics.Instance != null)
        {
            CustomAnalytics.Instance.CustomEvent(CustomAnalytics.AdStar);
        }
    }
    
    /// <summary>
    /// True means an ad or the no-internet pop-up took this turn and the caller should wait; false
    /// means carry on. During a car trial the counter is left untouched.
    /// </summary>
    public bool ShowInterstitial()
    {
        if (CarModifier.Instance.GetTrialTimer() > 0) return false;
        if (SaveGame.Instance.IAPDone == 0)
        {
            // First run seeds AdCounter plus AdCounterIncreaseAtStart: with 3 and 2 the seed is 5,
            // decremented to 4 and saved, so the fifth call reaches 0.
            int adCounter = GameDataController.Exists("ISShownCount")
                ? GameDataController.Load<int>("ISShownCount")
                : RemoteSettingLoader.AdCounter + RemoteSettingLoader.AdCounterIncreaseAtStart;
            adCounter--;
            if (adCounter <= 0)
            {
                // Offline no ad can load: the no-internet pop-up (with no-ads) takes the ad's turn
                // and the restart waits for it.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MenuPopUpContainer.Instance.ShowNoInternet();
                    GameDataController.Save(RemoteSettingLoader.AdCounter,"ISShownCount");
                    return true;
                }
                if (ShowIronInterstitial())
                {
                    AudioController.Instance.FadeToAdsMusic();
                    CustomAnalytics.Instance.CustomEvent(CustomAnalytics.AdInterstitial);
                    // A shown ad restarts the countdown at AdCounter.
                    adCounter = RemoteSettingLoader.AdCounter;
                    GameDataController.Save(adCounter,"ISShownCount");
                    return true;
                }
                else if (AdmobInterReady)
                {
                    Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
                    AdmobInterReady = false;
                    
                    AudioController.Instance.FadeToAdsMusic();
                    CustomAnalytics.Instance.CustomEvent(CustomAnalytics.AdInterstitial);
                    adCounter = RemoteSettingLoader.AdCounter;
                    GameDataController.Save(adCounter,"ISShownCount");
                    return true;
                }
            }
            // Keeps the stored value at least 1, so with no ad ready at 0 it saves 1, and the next
            // call decrements to 0 and tries again.
            GameDataController.Save(Mathf.Max(1, adCounter),"ISShownCount");
        }
        return false;
    }

    private bool ShowIronInterstitial()
    {
        // Shows the Unity Ads "video" placement when ready; InterAdCallback then resumes the game.
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video", new ShowOptions { resultCallback = InterAdCallback });
            return true;
        }
        return false;
    }

    public void HideBanners()
    {
        // Hides only the IronSource banner; the AdMob banner is hidden and reshown by Update.
        IronSource.Agent.hideBanner();
    }
}
