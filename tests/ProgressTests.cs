/*
 * Drives the game through a Play host, whose Do runs text commands such as press, wait and show
 * and returns what show prints, then checks level loading, best times and star counts. Seed writes
 * SceneStorage records through SceneLoader and relaunches, so a test starts from stored progress.
 * Best reads a scene's stored best back through the same loader. Most tests end by asserting
 * Host.Errors is empty, so any logged error fails them.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Level loading, progress and saved stats, through the start.</summary>
public class ProgressTests
{
    /// <summary>
    /// Commands run in order, and each 0.3 s wait lets simulated time pass after a press before the
    /// next one.
    /// </summary>
    public static readonly string[] ToChapter1 = { "press Play", "wait 0.3", "press Chapter1", "wait 0.3" };

    /// <summary>Stored best times, as an earlier session left them; the next launch reads them.</summary>
    internal static void Seed(Play p, params (string Scene, float Best)[] bests)
    {
        // Only BestTime is set, so every other SceneStorage field keeps the value a new record
        // gets.
        foreach (var b in bests) SceneLoader.Instance.SaveSceneStorage(b.Scene, new SceneStorage { BestTime = b.Best });
        p.Relaunch();
    }

    internal static float Best(string scene) => SceneLoader.Instance.GetScene(scene).Storage.GetBestTime();

    [Fact]
    public void J06_LoadingScreenHoldsThenLevelStartsAndNextLevelReplacesIt()
    {
        using var p = new Play();
        p.Do(ToChapter1);
        p.Do("press Track", "wait 1");
        // One second into the load, the cover is up, the track scene is not there yet and no level
        // UI exists.
        Assert.Contains("LoadingCover: on", p.Do("show LoadingCover"));
        Assert.Contains("no object Track01", p.Do("show Track01"));
        Assert.True(UIController.Instance == null);
        p.Do("wait 1.5");
        Assert.Contains("LoadingCover: off", p.Do("show LoadingCover"));
        Assert.NotNull(UIController.Instance);
        // Loaded additively: the menu scene's objects stay.
        Assert.NotNull(GameObject.Find("Track01"));
        Assert.NotNull(GameObject.Find("Main"));
        Assert.Equal(GameMode.Challenge, GameModeController.Instance.CurrentMode);

        // Ten seconds is past Track01's lap, so Next is offered, and pressing it swaps Track01 out
        // for Track02.
        p.Do("wait 10", "press Next", "wait 3");
        Assert.Contains("no object Track01", p.Do("show Track01"));
        Assert.NotNull(GameObject.Find("Track02"));
        Assert.Equal("Track02", SceneLoader.Instance.Current.SceneName);
        Assert.NotNull(UIController.Instance);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J11_ProgressIsThereAfterARelaunch()
    {
        using var p = new Play();
        p.Do(ToChapter1);
        p.Do("press Track", "wait 12", "press Menu", "wait 1");
        float best = Best("Track01");
        // With no input, the twelve seconds cover the whole lap, which lands between 4 and 5.5 s.
        Assert.InRange(best, 4f, 5.5f);
        p.Relaunch();
        Assert.Equal(best, Best("Track01"));
        Assert.True(SceneLoader.Instance.GetScene("Track01").Storage.NoHit);
        // Both outputs are joined so that one string holds the menu trace and the three shown
        // objects.
        string list = p.Do(ToChapter1) + p.Do("show Stars", "show TrackItem(Clone)", "show TrackItem(Clone) 2");
        Assert.Contains("Stars=03", list);
        Assert.Contains("Best=" + Utils.FormatTime(best) + " | [Star1] | [Star2] | [Star3]", list);
        Assert.Equal(2, SceneLoader.Instance.GetSceneNumber(SceneLoader.Instance.GetNextLevel("Track01", 0)));
        Assert.DoesNotContain("error:", list);
    }

    [Fact]
    public void StarCountStopsAtTheFirstUnplayedTrack()
    {
        using var p = new Play();
        // Track01 and Track03 have three stars each, Track02 none.
        Seed(p, ("Track01", 5f), ("Track03", 6f));
        // Counting stops at Track02, which has no best, so Track03's stars are not added: the
        // count is 3, not 6.
        Assert.Equal(3, SceneLoader.Instance.CalculateStarCountForGroup(0));
        Assert.Equal(3, SaveGame.Instance.TotalStars);
        // So chapter 2 (6 stars) stays shut.
        p.Do("press Play", "wait 0.3", "press Chapter2", "wait 0.1");
        Assert.Equal(MenuType.GroupSelection, Object.FindObjectOfType<MainController>().CurrentMenu);
    }

    [Fact]
    public void ASlowerFinishDoesNotLowerTheBest()
    {
        using var p = new Play();
        Seed(p, ("Track01", 6f));
        p.Do(ToChapter1);
        // Held back by the stick, the lap is slower than the stored best.
        string over = p.Do("press Track", "wait 6", "drag 0 -100", "wait 1.5", "release", "wait 8", "show RaceOver");
        Assert.Contains("Best=0:06.00", over);
        Assert.DoesNotContain("LapTime=0:06.00", over);
        p.Relaunch();
        Assert.Equal(6f, Best("Track01"));
    }

    [Fact]
    public void ACutSaveFileFallsBackToDefaults()
    {
        using var p = new Play();
        Seed(p, ("Track01", 5f), ("Track02", 4f));
        string file = Path.Combine(p.Data, "SCOREZ_Track01");
        byte[] bytes = File.ReadAllBytes(file);
        // Keeps only the first half of the bytes, so 200 bytes become the first 100 and the record
        // is cut mid-way.
        File.WriteAllBytes(file, bytes[..(bytes.Length / 2)]);
        p.Relaunch();
        Assert.Empty(Host.Errors);
        // The cut record reads as a best of 0 with no error logged, while Track02's untouched file
        // still gives 4 s.
        Assert.Equal(0f, Best("Track01"));
        Assert.Equal(4f, Best("Track02"));
        // A best of 0 shows as --- in the track list.
        Assert.Contains("Best=---", p.Do(ToChapter1) + p.Do("show TrackItem(Clone)"));
    }
}
