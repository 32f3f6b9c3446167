using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Boot, menus, track list, settings, language and pop-ups, through the start.</summary>
public class MenuTests
{
    static MainController Menu => Object.FindObjectOfType<MainController>();

    static string Text(string key) => LocalizationLoader.Instance.GetText(key, true);

    static UnityEngine.UI.Text Credits => MenuPopUpContainer.Instance.Credits.GetComponentsInChildren<UnityEngine.UI.Text>(true)[0];

    static bool SignedIn => GooglePlayManager.Instance.IsConnected;

    [Fact]
    public void J01_SplashLoadsTheMenuThenGoesAndSignsInFromTheSecondLaunch()
    {
        using var p = new Play();
        try
        {
            Assert.Contains("Splash: on", p.Do("wait 1", "show Splash"));
            string menu = p.Do("wait 1", "show Splash", "list");
            Assert.Contains("no object Splash", menu);
            Assert.Contains("Play Options", menu);
            // Menus start hidden until Main shows them: the in-game HUD is off.
            Assert.Contains("Hud: off", p.Do("show Hud"));
            Assert.False(SignedIn);

            p.Relaunch();
            p.Do("wait 2");
            Assert.True(SignedIn);

            // An offline launch goes without sign-in; the next one online signs in.
            p.Relaunch();
            p.Do("net off", "wait 2", "net on");
            Assert.False(SignedIn);
            p.Relaunch();
            p.Do("wait 2");
            Assert.True(SignedIn);

            // A declined sign-in's stored connect entry makes later launches skip sign-in.
            GameDataController.Save(true, GameCenter.STORAGE_CONNECT);
            p.Relaunch();
            p.Do("wait 2");
            Assert.False(SignedIn);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void J02_ATrackStartedOnItsOwnLoadsInitAndBecomesCurrent()
    {
        using var p = new Play(2);
        p.Do("wait 2");
        Assert.Equal("Track01", SceneLoader.Instance.Current.SceneName);
        Assert.Equal("Track01", Main.Instance.CurrentScene);
        Assert.False(Main.Instance.InMenu);
        // The HUD registered with Main (Awake order) and Main showed it, which starts the level.
        Assert.NotNull(UIController.Instance);
        Assert.Contains("Menu: off", p.Do("show Menu"));
        // Settings set the mixer: step 3 of the music is -10 dB.
        Assert.Equal(-10f, AudioController.Instance.GetMusicVolume());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J03_MenuButtonsSwitchPanelsAndBackReturns()
    {
        using var p = new Play();
        p.Do("press Options", "wait 0.3");
        Assert.Equal(MenuType.Options, Menu.CurrentMenu);
        Assert.Equal("Back Audio Extra", p.Do("list").Trim());
        // Input focus is on the options panel: Cancel is its back button.
        p.Do("button Cancel down", "button Cancel up", "wait 0.3");
        Assert.Equal(MenuType.Main, Menu.CurrentMenu);
        Assert.StartsWith("Play Options Achievements", p.Do("list"));
        p.Do("press Achievements", "wait 0.3");
        Assert.Equal(MenuType.Achievements, Menu.CurrentMenu);
        p.Do("press Back", "wait 0.3", "press Play", "wait 0.3");
        Assert.Equal("Back Chapter1 Chapter2 Chapter3", p.Do("list").Trim());
        p.Do("press Chapter1", "wait 0.3");
        Assert.Equal(MenuType.TrackSelection, Menu.CurrentMenu);
        Assert.Contains("Track 4", p.Do("list"));
        // The track list goes only after its off animation (a coroutine waiting 0.15 s).
        Assert.Contains("Track 4", p.Do("press Back", "list"));
        Assert.Equal("Back Chapter1 Chapter2 Chapter3", p.Do("wait 0.3", "list").Trim());
        // A pop-up that closes itself (an unpaid chapter purchase) hands the pad back to the panel below it.
        p.Do("press Chapter3", "wait 0.3", "press BuyChapter", "wait 3", "button Cancel down", "button Cancel up", "wait 0.3");
        Assert.Equal(MenuType.Main, Menu.CurrentMenu);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PanelStackStaysBalancedOnBack()
    {
        using var p = new Play();
        p.Do("wait 0.3");
        // By keys only: Play, Chapter 1, back twice, then Submit presses Play again.
        foreach (var b in new[] { "Submit", "Submit", "Cancel", "Cancel", "Submit" }) p.Do("button " + b + " down", "button " + b + " up", "wait 0.3");
        Assert.Equal(MenuType.GroupSelection, Menu.CurrentMenu);
        // Options, its audio part and back: the options panel is on top again, then the main panel.
        p.Do("button Cancel down", "button Cancel up", "wait 0.3", "press Options", "press Audio", "press CloseAudio");
        p.Do("button Cancel down", "button Cancel up", "wait 0.3", "button Cancel down", "button Cancel up", "wait 0.3");
        Assert.Equal(MenuType.Main, Menu.CurrentMenu);
        p.Do("key RightArrow down", "key RightArrow up", "button Submit down", "button Submit up", "wait 0.3");
        Assert.Equal(MenuType.Options, Menu.CurrentMenu);
    }

    [Fact]
    public void J04_ChapterTwoNeedsStarsAndChapterThreeItsPurchase()
    {
        using var p = new Play();
        p.Do("press Play", "wait 0.3", "press Chapter2", "wait 0.1");
        Assert.Contains("InfoText=" + Text("Locale.InfoMoreStars"), p.Do("show Info"));
        Assert.Equal(MenuType.GroupSelection, Menu.CurrentMenu);
        p.Do("press Chapter3", "wait 0.3");
        Assert.Contains("PurchaseChapter: on", p.Do("show PurchaseChapter"));
        Assert.Equal(MenuType.GroupSelection, Menu.CurrentMenu);
        Assert.Equal(0, SaveGame.Instance.Chap3);

        // Six stars from chapter 1 open chapter 2; chapter 3 stays behind its purchase.
        ProgressTests.Seed(p, ("Track01", 5f), ("Track02", 4f));
        p.Do("press Play", "wait 0.3", "press Chapter3", "wait 0.1");
        Assert.Equal(MenuType.GroupSelection, Menu.CurrentMenu);
        p.Do("press Chapter2", "wait 0.3");
        Assert.Equal(MenuType.TrackSelection, Menu.CurrentMenu);
        Assert.Equal(1, Menu.SelectedGroup);
        Assert.Contains("Name=雪", p.Do("show TrackPanel2"));

        // The Android side's answers don't load a track, and the start refuses chapter 3's track unpaid.
        Assert.Contains("sends no LoadLevel", p.Do("send SceneLoader LoadLevel Track07"));
        Assert.StartsWith("scene 8 is behind the chapter 3 purchase", Runner.Boot(p.Data, 8, p.Server));
        Assert.Null(SceneLoader.Instance.Current);
        Assert.Null(GameObject.Find("Track07"));
    }

    [Fact]
    public void J05_TrackListShowsStarsTimesLocksAndGates()
    {
        using var p = new Play();
        ProgressTests.Seed(p, ("Track01", 5f));
        string list = p.Do(ProgressTests.ToChapter1) + p.Do("show TrackItem(Clone)", "show TrackItem(Clone) 2", "show TrackItem(Clone) 3", "show TrackItem(Clone) 4");
        Assert.Contains("Name=欢迎！ | Best=0:05.00 | [Star1] | [Star2] | [Star3] |", list);
        Assert.Contains("Name=收藏 | Best=--- | Rank= | [CollectMark]", list);
        // Track03 is locked behind Track02 and carries the gate (3 of 7 stars); Track04 is locked too.
        Assert.Contains("[Lock] | Missing=03/07", list);
        Assert.Contains("Name=旋转 | Best=--- | [Lock]", list);

        // Each item's leaderboard button opens its own track's board.
        p.Do("press Scores 2");
        Assert.Equal("BRally2", GooglePlayManager.Instance.Shown[^1]);
        // The earlier track has no star: refused.
        p.Do("press Track 3", "wait 0.1");
        Assert.Contains("InfoText=" + Text("Locale.InfoOneStar"), p.Do("show Info"));
        Assert.Null(SceneLoader.Instance.Current);
        // A three-star track offers the developers' ghost first; declined, the track starts.
        p.Do("wait 2.5", "press Track", "wait 0.1");
        Assert.Contains("DevGhost: on", p.Do("show DevGhost"));
        p.Do("press NoThanks", "wait 3");
        Assert.Equal("Track01", SceneLoader.Instance.Current.SceneName);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StarGateOpensWithEnoughStars()
    {
        using var p = new Play();
        // 3 + 2 + 3 stars against the gate's 7 after Track03.
        ProgressTests.Seed(p, ("Track01", 5f), ("Track02", 5f), ("Track03", 6f));
        string list = p.Do(ProgressTests.ToChapter1) + p.Do("show TrackItem(Clone) 3", "show TrackItem(Clone) 4");
        Assert.DoesNotContain("Missing=", list);
        Assert.DoesNotContain("[Lock]", list);
        p.Do("press Track 4", "wait 3");
        Assert.Equal("Track04", SceneLoader.Instance.Current.SceneName);
    }

    [Fact]
    public void J13_SettingsStepVolumesToggleAndAreSavedOnClose()
    {
        using var p = new Play();
        p.Do("press Options", "wait 0.3", "press Audio", "press Music", "press Music", "press Effects");
        Assert.Contains("MusicValue=IIIII | EffectsValue=IIII", p.Do("show AudioSettings"));
        Assert.Equal(0f, AudioController.Instance.GetMusicVolume());
        p.Do("press Music");
        Assert.Equal(-80f, AudioController.Instance.GetMusicVolume());
        p.Do("press Haptics", "press Extra", "press Ghost");
        Assert.Contains("Impact Medium", TapticPlugin.TapticManager.Calls);
        Assert.Contains("GhostTick: off", p.Do("show GhostTick"));

        // Quitting with the options open disables them, which saves.
        p.Relaunch();
        Assert.Equal(0, SettingsController.Instance.MusicVolume);
        Assert.Equal(4, SettingsController.Instance.EffectsVolume);
        Assert.True(SettingsController.Instance.Haptics);
        Assert.False(SettingsController.Instance.Ghost);
        Assert.Equal(-80f, AudioController.Instance.GetMusicVolume());
    }

    [Fact]
    public void J14_ALanguageChangeRefillsTheTexts()
    {
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        try
        {
            // A track started on its own picks the first language too: Main's texts and the HUD follow it.
            using (var track = new Play(2))
            {
                Assert.Contains("Info=打破时间！", track.Do("wait 1", "show StartInfo"));
                Assert.Equal("加载中", Main.Instance.LoadingCover.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            }
            using var p = new Play();
            Assert.Contains("Locale.Play=开始游戏", p.Do("show Play"));
            Assert.Equal("制作人员", Credits.text);
            p.Do("press Options", "wait 0.3", "press Extra", "press Language", "wait 0.1", "press English");
            p.Do("press Close", "press CloseExtra", "press Back", "wait 0.3");
            Assert.Contains("Locale.Play=Play", p.Do("show Play"));
            Assert.Equal("Credits", Credits.text);
            p.Relaunch();
            Assert.Contains("Locale.Play=Play", p.Do("show Play"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Theory]
    [InlineData("en-US", -1, "Play")]
    [InlineData("fr-FR", -1, "开始游戏")]
    [InlineData("fr-FR", 5, "Play")]
    public void LanguageFallsBackFromTheDeviceToChineseAndIgnoresAnIndexPastTheList(string device, int stored, string play)
    {
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(device);
        try
        {
            using var p = new Play();
            if (stored >= 0)
            {
                GameDataController.Save(stored, "Locale");
                p.Relaunch();
            }
            Assert.Contains("Locale.Play=" + play, p.Do("show Play"));
            Assert.Empty(Host.Errors);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void J19_PopUpsShowOneToastAtATimeAndTheCameraGoesOffWhenNoneIsOpen()
    {
        using var p = new Play();
        // Chapter 1 up to Track04 played (one star each) except Track01, and chapter 3's track.
        ProgressTests.Seed(p, ("Track02", 5.9f), ("Track03", 8.9f), ("Track04", 7.4f), ("Track07", 9.9f));
        var pops = MenuPopUpContainer.Instance;
        // Not played yet: no no-ads pop-up at launch.
        Assert.Contains("NoAdsPopup: off", p.Do("show NoAdsPopup"));
        Assert.False(pops.PopUpCamera.enabled);

        p.Do(ProgressTests.ToChapter1);
        p.Do("press Track 2", "wait 0.1", "press Track 4", "wait 0.1");
        Assert.True(pops.PopUpCamera.enabled);
        Assert.Contains("InfoText=" + Text("Locale.InfoOneStar"), p.Do("show Info"));
        p.Do("wait 2.5");
        Assert.Contains("Info: off", p.Do("show Info"));
        Assert.False(pops.PopUpCamera.enabled);

        // A race, then back to the list: its last track, the Racing one, earns no star, so no game-end flag.
        p.Do("press Track", "wait 12", "press Menu", "wait 1");
        Assert.False(GameDataController.Exists("GEND"));
        p.Do("press Back", "wait 0.3", "press Back", "wait 0.3", "press NoAds", "wait 0.1");
        Assert.Contains("Tries=" + string.Format(Text("Locale.AdInXTries"), 5), p.Do("show NoAdsPopup"));
        Assert.True(pops.PopUpCamera.enabled);
        p.Do("press NoThanks", "wait 0.5");
        Assert.False(pops.PopUpCamera.enabled);
        Assert.Empty(Host.Errors);

        // Once played, a launch opens it with its tries and price, and it closes by itself.
        p.Relaunch();
        Assert.Contains("NoAdsPopup: on at (0.0, 0.0, -200.0) Tries=" + string.Format(Text("Locale.AdInXTries"), 5), p.Do("show NoAdsPopup"));
        Assert.Contains("Price=$1.99", p.Do("show NoAdsPopup"));
        Assert.Contains("NoAdsPopup: off", p.Do("wait 2.2", "show NoAdsPopup"));

        // Chapter 3 bought: its list ends on a track with a star, which sets the game-end flag.
        ServicesTests.DoPaid(p, "press Play", "wait 0.3", "press Chapter3", "wait 0.3", "press BuyChapter", "wait 0.3", "press Chapter3", "wait 0.3");
        Assert.True(GameDataController.Exists("GEND"));
    }

    [Fact]
    public void J21_CrossPromoOpensFromTheSecondLaunchAndOpensItsLink()
    {
        using var p = new Play();
        Assert.Contains("PromoContent: off", p.Do("wait 0.5", "show PromoContent"));
        p.Relaunch();
        Assert.Contains("PromoContent: on", p.Do("wait 0.5", "show PromoContent"));
        Assert.Equal("PromoB", Object.FindObjectOfType<CrossPromoFullScreen>().PromoImage.texture.name);
        p.Do("press OpenPromo", "wait 0.5");
        Assert.Contains("https://example.com/promo-b", Host.OpenedUrls);
        Assert.Contains("PromoContent: off", p.Do("show PromoContent"));
        // None ranks above the promo shown: none opens.
        p.Relaunch();
        Assert.Contains("PromoContent: off", p.Do("wait 0.5", "show PromoContent"));
    }
}
