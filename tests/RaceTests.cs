/*
 * Races tracks end to end through Play commands and checks the live controllers and scene objects
 * they leave. Race boots the game, stores earlier bests, walks the menus to the track and returns
 * once UIController exists. Until steps simulated time in 0.05 s waits until a condition holds. Go
 * waits out the countdown or rewind, then waits for the car's z. Car, At, Track and Storage look
 * their objects up again on every read, so they follow the car and the level after a restart or
 * reload.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Racing, collect levels, race over, race panels and ghosts, through the start.</summary>
public class RaceTests
{
    /// <summary>
    /// Boots and starts the chapter's track n. Before a later track, chapter 1's earlier tracks (all three
    /// for chapter 2) get a stored best of 4 s, as an earlier session would leave them.
    /// </summary>
    internal static Play Race(int n, int chapter = 1)
    {
        var p = new Play();
        // Earlier tracks that get a stored best: Race(3) stores Track01 and Track02, Race(1)
        // stores none, and any chapter 2 track stores all three of chapter 1.
        int done = chapter == 1 ? n - 1 : 3;
        if (done > 0)
        {
            for (int i = 1; i <= done; i++) SceneLoader.Instance.SaveSceneStorage("Track0" + i, new SceneStorage { BestTime = 4f });
            p.Relaunch();
        }
        // The track button is named by number, so n 3 gives press Track 3.
        p.Do("press ClosePromo", "press Play", "wait 0.3", "press Chapter" + chapter, "wait 0.3", "press Track " + n);
        // UIController stays null while the loading cover is up, so its presence marks the level
        // as started.
        Until(p, () => UIController.Instance != null);
        return p;
    }

    /// <summary>Lets time pass until the condition holds (at most max seconds).</summary>
    internal static void Until(Play p, Func<bool> done, float max = 15)
    {
        // Steps are 0.05 s, so the default 15 s allows at most 300 waits, and the loop stops as
        // soon as done holds.
        for (float t = 0; t < max && !done(); t += 0.05f) p.Do("wait 0.05");
        // Checked once more, so a condition that is never met fails the test instead of just
        // returning.
        Assert.True(done());
    }

    internal static CarController Car => Object.FindObjectOfType<CarController>();

    internal static Vector3 At => Car.transform.position;

    static TrackController Track => TrackController.Instance;

    static SceneStorage Storage => SceneLoader.Instance.Current.Storage;

    /// <summary>Waits out the countdown or rewind, then until the car is past z.</summary>
    static void Go(Play p, float z = 0)
    {
        Until(p, () => !UIController.Instance.CountDownRunning && !UIController.Instance.Rewind);
        // With z 0, this wait ends as soon as the car has moved forward past the start.
        Until(p, () => At.z > z);
    }

    [Fact]
    public void J07_DrivingALapThroughTheGatesEndsTheRace()
    {
        using var p = Race(1);
        // Race returns right after the level appears, while the countdown still runs.
        Assert.True(UIController.Instance.CountDownRunning);
        Assert.Contains("Target=0:07.50", p.Do("show StartInfo"));
        Assert.Contains("Practice: off", p.Do("show Practice"));
        Assert.Contains("RaceHud: off", p.Do("show RaceHud"));
        p.Do("wait 2");
        // Two seconds in, the car is still at the start, compared to one decimal.
        Assert.Equal(0f, At.z, 1);
        Go(p);
        Assert.Contains("StartInfo: off", p.Do("show StartInfo"));
        // A short left tap followed by a shorter right one leaves the car left of the centre line.
        p.Do("key LeftArrow down", "wait 0.3", "key LeftArrow up", "key RightArrow down", "wait 0.2", "key RightArrow up");
        Assert.True(At.x < -0.01f);
        // Past the middle gate the lap goes on: only the last gate ends it.
        Until(p, () => At.z > 10.6f);
        // Waypoint 1 means only the middle gate has been passed at z 10.6.
        Assert.Equal(1, Track.CurrentWaypoint);
        Assert.False(Track.RaceOver);
        Until(p, () => Track.RaceOver);
        float lap = Track.LapTime;
        Assert.Equal(0, Track.CurrentLap);
        // The lap time is whole hundredths: 5.43 gives 543 both ways, compared to three decimals.
        Assert.Equal(Math.Round(lap * 100), lap * 100, 3);
        Assert.Equal(lap, Storage.GetBestTime());
        Assert.True(Storage.NoHit);
        Assert.Equal(1, SaveGame.Instance.NoHits);
        // Once the race is over, the rewind button does nothing: no second lap through the goal.
        p.Do("press Rewind", "wait 8");
        Assert.Equal((lap, lap), (Track.LapTime, Storage.GetBestTime()));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J10_APracticeTrackShowsThePracticePanelAndItsLapsGoOn()
    {
        // Track08, a practice track, started on its own (scene index 9).
        using var p = new Play(9);
        Until(p, () => UIController.Instance != null);
        Assert.Contains("Practice: on", p.Do("show Practice"));
        Assert.Contains("TrackName=培养", p.Do("show Practice"));
        Assert.Contains("RaceHud: off", p.Do("show RaceHud"));
        Go(p);
        // CurrentLap counts from 0, so 1 is the second lap and the goal label reads LAP 2.
        Until(p, () => Track.CurrentLap == 1);
        // Finishing a lap on a practice track does not end the race.
        Assert.False(Track.RaceOver);
        Assert.Equal("LAP 2", Object.FindObjectOfType<GoalAnimator>().Label.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARaceShowsTheRaceHudAndTheAICarSteersForTheGates()
    {
        // Track09, a race against an AI car beside the player, the last of chapter 1.
        using var p = Race(5);
        Assert.Contains("RaceHud: on", p.Do("show RaceHud"));
        Assert.Contains("Practice: off", p.Do("show Practice"));
        var ai = GameObject.Find("AICar").GetComponent<CarAI>();
        Go(p);
        // The gates lie on the line to its left.
        Assert.True(ai.angle < 0);
        Until(p, () => ai.transform.position.z > 10);
        // By z 10, the AI car is within 1.5 of the centre line at x 0.
        Assert.True(Mathf.Abs(ai.transform.position.x) < 1.5f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PauseResumeAndRewindDuringARace()
    {
        using var p = Race(1);
        Go(p, 3);
        string pause = p.Do("press Pause", "show PausePanel");
        // There is no stored best yet, so Best shows a single dash here, while an unplayed track
        // in the list shows ---.
        Assert.Contains("TrackName=欢迎！ | Best=- | Target1=0:07.50 | Target2=0:06.50 | Target3=0:05.50", pause);
        float z = At.z;
        p.Do("wait 0.5");
        // While paused, half a second does not move the car at all.
        Assert.Equal(z, At.z);
        p.Do("press Resume", "wait 0.5");
        // After Resume, the same half second moves it more than one unit.
        Assert.True(At.z > z + 1);
        // The rewind sound goes to a free source while the first one still plays a sound.
        var effects = AudioController.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.name.StartsWith("Effects")).ToArray();
        effects[0].Play();
        p.Do("press Rewind");
        Assert.Equal("Rewind", effects[1].LastOneShot.name);
        // The ?. is there because the first source may have no one-shot at all.
        Assert.NotEqual("Rewind", effects[0].LastOneShot?.name);
        Until(p, () => !UIController.Instance.Rewind);
        // Rewind brings the car back to the start and zeroes the lap time.
        Assert.Equal(0f, At.z, 1);
        Assert.Equal(0f, Track.LapTime);
        Go(p, 2);
        // Past z 2 the timer runs again, so the lap time is between 0.01 and 1 s.
        Assert.InRange(Track.LapTime, 0.01f, 1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Track03ZonesPromptBoostGrantAndKill()
    {
        using var p = Race(3);
        Go(p);
        // A time scale below 1 marks the tutorial zone's slow motion.
        Until(p, () => Time.timeScale < 1);
        Assert.Contains("Tutorial: on at (0.0, 0.0, 0.0) SteerRight=Steer right!", p.Do("show Tutorial"));
        // A pause leaves it open, and Resume goes back to its slow time.
        p.Do("press Pause", "press Resume");
        Assert.Equal(0.1f, Time.timeScale);
        // The on-screen stick held right closes it, as the key does.
        p.Do("drag 100 0", "release");
        // Once the stick closes the tutorial, time runs at full speed again.
        Assert.Equal(1f, Time.timeScale);
        Until(p, () => At.z > 5.5f);
        float before = Car.GetComponent<Rigidbody>().velocity.magnitude;
        Until(p, () => At.z > 11f);
        float boosted = Car.GetComponent<Rigidbody>().velocity.magnitude;
        Until(p, () => At.z > 16.5f);
        // Speed is sampled before, inside and after the boost zone: the middle sample must beat
        // the first by 0.3 and the last by 0.1.
        Assert.True(boosted > before + 0.3f && boosted > Car.GetComponent<Rigidbody>().velocity.magnitude + 0.1f);
        Assert.True(AchievementController.Instance.Achievements.Single(a => a.Description == "Achievement.HeliHopper").Achieved);

        // With chapter 1 down to 5 stars, the gate after this track is closed: Next goes back to the track list.
        Until(p, () => Track.RaceOver);
        // These slower bests are written only after the race is over, so the lower star count
        // holds when Next checks the gate.
        SceneLoader.Instance.SaveSceneStorage("Track01", new SceneStorage { BestTime = 7f });
        SceneLoader.Instance.SaveSceneStorage("Track02", new SceneStorage { BestTime = 5.9f });
        string info = p.Do("wait 2.5", "press Next", "wait 0.5", "show Info", "show TrackPanel1");
        Assert.Contains("InfoText=" + LocalizationLoader.Instance.GetText("Locale.InfoMoreStars", true), info);
        Assert.Contains("TrackPanel1: on", info);
        Assert.Null(UIController.Instance);

        // Second run: steered into the kill zone, the car dies and the race restarts.
        p.Do("wait 2.5", "press Track 3", "press NoThanks");
        Until(p, () => UIController.Instance != null);
        Go(p, 4);
        p.Do("key RightArrow down", "wait 0.5", "key RightArrow up");
        Until(p, () => UIController.Instance.Rewind);
        // The car is right of the line, between x 2 and 5, where the kill zone caught it.
        Assert.InRange(At.x, 2f, 5f);
        Assert.Contains("Body: off", p.Do("show Body"));
        // No ground under the shadow: it fades out at once.
        Assert.True(Car.GetComponentsInChildren<CarShadow>(true)[0].CarshadowMaterial.GetColor("_TintColor").a <= 0f);
        // A new countdown marks the restart, and the car is back at z 0 with its body shown.
        Until(p, () => UIController.Instance.CountDownRunning);
        Assert.Equal(0f, At.z, 1);
        Assert.Contains("Body: on", p.Do("show Body"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RespawnZoneSendsTheCarBackToTheStart()
    {
        // Track04 is reached with Track01 to Track03 given stored bests.
        using var p = Race(4);
        Go(p, 4);
        p.Do("key LeftArrow down", "wait 0.5", "key LeftArrow up");
        // The left steer takes the car into the respawn zone.
        Until(p, () => Car.b_CarIsRespawning);
        Assert.InRange(At.x, -5f, -2f);
        Assert.Contains("Body: off", p.Do("show Body"));
        // Rewind must start and then end before the car is checked at the start again.
        Until(p, () => UIController.Instance.Rewind);
        Until(p, () => !UIController.Instance.Rewind);
        Assert.Equal(0f, At.z, 1);
        Assert.False(Car.b_CarIsRespawning);
        Assert.Contains("Body: on", p.Do("show Body"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J08_CollectLevelEndsAtTheLastCoinAndCoinsComeBackOnRestart()
    {
        using var p = Race(2);
        // The collect level's count of three shows as a separate 3 in the start info.
        Assert.Contains(" 3 ", p.Do("show StartInfo"));
        // Steers off the line after the second coin: the third is missed, and the goal gate does not end the lap.
        Go(p, 9.3f);
        p.Do("key RightArrow down", "wait 0.5", "key RightArrow up", "key LeftArrow down", "wait 0.4", "key LeftArrow up");
        Until(p, () => At.z > 21f);
        // Two waypoints are reached, matching the two coins taken before steering off.
        Assert.Equal(2, Track.CurrentWaypoint);
        Assert.False(Track.RaceOver);
        Assert.Contains("Coin1: off", p.Do("show Coin1"));
        Assert.Contains("Coin3: on", p.Do("show Coin3"));

        p.Do("press Pause", "press Restart");
        Until(p, () => !UIController.Instance.Rewind);
        // This is the exact output: Coin1 is shown again at its place, z 5.
        Assert.Equal("Coin1: on at (0.0, 0.2, 5.0)\n", p.Do("show Coin1"));
        Assert.True(GameObject.Find("Coin1").GetComponentInChildren<MeshRenderer>().enabled);
        Until(p, () => Track.RaceOver);
        // This time the lap ends between z 14 and 17, at the last coin.
        Assert.InRange(At.z, 14f, 17f);
        // That collect lap is now the stored best.
        Assert.Equal(Track.LapTime, Storage.GetBestTime());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J09_RaceOverShowsStarsAndRecordThenASlowerLapFails()
    {
        using var p = Race(1);
        Until(p, () => Track.RaceOver);
        float best = Storage.GetBestTime();
        // Two seconds let the race-over panel fill in.
        p.Do("wait 2");
        // On the first finish, all three stars show, the lap time equals the best and the
        // new-record mark is set.
        Assert.Contains("Best=" + Utils.FormatTime(best) + " | Target1=0:07.50 | Target2=0:06.50 | Target3=0:05.50 | [Star1] | [Star2] | [Star3] | LapTime=" + Utils.FormatTime(best) + " | [NewRecord]", p.Do("show RaceOver"));
        Assert.Contains("Next Retry Menu", p.Do("list"));

        p.Do("press Retry");
        Go(p, 2);
        // The stick is held back for 2.5 s, so the lap ends slower than Target1's 7.5 s.
        p.Do("drag 0 -100", "wait 2.5", "release");
        Until(p, () => Track.RaceOver);
        p.Do("wait 1");
        string over = p.Do("show RaceOver");
        Assert.True(Track.LapTime > 7.5f);
        Assert.Contains("Best=" + Utils.FormatTime(best) + " |", over);
        Assert.Contains("LapTime=" + Utils.FormatTime(Track.LapTime) + " | [Failed]", over);
        // Missing the first target gives no star and no record, and the best stays.
        Assert.DoesNotContain("[Star1]", over);
        Assert.DoesNotContain("[NewRecord]", over);
        Assert.Equal(best, Storage.GetBestTime());
        // A no-hit finish counts once per level.
        Assert.Equal(1, SaveGame.Instance.NoHits);
        // After a failed lap, Next is not among the buttons.
        Assert.DoesNotContain("Next", p.Do("list"));

        p.Do("press Menu", "wait 0.5");
        Assert.Null(UIController.Instance);
        Assert.True(Main.Instance.InMenu);
        // Menu unloads the track scene and returns to the menu.
        Assert.Null(GameObject.Find("Track01"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// This includes inactive renderers, and Single throws if the track root holds no
    /// BodyMesh(Clone) or more than one.
    /// </summary>
    static GameObject GhostCar => Track.Root.GetComponentsInChildren<MeshRenderer>(true).Single(r => r.name == "BodyMesh(Clone)").gameObject;

    [Fact]
    public void J20_ARecordLapIsKeptAsTheGhostReplayedSharedAndRacedOnAnotherDevice()
    {
        using var p = Race(1);
        Go(p, 2);
        // There is no ghost yet on the first run.
        Assert.False(GhostCar.activeSelf);
        p.Do("key LeftArrow down", "wait 0.2", "key LeftArrow up");
        Until(p, () => Track.RaceOver);
        // The saved GHOST_Track01 text is parsed into frames, and the lap time comes out through
        // time.
        var frames = Ghost.Read(GameDataController.Load<string>("GHOST_Track01"), out float time);
        Assert.Equal(Track.LapTime, time);
        Assert.True(frames.Last().inGoal);
        Assert.InRange(frames.Last().position.z, 19.5f, 21f);
        // The three-star lap offers to share its ghost; the link goes out through the platform's share.
        p.Do("wait 2.5", "press SendGhost");
        // Splitting on both brackets, element 1 is the text inside the first pair, which is the
        // shared link.
        string link = AndroidJavaObject.Calls.Last().Split('(', ')')[1];
        Assert.Matches("currentActivity.shareText\\(https://.+/\\w+\\)$", AndroidJavaObject.Calls.Last());

        p.Do("press Retry");
        Go(p, 2);
        p.Do("key LeftArrow down", "wait 0.2", "key LeftArrow up");
        // The steering is the same as on the recorded lap, so by z 8 the ghost is level with the
        // car.
        Go(p, 8);
        Assert.True(GhostCar.activeSelf);
        // Precision 0 compares the two z values rounded to whole units.
        Assert.Equal(At.z, GhostCar.transform.position.z, 0);
        Assert.Empty(Host.Errors);

        // Another device on the same ghost server opens the link and races that ghost, straight and faster.
        using var b = new Play(0, p.Server);
        Assert.Contains("GhostLoading: on", b.Do("send GhostNetwork GhostLinkOpened " + link, "show GhostLoading"));
        Until(b, () => UIController.Instance != null);
        Assert.Equal(time, GhostNetwork.Instance.GhostTime);
        Assert.False(GameModeController.Instance.DevModeEnabled);
        Go(b, 8);
        Assert.True(GhostCar.activeSelf);
        Until(b, () => Track.RaceOver);
        // The goal text is lap minus ghost time, with a sign and two decimals: 4.90 against 5.00
        // gives -0.10.
        Assert.Equal((Track.LapTime - time).ToString("+0.00;-0.00", System.Globalization.CultureInfo.InvariantCulture), GameObject.Find("Goal").GetComponent<TextMesh>().text);
        Assert.Contains(string.Format("GhostVictory: on at (0.0, 0.0, -200.0) TimeDiff={0:0.00}", Track.LapTime - time), b.Do("wait 2.5", "show GhostVictory"));
        // A ghost of a track the game doesn't have doesn't read, and the level is not left.
        string unknown = "https://example.com/ghost/" + GhostServer.Upload("Track99", "5\n0 0 0 0 0 0 1 1\n");
        Assert.Contains("Error=" + LocalizationLoader.Instance.GetText("Locale.GhostInvalid", true), b.Do("send GhostNetwork GhostLinkOpened " + unknown, "wait 0.1", "show GhostError"));
        // The error shows, but the level stays loaded.
        Assert.NotNull(UIController.Instance);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AGhostLinkUnknownOfflineOrOnAnUnboughtChapterStartsNoTrack()
    {
        using var p = new Play();
        string link = "https://example.com/ghost/" + GhostServer.Upload("Track07", "5\n0 0 0 0 0 0 1 1\n");
        Func<string, string> error = key => "Error=" + LocalizationLoader.Instance.GetText(key, true);
        // An id the server does not have gives the invalid-ghost error.
        Assert.Contains(error("Locale.GhostInvalid"), p.Do("send GhostNetwork GhostLinkOpened https://example.com/ghost/none", "show GhostError"));
        // A known ghost with the network off gives the no-internet error.
        Assert.Contains(error("Locale.GhostNoInternet"), p.Do("net off", "send GhostNetwork GhostLinkOpened " + link, "show GhostError"));
        // Online, Track07's chapter is not bought, so the purchase panel opens instead of the
        // track.
        Assert.Contains("PurchaseChapter: on", p.Do("net on", "send GhostNetwork GhostLinkOpened " + link, "show PurchaseChapter"));
        // None of the three cases starts a load or sets a ghost time.
        Assert.False(SceneLoader.Instance.IsLoading);
        Assert.Equal(0f, GhostNetwork.Instance.GhostTime);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DevGhostChosenAndBeatenMarksTheTrackWithTheGhostSettingOff()
    {
        using var p = new Play();
        SceneLoader.Instance.SaveSceneStorage("Track01", new SceneStorage { BestTime = 4f });
        p.Relaunch();
        // Going through Options and Extra, pressing Ghost turns the ghost setting off.
        p.Do("press ClosePromo", "press Options", "wait 0.3", "press Extra", "wait 0.3", "press Ghost", "press CloseExtra", "wait 0.3", "press Back", "wait 0.3");
        Assert.False(SettingsController.Instance.Ghost);
        p.Do("press Play", "wait 0.3", "press Chapter1", "wait 0.3", "press Track", "wait 0.3", "press RaceDevGhost");
        Until(p, () => UIController.Instance != null);
        Assert.Equal(5.18f, GhostNetwork.Instance.GhostTime);
        Go(p, 8);
        // With the ghost setting off, no ghost car shows.
        Assert.False(GhostCar.activeSelf);
        Until(p, () => Track.RaceOver);
        Assert.Equal((Track.LapTime - 5.18f).ToString("+0.00;-0.00", System.Globalization.CultureInfo.InvariantCulture), GameObject.Find("Goal").GetComponent<TextMesh>().text);
        p.Do("wait 1");
        Assert.Contains("DevGhostBeaten: on", p.Do("show DevGhostBeaten"));
        Assert.True(Storage.DevBeaten);
        // The flag is also in the saved JSON under SCOREZ_Track01.
        Assert.Contains("\"DevBeaten\":true", GameDataController.Load<string>("SCOREZ_Track01"));
        // A retry no longer replays the beaten developers' ghost, only the track's own (none: 4 s stays the best).
        SettingsController.Instance.Ghost = true;
        p.Do("press Retry");
        Go(p, 8);
        Assert.False(GhostCar.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J24_DriftTrailsShadowAndHitParticles()
    {
        using var p = Race(1);
        Go(p, 2);
        // These are the hit emitters under the track root, inactive ones included.
        var hits = Track.Root.GetComponentsInChildren<ParticleSystem>(true).Where(s => s.name == "Hits(Clone)").ToArray();
        // Two hits in a row, and the output reports that the car was hit.
        Assert.Contains("car hit: True", p.Do("hit Wall 3", "hit Wall 3"));
        var shown = hits.Where(s => s.gameObject.activeSelf).ToArray();
        // The second hit, next to the first, is skipped.
        Assert.Single(shown);
        Assert.True(shown[0].IsPlaying);
        // The shown emitter is capped at 7 particles and is placed under the track root.
        Assert.Equal(7, shown[0].MaxParticles);
        Assert.Same(Track.Root, shown[0].transform.parent);
        // The emitter faces away from the wall, back towards the car.
        Assert.True(Vector3.Dot(shown[0].transform.forward, (Car.transform.position - shown[0].transform.position).normalized) > 0.9f);

        var body = Car.Grp_BodyPlusBlobShadow.transform;
        // The shadow quad's local y is -0.1 + 0.131 - At.y, so with the car at y 0.5 it is -0.469.
        Assert.Equal(-0.1f + 0.131f - At.y, body.Find("Shadow/ShadowQuad").localPosition.y, 4);
        var drift = body.Find("Drift").GetComponent<ParticleSystem>();
        var snow = body.Find("SnowDust").GetComponent<ParticleSystem>();
        p.Do("key RightArrow down", "wait 0.5");
        // Drifting on this track emits drift particles and no snow dust.
        Assert.True(drift.RateOverTimeMultiplier > 0);
        Assert.Equal(0, snow.RateOverTimeMultiplier);
        var trail = body.GetComponentsInChildren<TrailRenderer>().Single(t => t.enabled);
        // The enabled trail uses the very gradient object held in Coloring[0].
        Assert.Same(body.GetComponentInChildren<CarTrails>().Coloring[0].TrailColor, trail.colorGradient);
        p.Do("key RightArrow up", "wait 0.5");
        Assert.Equal(0, drift.RateOverTimeMultiplier);
        // Once the skid ends, the trail is moved to the track root.
        Assert.Same(Track.Root, trail.transform.parent);
        p.Do("hit Wall 3");
        // A hit after the car has moved on shows a second emitter.
        Assert.Equal(2, hits.Count(s => s.gameObject.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SnowDustAndSnowTrailsOnSnow()
    {
        // Track 1 of chapter 2, with chapter 1's three tracks given stored bests.
        using var p = Race(1, 2);
        Go(p, 2);
        var body = Car.Grp_BodyPlusBlobShadow.transform;
        p.Do("key RightArrow down", "wait 0.5");
        Assert.True(body.Find("SnowDust").GetComponent<ParticleSystem>().RateOverTimeMultiplier > 0);
        Assert.Equal(0, body.Find("Drift").GetComponent<ParticleSystem>().RateOverTimeMultiplier);
        // One trail for the whole skid, in the snow colour.
        var trail = Track.Root.GetComponentsInChildren<TrailRenderer>().Single(t => t.enabled);
        Assert.Same(body.GetComponentInChildren<CarTrails>().Coloring[1].TrailColor, trail.colorGradient);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J25_StickDragDrivesTheCarAndReleaseEasesTheKnobBack()
    {
        using var p = Race(1);
        Go(p, 2);
        var stick = UIController.Instance.Stick;
        var knob = stick.innerImage.rectTransform;
        p.Do("drag 100 0", "wait 0.5");
        // A drag of 100 to the right gives full right input and clamps the knob at 80.
        Assert.Equal(new Vector3(1, 0, 0), stick.InputVector());
        Assert.Equal(new Vector2(80, 0), knob.anchoredPosition);
        Assert.True(At.x > 0.05f);
        p.Do("drag 300 300");
        // A larger diagonal drag still leaves the knob 80 from the centre.
        Assert.Equal(80f, ((Vector3)knob.anchoredPosition).magnitude, 2);
        float speed = Car.GetComponent<Rigidbody>().velocity.magnitude;
        p.Do("drag 0 -100", "wait 0.5");
        // Pulling the stick back cuts the speed by more than 1.
        Assert.True(Car.GetComponent<Rigidbody>().velocity.magnitude < speed - 1);
        p.Do("release");
        // Release zeroes the input at once, while the knob is still easing back.
        Assert.Equal(Vector3.zero, stick.InputVector());
        float m = ((Vector3)knob.anchoredPosition).magnitude;
        p.Do("wait 0.2");
        // After 0.2 s the knob is nearer the centre but not there yet: from m 80, its distance
        // must be between 0.001 and 72.
        Assert.InRange(((Vector3)knob.anchoredPosition).magnitude, 0.001f, m * 0.9f);
        Assert.Empty(Host.Errors);
    }
}
