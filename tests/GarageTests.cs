using UnityEngine;
using Xunit;
using static ServicesTests;

/// <summary>The garage: locks, selection, test drives running out, the car in menus and in the level.</summary>
public class GarageTests
{
    const string TestDrive = "send CarTrial RewardVideoCompleted 1";

    /// <summary>Runs a test with test drives of the given length (a remote setting; 600 s by default).</summary>
    static void WithTrialLength(float seconds, System.Action<Play> test)
    {
        float length = RemoteSettingLoader.NoAdTimer;
        RemoteSettingLoader.NoAdTimer = seconds;
        try
        {
            using var p = new Play();
            test(p);
        }
        finally
        {
            RemoteSettingLoader.NoAdTimer = length;
        }
    }

    [Fact]
    public void J16_GarageLocksAndShowsCarsAndATestDriveEndingInALevelOffersTheCarThenCarZero() => WithTrialLength(8f, p =>
    {
        // Five stars from an earlier launch unlock the Buggy at the garage's first opening in this one.
        ProgressTests.Seed(p, ("Track01", 6f), ("Track02", 4.9f), ("Track03", 8.5f));
        Do(p, "press Cars", "wait 0.5");
        Assert.EndsWith("CarName=Buggy | [Normal]", p.Do("show CarItem(Clone) 2").TrimEnd());
        Assert.Contains("CarName=Truck | [Locked] | [Normal] | StickersNeeded=0/1", p.Do("show CarItem(Clone) 3"));
        Do(p, "press TestDrive", "wait 0.5", "press WatchAd", TestDrive, "wait 1.5");
        Assert.Contains("CarName=Coupe | [Normal] | [Selected] | TimeLeft=1 min", p.Do("show CarItem(Clone) 4"));
        Assert.Contains("CarName=Coupe", p.Do("show Garage"));
        Do(p, "press Close", "wait 0.5", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 3");
        Assert.Contains("[Coupe]", p.Do("show Car"));

        Do(p, "wait 3.5");
        Assert.Contains("CarIap: on at (0.0, 0.0, -200.0) CarName=Coupe | Price=$0.99", p.Do("show CarIap"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("InfoText=" + T("Locale.PurchaseFailed"), Do(p, "press BuyCar", "show Info"));
        Do(p, "press NoThanks", "wait 0.5");
        Assert.Equal(0, CarModifier.Instance.CurrentCarId);
        Assert.Contains("[Rally]", p.Do("show Car"));
        Assert.Equal(1f, Time.timeScale);
    });

    [Fact]
    public void ARaceOverAfterEnoughStartsOffersARandomLockedCarForATestDrive()
    {
        using var p = new Play();
        // Two starts since the last test drive; this race's start is the third.
        SaveGame.Instance.AdResets = 2;
        Do(p, ProgressTests.ToChapter1);
        Do(p, "press Track");
        RaceTests.Until(p, () => TrackController.Instance != null && TrackController.Instance.RaceOver);
        Assert.Contains("CarTrial: on", Do(p, "wait 0.5", "show CarTrial"));
        Do(p, "press WatchAd", TestDrive, "wait 0.5");
        // Only the locked cars with no star or sticker lock are offered.
        Assert.Contains(CarModifier.Instance.CurrentCarId, new[] { 3, 4 });
        Assert.True(CarModifier.Instance.GetTrialTimer() > 0);
        Assert.Equal(0, SaveGame.Instance.AdResets);
    }

    [Fact]
    public void ATestDriveEndingInTheMenuGoesBackToCarZeroAtOnceAndOffersTheCarInTheNextLevel() => WithTrialLength(1f, p =>
    {
        Do(p, "press Cars", "wait 0.5", "press TestDrive", "wait 0.5", "press WatchAd", TestDrive, "wait 2");
        Assert.Equal(0, CarModifier.Instance.CurrentCarId);
        Assert.Contains("CarName=Rally", p.Do("show Garage"));
        Assert.Contains("CarName=Coupe | [Locked] | [Normal] | Price=$0.99", p.Do("show CarItem(Clone) 4"));
        Do(p, "press Close", "wait 0.5", "press Play", "wait 0.5", "press Chapter1", "wait 0.5", "press Track", "wait 3");
        Assert.Contains("[Rally]", p.Do("show Car"));
        Assert.Contains("CarIap: on at (0.0, 0.0, -200.0) CarName=Coupe", p.Do("show CarIap"));
    });

    [Fact]
    public void OnlyAnOwnedCarIsKeptAsTheSelectedCarAcrossLaunches()
    {
        using var p = new Play();
        // The bought car is unlocked in the garage at once.
        DoPaid(p, "press Cars", "wait 0.5", "press Buy");
        Do(p, "press Select", "wait 0.5");
        Assert.Contains("CarName=Coupe", p.Do("show Garage"));
        Do(p, "press TestDrive", "wait 0.5", "press WatchAd", TestDrive, "wait 0.5");
        Assert.Equal(4, CarModifier.Instance.CurrentCarId);
        p.Relaunch();
        Assert.Equal(3, CarModifier.Instance.CurrentCarId);
        Assert.Contains("CarName=Coupe", p.Do("wait 0.5", "show Garage"));
    }
}
