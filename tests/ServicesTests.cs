using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using Xunit;

/// <summary>Cloud save, achievements, purchases, ads, analytics and audio, driven from the start.</summary>
public class ServicesTests
{
    internal static string T(string key) => LocalizationLoader.Instance.GetText(key, true);

    static int Saved(string key) => GameDataController.Load<int>(key);

    /// <summary>Types the commands and checks that they ran clean, every button pressed.</summary>
    internal static string Do(Play p, params string[] commands)
    {
        string output = p.Do(commands);
        Assert.DoesNotMatch("error:|not active|no button", output);
        return output;
    }

    /// <summary>Do with the store paying, which only a test may make it do.</summary>
    internal static string DoPaid(Play p, params string[] commands)
    {
        AppStore.PaysForTests = true;
        try
        {
            return Do(p, commands);
        }
        finally
        {
            AppStore.PaysForTests = false;
        }
    }

    /// <summary>Races Track01 and Track02 from the track list, unsteered (three stars each, no hits), and comes back to it.</summary>
    internal static void RaceFirstTwo(Play p) => Do(p, "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 16",
        "press Close", "press Menu", "wait 2", "press Track 2", "wait 16", "press NoThanks", "press Menu", "wait 2");

    [Fact]
    public void J12_StatsAreSavedOnPauseAndQuitAndTheCloudSnapshotMergesOnAnotherDevice()
    {
        // Device A's second launch signs in: a car bought and Track01 raced, pausing saves the stats and sends the snapshot.
        using var a = new Play();
        Do(a, "wait 2");
        a.Relaunch();
        DoPaid(a, "wait 2", "press Cars", "wait 0.5", "press Buy 2", "press Close", "wait 0.5");
        Do(a, "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 12", "pause on", "pause off");
        var saved = (Dictionary<string, object>)Json.Deserialize(GameDataController.Load<string>("Sdata_0"));
        Assert.Equal(new object[] { 1L, 1L }, new[] { saved["Resets"], saved["NoHits"] });
        float played = System.Convert.ToSingle(saved["TimePlayed"]), best = ProgressTests.Best("Track01");
        Assert.True(played > 9f);
        // The snapshot carries the time played, in milliseconds.
        Assert.Equal((long)played * 1000, long.Parse(File.ReadLines(Path.Combine(a.Server, "Save.snapshot")).First()));
        // Quitting saves again: the time played since the pause is kept.
        Do(a, "wait 2");
        a.Relaunch();
        Assert.True(SaveGame.Instance.TimePlayed >= played + 2f);

        // Device B, same server: its own progress (a slower Track01, Track02, more resets, another car) is not sent while
        // signed out; its second launch signs in and merges A's snapshot: best times, counters by maximum, a car unlocked on either.
        using var b = new Play(0, a.Server);
        DoPaid(b, "wait 2", "press Cars", "wait 0.5", "press Buy");
        SaveGame.Instance.Resets = 4;
        ProgressTests.Seed(b, ("Track01", 9f), ("Track02", 4f));
        Do(b, "wait 2");
        for (int launch = 0; launch < 2; launch++)
        {
            Assert.Equal((best, 4f), (ProgressTests.Best("Track01"), ProgressTests.Best("Track02")));
            Assert.Equal((4, 1), (SaveGame.Instance.Resets, SaveGame.Instance.NoHits));
            Assert.False(CarModifier.Instance.Cars[3].IsLocked || CarModifier.Instance.Cars[4].IsLocked);
            b.Relaunch();
        }
        Assert.Contains($"Best={Utils.FormatTime(best)} | [Star1] | [Star2] | [Star3]", b.Do(ProgressTests.ToChapter1) + b.Do("show TrackItem(Clone)"));
    }

    [Fact]
    public void J15_AchievementsUnlockFromStarsTestDrivesAndZonesAndReachThePlatform()
    {
        using var p = new Play();
        RaceFirstTwo(p);
        Do(p, "press Back", "wait 0.5", "press Back", "wait 0.5", "press Achievements", "wait 0.5", "press Back", "wait 0.5", "press Cars", "wait 0.5",
            "press TestDrive", "wait 0.5", "press WatchAd", "send CarTrial RewardVideoCompleted 1", "press Close", "wait 0.5", "press Achievements", "wait 0.5");
        // Reopened, the list is built again.
        Assert.Contains("Progress=2/2 | [Unlocked]", p.Do("show AchievementItem(Clone) 6"));
        // The second launch signs in; the zone on Track03 gives its achievement, kept and sent to the platform.
        p.Relaunch();
        Do(p, "wait 2", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track 3", "wait 7",
            "key RightArrow down", "key RightArrow up", "wait 6", "press Menu", "wait 1");
        // The rank loaded at race over reaches the track list.
        Assert.Contains("Rank=#1", p.Do("show TrackItem(Clone) 3"));
        Do(p, "press Back", "wait 0.5", "press Back", "wait 0.5", "press Achievements", "wait 0.5");
        Assert.Contains(Singleton<GooglePlayManager>.Instance.Achievements, a => a.Id == "ACHIEVEMENT_ID_08" && a.State == GPAchievementState.STATE_UNLOCKED);
        Assert.Contains("Progress=5/5 | [Unlocked]", p.Do("show AchievementItem(Clone) 1"));
        Assert.Matches(@"Progress=[1-9]\d*/15 \| \[Locked\]", p.Do("show AchievementItem(Clone) 2"));
        Assert.Contains($"Progress={SaveGame.Instance.NoHits}/5 | [Locked]", p.Do("show AchievementItem(Clone) 4"));
        Assert.Contains("Multiplier=? | Progress= | [Unlocked]", p.Do("show AchievementItem(Clone) 8"));
        p.Relaunch();
        Assert.Equal(new[] { 0, 5, 7 }, AchievementController.Instance.Achievements.Select((a, i) => a.Achieved ? i : -1).Where(i => i >= 0));
    }

    const string Restart = "press Pause", Restart2 = "press Restart";

    static string[] Restarts(int n) => Enumerable.Repeat(new[] { Restart, Restart2 }, n).SelectMany(x => x).ToArray();

    /// <summary>Presses a purchase button and returns what the info toast then says (the toast runs 2.3 s, one at a time).</summary>
    static string Buy(Play p, string button) => Do(p, "press " + button, "show Info", "wait 2.5");

    [Fact]
    public void J17_EveryPurchaseButtonLeavesTheGameUnpaidAndSaysSo()
    {
        using var p = new Play();
        int from = AppStore.Requests.Count;
        string failed = "InfoText=" + T("Locale.PurchaseFailed");
        Do(p, "press Shop", "wait 0.5");
        Assert.Contains("AllCarsPrice=$4.99 | NoAdsPrice=$1.99", p.Do("show Purchase"));
        Assert.Contains(failed, Buy(p, "BuyAllCars"));
        Do(p, "press Shop", "wait 0.5");
        Assert.Contains(failed, Buy(p, "BuyNoAds"));
        Do(p, "press Cars", "wait 0.5");
        Assert.Contains("CarName=Coupe | [Locked] | [Normal] | Price=$0.99", p.Do("show CarItem(Clone) 4"));
        Assert.Contains(failed, Buy(p, "Buy"));
        Assert.Contains(failed, Buy(p, "UnlockAll"));
        Do(p, "press Close", "wait 0.5", "press Play", "wait 0.5", "press Chapter3", "wait 0.5");
        Assert.Contains("ChapterPrice=$2.99 | AllCarsPrice=$4.99", p.Do("show PurchaseChapter"));
        Assert.Contains(failed, Buy(p, "BuyChapter"));
        Do(p, "press Chapter3", "wait 0.5");
        Assert.Contains(failed, Buy(p, "BuyAllCars"));

        // Offline, the restart that is due an ad opens the no-internet pop-up; the network coming back closes it.
        Do(p, "press Chapter1", "wait 0.5", "press Track", "wait 3", "net off");
        try
        {
            Do(p, Restarts(5));
            Assert.Contains("NoInternet: on at (0.0, 0.0, -200.0) Price=$1.99", p.Do("show NoInternet"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains(failed, Buy(p, "BuyNoAds"));
            // The toast ends while the game stands still, and the pop-up stays drawn.
            Assert.Contains("Info: off", p.Do("show Info"));
            Assert.True(MenuPopUpContainer.Instance.PopUpCamera.enabled);
        }
        finally
        {
            Do(p, "net on", "wait 0.5");
        }
        Assert.Contains("NoInternet: off", p.Do("show NoInternet"));
        Assert.Equal(1f, Time.timeScale);

        Assert.Equal(new[] { "allcars", "noads", "car3", "allcars", "chapter3", "allcars", "noads" }, AppStore.Requests.Skip(from));
        Assert.Equal(0, SaveGame.Instance.IAPDone + SaveGame.Instance.Chap3);
        Assert.All(CarModifier.Instance.Cars.Skip(1), c => Assert.True(c.IsLocked));
    }

    [Fact]
    public void PaidPurchasesOnlyThroughTheTestOpenChapter3AndAllCars()
    {
        using var p = new Play();
        DoPaid(p, "press Play", "wait 0.5", "press Chapter3", "wait 0.5", "press BuyChapter", "wait 0.5",
            "press Back", "wait 0.5", "press Cars", "wait 0.5", "press UnlockAll", "wait 0.5");
        Assert.DoesNotContain("[Locked]", p.Do("show CarList"));
        p.Relaunch();
        Assert.Equal(2, SaveGame.Instance.IAPDone);
        Assert.All(CarModifier.Instance.Cars, c => Assert.False(c.IsLocked));
        Do(p, "wait 2", "press Play", "wait 0.5", "press Chapter3", "wait 0.5");
        Assert.Contains("PurchaseChapter: off", p.Do("show PurchaseChapter"));
        Assert.Contains("Name=冠军", p.Do("show TrackPanel3"));
    }

    [Fact]
    public void J18_InterstitialCountsDownOverRestartsRewardedVideosGrantTrialAndStarAndTheBannerShowsOutOfTheRace()
    {
        using var p = new Play();
        // The (AdMob) banner shows in the menus, at a pause and at race over; not in a running race nor over the cross promo.
        int admob = 0;
        bool Banner() => AndroidAdMobController.Calls.Skip(admob).LastOrDefault()?.StartsWith("banner shown") == true;
        Assert.True(Banner());
        RaceFirstTwo(p);
        int shown = Advertisement.Shown.Count, android = AndroidJavaObject.Calls.Count;
        string tries = "Tries=" + T("Locale.AdInXTries");
        string[] exitToNoAds = { "press Pause", "press Exit", "wait 1", "press Back", "wait 0.5", "press Back", "wait 0.5", "press NoAds", "wait 0.5" };
        Do(p, "press Track", "press NoThanks", "wait 3");
        Assert.False(Banner());
        Do(p, Restart);
        Assert.True(Banner());
        Do(p, Restart2);
        Do(p, Restarts(3));
        Do(p, exitToNoAds);
        Assert.Contains(string.Format(tries, 1), p.Do("show NoAdsPopup"));
        Do(p, "press NoThanks", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "press NoThanks", "wait 3", Restart, Restart2);
        Assert.Equal(new[] { "video" }, Advertisement.Shown.Skip(shown));
        Assert.Equal(1f, Time.timeScale);
        Do(p, "wait 0.1");
        Assert.False(Banner());
        Do(p, "wait 10");
        Assert.True(Banner());
        Do(p, exitToNoAds);
        Assert.Contains(string.Format(tries, 3), p.Do("show NoAdsPopup"));

        // The star video from the star gate (ironSource's, whatever Unity Ads has) adds an ad star, which opens the gate.
        Advertisement.NoFill = true;
        try
        {
            Do(p, "press NoThanks", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press GetStar", "wait 0.5");
        }
        finally
        {
            Advertisement.NoFill = false;
        }
        Assert.Equal(1, SaveGame.Instance.AdStars);
        Assert.Contains("Stars=07", p.Do("show Stars"));
        Assert.DoesNotContain("GetStar", p.Do("list"));

        // The test drive video is shown by the Android side, which answers by name: "0" grants nothing, "1" the trial.
        Do(p, "press Back", "wait 0.5", "press Back", "wait 0.5", "press Cars", "wait 0.5", "press TestDrive", "wait 0.5", "press WatchAd", "send CarTrial RewardVideoCompleted 0", "wait 0.5");
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.showVideo(CarTrial)", AndroidJavaObject.Calls.Skip(android).Single());
        Assert.Equal(-1, CarModifier.Instance.GetTrialTimer());
        Assert.Contains("CarTrial: on", p.Do("show CarTrial"));
        // One answer a video: a second one, unasked, grants nothing.
        Assert.Contains("sends no RewardVideoCompleted", p.Do("send CarTrial RewardVideoCompleted 1"));
        Assert.Equal(-1, CarModifier.Instance.GetTrialTimer());
        Do(p, "press WatchAd", "send CarTrial RewardVideoCompleted 1", "wait 0.5");
        Assert.Equal(3, CarModifier.Instance.CurrentCarId);
        Assert.Contains("CarName=Coupe | [Normal] | [Selected] | TimeLeft=10 min", p.Do("show CarItem(Clone) 4"));
        Assert.Contains("CarTrial: off", p.Do("show CarTrial"));

        admob = AndroidAdMobController.Calls.Count;
        p.Relaunch();
        Assert.False(Banner());
        Do(p, "press ClosePromo", "wait 0.5");
        Assert.True(Banner());
    }

    [Fact]
    public void InterstitialCountdownStopsAtOneWhileNoAdIsReadyThenAdMobFillsForUnityAds()
    {
        using var p = new Play();
        int shown = Advertisement.Shown.Count, admob = AndroidAdMobController.Calls.Count;
        string[] toTrack = { "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 3" };
        try
        {
            // Launched offline, AdMob loads nothing; with the network back and Unity Ads unfilled no ad is ready.
            Do(p, "net off");
            p.Relaunch();
            Do(p, "net on");
            Advertisement.NoFill = true;
            Do(p, toTrack);
            Do(p, Restarts(7));
            Assert.Equal(1, Saved("ISShownCount"));
            // Launched online, AdMob has an interstitial: the next restart shows it, and the race restarts after it.
            p.Relaunch();
            Do(p, toTrack);
            Do(p, Restart, Restart2, "wait 0.1");
        }
        finally
        {
            Advertisement.NoFill = false;
        }
        Assert.Equal(shown, Advertisement.Shown.Count);
        Assert.Single(AndroidAdMobController.Calls.Skip(admob), c => c.StartsWith("interstitial"));
        Assert.Equal(3, Saved("ISShownCount"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("PausePanel: off", p.Do("show PausePanel"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NoInterstitialOncePaidOrDuringATrialAndNoBannerOncePaid(bool paid)
    {
        using var p = new Play();
        int shown = Advertisement.Shown.Count;
        if (paid)
        {
            DoPaid(p, "press Shop", "wait 0.5", "press BuyNoAds");
        }
        else
        {
            Do(p, "press Cars", "wait 0.5", "press TestDrive", "wait 0.5", "press WatchAd", "send CarTrial RewardVideoCompleted 1", "press Close", "wait 0.5");
        }
        Do(p, "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 6.5");
        Do(p, Restarts(6));
        Assert.Equal(shown, Advertisement.Shown.Count);
        Assert.False(GameDataController.Exists("ISShownCount"));
        Do(p, "press Pause", "press Exit", "wait 1", "press Back", "wait 0.5", "press Back", "wait 0.5", "press NoAds", "wait 0.5");
        Assert.Contains(paid ? "NoAdsPopup: off" : "TrialLeft=10 min", p.Do("show NoAdsPopup"));
        Assert.Equal(!paid, AndroidAdMobController.Calls.Last().StartsWith("banner shown"));
    }

    [Fact]
    public void J22_AnalyticsEventsAreSentByNameWithAndWithoutDetails()
    {
        using var p = new Play();
        int from = Analytics.Events.Count;
        DoPaid(p, "press Shop", "wait 0.5", "press BuyNoAds");
        Do(p, "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 0.5");
        Assert.Equal(new[] { "IAPDone ShopItemID=noads", "欢迎！_start" }, Analytics.Events.Skip(from));
    }

    [Fact]
    public void J23_AudioPlaysEffectsFromThePoolSwitchesMusicAndSetsVolumes()
    {
        using var p = new Play();
        var audio = AudioController.Instance;
        AudioSource Source(string name) => audio.transform.Find(name).GetComponent<AudioSource>();
        var mixer = Source("Music").outputAudioMixerGroup.audioMixer;

        // Effects by tag, from the pool of ten: an options tab plays Button.
        Do(p, "press Options", "wait 0.5", "press Audio", "wait 0.5");
        Assert.Equal("Button", Source("Effects").LastOneShot.name);
        Assert.Equal(10, audio.GetComponentsInChildren<AudioSource>().Count(s => s.name.StartsWith("Effects")));

        // Volume steps go to the mixer in dB: music 3 -> 4, effects 3 -> 4 -> 5 -> 0.
        Do(p, "press Music", "press Effects", "press Effects", "press Effects");
        Assert.Equal(-3f, audio.GetMusicVolume());
        Assert.True(mixer.GetFloat("EffectsVolume", out float effects) && effects == -80f);
        Assert.EndsWith("MusicValue=IIII | EffectsValue=", p.Do("show AudioSettings").TrimEnd());

        // Race music fades in with the level and the menu music comes back with the menu.
        Do(p, "press CloseAudio", "press Back", "wait 0.5", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 8");
        Assert.Equal((0f, 0.6f), (System.MathF.Round(Source("Music").volume * 100) / 100, Source("Music2").volume));
        Do(p, "press Pause", "press Exit", "wait 7");
        Assert.Equal((0.5f, 0f), (Source("Music").volume, System.MathF.Round(Source("Music2").volume * 100) / 100));

        // A rewarded Unity ad plays under the ads snapshot; its end goes back to the normal one.
        Do(p, "press Back", "wait 0.5", "press Back", "wait 0.5", "press Cars", "wait 0.5", "press TestDrive", "wait 0.5");
        GameObject.Find("WatchUnityAd").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal("Ads", AudioMixerSnapshot.Current.name);
        Do(p, "wait 0.1");
        Assert.Equal("Normal", AudioMixerSnapshot.Current.name);
    }
}
