// The scene files: the game's scenes built in code the way the editor stores them (objects, components, inspector fields, listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using Ricimi;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Object = UnityEngine.Object;
using InMenu = CustomInputController.InMenu;

public static class Scenes
{
    /// <summary>
    /// Layer numbers. Masks are built by shifting: 1 &lt;&lt; GroundLayer is 512, which is both of
    /// the car's ground masks, and 1 &lt;&lt; TileLayer is 1024 for the tile combiner.
    /// </summary>
    public const int CarLayer = 8, GroundLayer = 9, TileLayer = 10;

    /// <summary>Scene, shown name, chapter, length, targets (seconds), coins. Track08 is a practice track, Track09 a race against an AI car; neither earns a star, so each is the last of its chapter.</summary>
    public static readonly (string Name, string Visible, int Group, float Length, float T1, float T2, float T3, int Coins)[] Tracks =
    {
        ("Track01", "Welcome!", 0, 20, 7.5f, 6.5f, 5.5f, 0),
        ("Track02", "Collect", 0, 20, 6, 5, 4.2f, 3),
        ("Track03", "Best Curve", 0, 24, 9, 8, 6.8f, 0),
        ("Track04", "Twirls", 0, 20, 7.5f, 6.5f, 5.5f, 0),
        ("Track05", "Snow", 1, 24, 9, 8, 6.8f, 0),
        ("Track06", "Ice", 1, 28, 10, 9, 7.8f, 0),
        ("Track07", "Champion", 2, 28, 10, 9, 7.8f, 0),
        ("Track08", "Train", 1, 20, 7.5f, 6.5f, 5.5f, 0),
        ("Track09", "Angle", 0, 20, 7.5f, 6.5f, 5.5f, 0),
    };

    /// <summary>
    /// Order matters. CarModifier.Cars, the Models children of every car view and the in-game model
    /// children are all built from this array in the same order.
    /// </summary>
    static readonly string[] CarNames = { "Rally", "Buggy", "Truck", "Coupe", "Van" };

    public static void Register()
    {
        // These numbers are the ones Boot takes: 0 is the splash, 1 the menu, and 2 + i is
        // Tracks[i]. Scene 8 is therefore Track07.
        Host.RegisterScene(0, "Splash", Splash);
        Host.RegisterScene(1, Main.MainMenuName, Menu);
        for (int i = 0; i < Tracks.Length; i++)
        {
            // Each pass gets its own copy, so every closure builds its own track. The closures
            // share the loop variable i, so without the copy they would read its final value, 9,
            // past the end of Tracks.
            int k = i;
            Host.RegisterScene(2 + i, Tracks[i].Name, () => Track(k));
        }
    }

    // ---------- helpers: what the editor's hierarchy, inspector and listener lists hold ----------

    static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        // Created with a RectTransform from the start, so it can be laid out under UI parents.
        var go = new GameObject(name, typeof(RectTransform));
        // With false, the object keeps its local values and sits at its parent's origin. A null
        // parent leaves it as a root.
        if (parent != null) go.transform.SetParent(parent, false);
        // Set after parenting. An object made inactive here stays inactive whatever its parent
        // does.
        go.SetActive(active);
        return go;
    }

    static GameObject Obj(string name, Transform parent, float x, float y, float z, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.SetParent(parent, false);
        // This position is local because SetParent kept local values. For example, a gate at z 12
        // sits 12 along its circuit.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Every call makes a new object named name, so no two components created through Add ever
    /// share an object.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Ui(name, parent, active).AddComponent<T>();

    static Text Txt(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button with a persistent listener on target (kept, and remapped, when the button is instantiated).</summary>
    static Button Btn<T>(string name, Transform parent, T target, Action<T> call, bool active = true) where T : Object
    {
        var b = Add<Button>(name, parent, active);
        var l = b.gameObject.AddComponent<Listener>();
        l.Target = target;
        // Read before the Add below, so Call is exactly the index of the delegate about to be
        // stored.
        l.Call = Listener.Calls.Count;
        // The cast holds for copies too, because Instantiate remaps Target to the copy of the same
        // type.
        Listener.Calls.Add(o => call((T)o));
        return b;
    }

    static CustomInputController.InputButtons In(Button close, InMenu menu, params Component[] items) =>
        new CustomInputController.InputButtons { InObjects = items.Select(c => c.gameObject).ToArray(), CloseAction = close, InMenu = menu };

    static MenuPanel Panel(string name, Transform parent, out Transform content)
    {
        var go = Ui(name, parent);
        go.AddComponent<Animator>();
        var p = go.AddComponent<MenuPanel>();
        // The panel's visible part is the Content child. Callers put their items in content.
        p.ActiveContent = Ui("Content", go.transform);
        // Placeholder inputs with no close button and no items. Most callers replace them through
        // Inputs.
        p.Inputs = In(null, InMenu.Yes);
        content = p.ActiveContent.transform;
        return p;
    }

    static Popup Pop(string name, Transform parent, bool close = true, bool active = false)
    {
        // Pop-ups start inactive unless active is passed as true.
        var go = Ui(name, parent, active);
        go.AddComponent<Animator>();
        var p = go.AddComponent<Popup>();
        var mp = go.AddComponent<MenuPanel>();
        // The Close button both closes the pop-up and calls PopPanel on the input controller. Pass
        // close as false and the pop-up gets no Close child at all.
        var b = close ? Btn("Close", go.transform, p, x => { x.Close(); CustomInputController.Instance.PopPanel(); }) : null;
        // With a close button, that button is also the only item. Without one, the inputs are
        // empty until a caller sets its own.
        mp.Inputs = close ? In(b, InMenu.Yes, b) : In(null, InMenu.Yes);
        return p;
    }

    /// <summary>
    /// Needs a MenuPanel on the panel's object, because GetComponent would otherwise return null
    /// here. That is why some sub-panels get one added just before this call.
    /// </summary>
    static void Inputs(Component panel, Button close, params Component[] items) => panel.GetComponent<MenuPanel>().Inputs = In(close, InMenu.Yes, items);

    /// <summary>One child per car, in CarModifier.Cars order, each with its name.</summary>
    static Transform Models(Transform parent)
    {
        var root = Ui("Models", parent).transform;
        // Each car child holds a CarName text with the car's name. For example,
        // Models/Buggy/CarName reads "Buggy".
        foreach (var n in CarNames) Txt("CarName", Ui(n, root).transform, n);
        return root;
    }

    static CarInMenus CarView(string name, Transform parent, bool auto)
    {
        var c = Add<CarInMenus>(name, parent);
        c.RootTransform = Models(c.transform);
        // Only the garage view is built with auto as true. The trial, purchase and next-car views
        // pass false.
        c.AutoUpdate = auto;
        return c;
    }

    /// <summary>
    /// A straight curve from "from" at time 0 to "to" at time 1. Line() runs 0 to 1, while
    /// Line(0.5f, 1) starts at half and ends at 1.
    /// </summary>
    static AnimationCurve Line(float from = 0, float to = 1) => new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));

    /// <summary>
    /// Every clip made here is one second long.
    /// </summary>
    static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 1f };

    // ---------- scene 0: the splash ----------

    static void Splash()
    {
        // The splash scene holds only the Splash component and two empty children.
        var s = Add<Splash>("Splash");
        Ui("SplashCar", s.transform);
        Ui("GaldetoLogo", s.transform);
    }

    // ---------- scene 1 "Init": managers, menus, pop-ups, HUD ----------

    static void Menu()
    {
        var main = Add<Main>("Main");
        var mainTexts = main.gameObject.AddComponent<MenuLocalization>();
        mainTexts.IsPopUp = false;
        mainTexts.StartsWithString = "Locale.";
        // The loading cover starts hidden, with its Locale. text inside it.
        main.LoadingCover = Ui("LoadingCover", main.transform, false);
        Txt("Locale.Loading", main.LoadingCover.transform, "Loading");

        var loader = Add<SceneLoader>("SceneLoader");
        loader.Groups = new List<string> { "Chapter 1", "Chapter 2", "Chapter 3" };
        // A single gate of 7 stars.
        loader.Gates = new List<SceneGates> { new SceneGates { StarCount = 7 } };
        // Entry 0 is the menu scene: leaderboard ids (scene numbers) start at 1.
        loader.Scenes = new List<SceneDetails> { new SceneDetails { SceneName = Main.MainMenuName, VisibleName = "Menu", Group = -1 } };
        foreach (var t in Tracks)
            loader.Scenes.Add(new SceneDetails { SceneName = t.Name, VisibleName = t.Visible, Group = t.Group, Mode = t.Name == "Track08" ? GameMode.Practice : t.Name == "Track09" ? GameMode.Racing : GameMode.Challenge, Target1 = t.T1, Target2 = t.T2, Target3 = t.T3, CollectableCount = t.Coins });
        Add<SaveGame>("SaveGame");
        Add<SettingsController>("Settings");

        var mixer = new AudioMixer { name = "Mixer" };
        // Music and effects get separate groups on one mixer. The effects group is also handed to
        // the controller as SFXMixerGroup.
        var sfx = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
        var audioGo = Ui("Audio");
        Add<AudioSource>("Music", audioGo.transform).outputAudioMixerGroup = new AudioMixerGroup { name = "Music", audioMixer = mixer };
        Add<AudioSource>("Effects", audioGo.transform).outputAudioMixerGroup = sfx;
        var audio = audioGo.AddComponent<AudioController>();
        Func<string, AudioController.AudioItem> item = n => new AudioController.AudioItem { name = n, clips = new[] { new AudioClip { name = n } } };
        audio.MusicItems = new[] { "MenuMusic", "IngameMusic" }.Select(item).ToList();
        // One audio item per effect tag except None, each with a single clip of the same name.
        audio.AudioItems = Enum.GetNames(typeof(AudioTag.AudioTagEffect)).Where(n => n != "None").Select(item).ToList();
        audio.SFXMixerGroup = sfx;
        audio.AdsSnapshot = new AudioMixerSnapshot { name = "Ads" };
        audio.NormalSnapshot = new AudioMixerSnapshot { name = "Normal" };

        // Rally is free. Buggy is locked behind 5 stars and Truck behind 1 sticker. Coupe and Van
        // are locked without a star or sticker value.
        Add<CarModifier>("CarModifier").Cars = new List<Car>
        {
            new Car { CarName = CarNames[0] },
            new Car { CarName = CarNames[1], IsLocked = true, StarLockValue = 5 },
            new Car { CarName = CarNames[2], IsLocked = true, StickerLockValue = 1 },
            new Car { CarName = CarNames[3], IsLocked = true },
            new Car { CarName = CarNames[4], IsLocked = true },
        };
        Add<AchievementController>("Achievements");
        Add<GameModeController>("GameMode");
        Add<CustomInputController>("Input");
        Add<LocalizationLoader>("Localization").Fonts = new[] { new Font { name = "Latin" }, new Font { name = "Hans" } };
        Add<CustomAnalytics>("Analytics");
        Add<GameCenter>("GameCenter");
        Add<GPSSaveGame>("CloudSave");
        Add<UnityIAPManager>("Store");
        var ads = Add<UnityAdsIntegration>("Ads");
        Add<GhostNetwork>("GhostNetwork");
        Add<CrossPromo>("CrossPromo").Promos = new List<CrossPromo.PromoDetails>
        {
            new CrossPromo.PromoDetails { Priority = 1, ImageLarge = new Texture { name = "PromoA" }, Link = "https://example.com/promo-a" },
            new CrossPromo.PromoDetails { Priority = 2, ImageLarge = new Texture { name = "PromoB" }, Link = "https://example.com/promo-b" },
        };
        Add<IOSPostEffects>("PostEffects").UseIOSPostEffects = true;
        Add<EventSystem>("EventSystem");

        // Pop-ups are built first, because the main menu's NoAds and Shop buttons take the
        // container as their target.
        var pops = PopUps(ads);
        // The first SettingsUI under the menu, inactive ones included, which is the one on the
        // options content.
        var su = MainMenu(pops).GetComponentsInChildren<SettingsUI>(true)[0];
        // Language buttons are added to the language pop-up only now, since their target is that
        // SettingsUI.
        Btn("English", pops.LanguagePopUp.transform, su, s => s.SetNewLanguage(0));
        Btn("Chinese", pops.LanguagePopUp.transform, su, s => s.SetNewLanguage(1));
        // The HUD comes after the pop-ups, because its ShareGhost button targets the container.
        Hud(pops);
        PromoScreen();
    }

    static MainController MainMenu(MenuPopUpContainer pops)
    {
        var mc = Add<MainController>("Menu");
        mc.Type = MenuType.Main;
        var loc = mc.gameObject.AddComponent<MenuLocalization>();
        loc.IsPopUp = false;
        loc.StartsWithString = "Locale.";
        var t = mc.transform;
        // The menu has its own mixer object, separate from the one the audio controller uses.
        mc.Mixer = new AudioMixer { name = "Mixer" };
        mc.MenuSnapshot = new AudioMixerSnapshot { name = "Menu" };
        mc.IngameSnapshot = new AudioMixerSnapshot { name = "Ingame" };
        var cam = Add<Camera>("MenuCamera", t);
        cam.gameObject.tag = "CameraMainMenu";
        mc.SceneCamera = cam.transform;
        mc.FlyCurve = Line();
        // The fly curve and track target are given to the menu camera's controller.
        mc.TrackTarget = new Vector3(0, 2, -6);

        var home = Panel("MainPanel", t, out var c);
        // Panel gives every panel InMenu.Yes. The home panel alone is switched to No.
        home.Inputs.InMenu = InMenu.No;
        mc.mainPanel = home.GetComponent<Animator>();
        Txt("Title", c, "Rally");
        // One skin shared by the Play button and the Chapters header.
        var skin = new FlexUIData { TextColor = new Color(1, 0.8f, 0, 1), HeaderTextColor = new Color(1, 1, 1, 1), HeaderTextFontSize = 48 };
        var play = Btn("Play", c, mc, m => m.ButtonGroupSelection());
        var flex = play.gameObject.AddComponent<FlexButton>();
        flex.ButtonText = new[] { Txt("Locale.Play", play.transform, "Play") };
        flex.Skin = skin;
        var title = Txt("Header", c, "Chapters");
        title.gameObject.AddComponent<FlexText>().Skin = skin;
        // The home panel has no close button. Play is listed first, then the other menu buttons in
        // order.
        Inputs(home, null, play,
            Btn("Options", c, mc, m => m.ButtonOptions()),
            Btn("Achievements", c, mc, m => m.ButtonAchievements()),
            Btn("Cars", c, mc, m => m.ButtonCarSelection()),
            Btn("MultiPlayer", c, mc, m => m.ButtonMultiPlayer()),
            Btn("NoAds", c, pops, p => p.ShowNoAds()),
            Btn("Shop", c, pops, p => p.OpenPurchasePopUp()));
        // The garage view under the home content is the only car view with AutoUpdate on.
        CarView("Garage", c, true);

        var options = Panel("OptionsPanel", t, out c);
        mc.optionsPanel = options.GetComponent<Animator>();
        var om = c.gameObject.AddComponent<OptionsMenu>();
        // OptionsMenu and SettingsUI both sit on the options content, so its buttons target one
        // object.
        var su = c.gameObject.AddComponent<SettingsUI>();
        var back = Btn("Back", c, mc, m => m.ButtonMenu());
        om.AudioObject = Ui("AudioSettings", c);
        om.ExtraObject = Ui("ExtraSettings", c);
        // EnableItem(2) opens the audio settings and EnableItem(3) the extra settings. Back is
        // both the close button and the last item.
        Inputs(options, back, Btn("Audio", c, om, o => o.EnableItem(2)), Btn("Extra", c, om, o => o.EnableItem(3)), back);
        var a = om.AudioObject.transform;
        // Added so that the Inputs call below has a MenuPanel to set.
        a.gameObject.AddComponent<MenuPanel>();
        var music = Btn("Music", a, su, s => s.SetMusicValue());
        // Each value text sits inside its own button, so show on the button prints it.
        su.MusicValue = Txt("MusicValue", music.transform);
        var effects = Btn("Effects", a, su, s => s.SetEffectsValue());
        su.EffectsValue = Txt("EffectsValue", effects.transform);
        var haptics = Btn("Haptics", a, su, s => s.SetHaptics());
        su.HapticsTick = Ui("HapticsTick", haptics.transform);
        var closeAudio = Btn("CloseAudio", a, om, o => o.CloseAll());
        Inputs(om.AudioObject.transform, closeAudio, music, effects, haptics, closeAudio);
        var x = om.ExtraObject.transform;
        x.gameObject.AddComponent<MenuPanel>();
        var ghost = Btn("Ghost", x, su, s => s.SetGhost());
        su.GhostTick = Ui("GhostTick", ghost.transform);
        su.CloudHeaderText = Txt("CloudHeader", x);
        // The saved-games button sits inside its own CloudRow. SettingsUI gets the button's object
        // and its tick.
        var cloud = Btn("SavedGames", Ui("CloudRow", x).transform, su, s => s.SetICloud());
        su.GoogleSavedGamesButton = cloud.gameObject;
        su.CloudTick = Ui("CloudTick", cloud.transform);
        // Calls the method under the name it has in code.
        su.RestorePurchases = Btn("Restore", x, su, s => s.RestorePurhcases()).gameObject;
        su.Socials = Ui("Socials", x);
        var so = su.Socials.transform;
        var closeExtra = Btn("CloseExtra", x, om, o => o.CloseAll());
        // Facebook, Twitter and SoundCloud are children of Socials, so hiding Socials hides all
        // three.
        Inputs(om.ExtraObject.transform, closeExtra, ghost, cloud, Btn("Language", x, su, s => s.LanguageButton()), Btn("Credits", x, su, s => s.ButtonCredits()),
            Btn("Facebook", so, su, s => s.FacebookButton()), Btn("Twitter", so, su, s => s.TwitterButton()), Btn("SoundCloud", so, su, s => s.SoundCloud()), closeExtra);

        var ach = Panel("AchievementsPanel", t, out c);
        mc.achievementsPanel = ach.GetComponent<Animator>();
        // The top bar is a MenuPanel of its own, holding back and the game-services button.
        var achTop = Ui("Top", c).AddComponent<MenuPanel>();
        back = Btn("Back", achTop.transform, mc, m => m.ButtonMenu());
        var sl = ach.gameObject.AddComponent<MenuAchievementScrollList>();
        sl.Scroller = ach.gameObject.AddComponent<ScrollRect>();
        // The item template sits under Items on the panel itself, not on Content.
        var mai = Add<MenuAchievementItem>("AchievementItem", Ui("Items", ach.transform).transform);
        var it = mai.transform;
        mai.TrackNumber = Txt("Number", it);
        mai.HeaderText = Txt("Description", it);
        mai.MultiplierText = Txt("Multiplier", it);
        mai.FillText = Txt("Progress", it);
        mai.LockObject = Ui("Locked", it);
        mai.UnlockedObject = Ui("Unlocked", it);
        sl.MenuItem = mai;
        sl._topPanel = achTop;
        sl.GcButton = Btn("GCButton", achTop.transform, sl, s => s.ButtonOpenAchievements()).gameObject;
        // The top bar and the whole panel share back as their close action.
        Inputs(achTop, back, back, sl.GcButton.transform);
        ach.Inputs.CloseAction = back;
        // The panel is its own content: closing it disables the list, and opening it again rebuilds the list in OnEnable.
        ach.ActiveContent = ach.gameObject;

        var groups = Panel("GroupPanel", t, out c);
        mc.groupPanel = groups.GetComponent<Animator>();
        back = Btn("Back", c, mc, m => m.ButtonMenu());
        // Chapters 0 to 2 follow the order of SceneLoader.Groups: Chapter 1, 2, 3.
        Inputs(groups, back, Btn("Chapter1", c, mc, m => m.ButtonCupSelection(0)), Btn("Chapter2", c, mc, m => m.ButtonCupSelection(1)),
            Btn("Chapter3", c, mc, m => m.ButtonCupSelection(2)), back);

        // One track panel per chapter. Each one writes its list into the matching MainController
        // field through out.
        mc.trackSelectionPanel = TrackPanel("TrackPanel1", mc, out mc.TrackMenu);
        mc.trackSelectionPanel2 = TrackPanel("TrackPanel2", mc, out mc.TrackMenu2);
        mc.trackSelectionPanel3 = TrackPanel("TrackPanel3", mc, out mc.TrackMenu3);
        return mc;
    }

    /// <summary>A chapter's track list, on the panel's content: opening the chapter enables it, which shows the saved progress.</summary>
    static Animator TrackPanel(string name, MainController mc, out MenuTrackScrollList sl)
    {
        var panel = Panel(name, mc.transform, out var c);
        var top = Ui("Top", c).AddComponent<MenuPanel>();
        var back = Btn("Back", top.transform, mc, m => m.ButtonMenu());
        // The top bar's inputs hold only back, which is also its close.
        top.Inputs = In(back, InMenu.Yes, back);
        panel.Inputs.CloseAction = back;
        // The leaderboard row is a separate MenuPanel that closes with back and has no items.
        var lb = Ui("LeaderboardRow", panel.transform).AddComponent<MenuPanel>();
        lb.Inputs = In(back, InMenu.Yes);
        sl = c.gameObject.AddComponent<MenuTrackScrollList>();
        sl.Scroller = panel.gameObject.AddComponent<ScrollRect>();
        sl._panel = panel;
        sl._topPanel = top;
        sl._leaderBoardPanel = lb;
        sl.StarCountText = Txt("Stars", top.transform);
        // The next-car hint starts hidden, with its star count text and a car view inside.
        var hint = Ui("NextCar", panel.transform, false);
        sl.NextCarInCounterText = Txt("NextCarStars", hint.transform);
        CarView("NextCarModel", hint.transform, false);
        sl.GameCenterObject = Btn("Leaderboards", top.transform, sl, s => s.ButtonOpenLeaderboards()).gameObject;
        var fx = Add<NewStarEffect>("StarEffect", panel.transform);
        // The burst animator starts hidden. The clip named NewStar goes with it.
        fx.LevelUnlockEffect = Add<Animator>("StarBurst", fx.transform, false);
        fx.LevelUnlockAnimation = Clip("NewStar");
        sl.StarEffect = fx;

        // The item template lives under Items on the panel. Its buttons are all made
        // non-interactable below, so the runner's list and press never offer them.
        var item = Add<MenuTrackItem>("TrackItem", Ui("Items", panel.transform).transform);
        var t = item.transform;
        item.TrackNumber = Txt("Number", Ui("NumberBadge", t).transform);
        item.TrackName = Txt("Name", t);
        item.TrackBestTime = Txt("Best", t);
        // A plain Button without a Listener, so nothing is wired to it here.
        item.TrackButton = Add<Button>("Track", t);
        item.TrackImage = Add<RawImage>("Picture", t);
        item.Star1 = Ui("Star1", t);
        item.Star2 = Ui("Star2", t);
        item.Star3 = Ui("Star3", t);
        item.LockObject = Ui("Lock", t);
        item.StarGateItem = Add<StarGateItem>("StarGate", t);
        item.StarGateItem.MissingStars = Txt("Missing", item.StarGateItem.transform);
        // GetStar targets the star gate item itself.
        item.StarGateItem.GetStarButton = Btn("GetStar", item.StarGateItem.transform, item.StarGateItem, g => g.ButtonGetExtraStar()).gameObject;
        item.LeaderboardObject = Ui("Leaderboard", t);
        item.RankintText = Txt("Rank", item.LeaderboardObject.transform);
        Btn("Scores", item.LeaderboardObject.transform, item, i => i.ButtonOpenGameCenter());
        item.CollectableTrackObject = Ui("CollectMark", t);
        // The marker for a beaten dev ghost starts hidden.
        item.DevGhostObject = Ui("DevBeaten", t, false);
        item.LevelUnlockEffect = Add<Animator>("UnlockEffect", t, false);
        item.LevelUnlockAnimation = Clip("Unlock");
        sl.MenuItem = item;
        // Saved off: the panel is off screen until ControllerBase.EnablePanel.
        foreach (var b in item.GetComponentsInChildren<Button>(true)) b.interactable = false;
        return panel.GetComponent<Animator>();
    }

    static MenuPopUpContainer PopUps(UnityAdsIntegration ads)
    {
        var m = Add<MenuPopUpContainer>("PopUps");
        var t = m.transform;
        // The container carries the CanvasScaler and the pop-up camera. Every pop-up below is a
        // child of it.
        m.gameObject.AddComponent<CanvasScaler>();
        m.PopUpCamera = Add<Camera>("PopUpCamera", t);

        m.LanguagePopUp = Pop("LanguagePopUp", t);
        m.Credits = Pop("Credits", t);
        Txt("Locale.Credits", m.Credits.transform, "Credits");

        // The car pop-up starts active and has no Close from Pop. Its own Close button calls
        // CloseCarPopUp on the container instead.
        m.CarPopup = Pop("CarPopup", t, false, true);
        var cm = m.CarPopup.gameObject.AddComponent<CarModifierUi>();
        var close = Btn("Close", m.CarPopup.transform, m, p => p.CloseCarPopUp());
        var ci = Add<CarItem>("CarItem", Ui("CarList", m.CarPopup.transform).transform);
        var c = ci.transform;
        // The car item has one model child per car, in CarNames order.
        ci.RootTransform = Models(c);
        ci.LockedObject = Ui("Locked", c);
        ci.NormalObject = Ui("Normal", c);
        ci.SelectedObject = Ui("Selected", c);
        ci.SelectButton = Btn("Select", c, ci, x => x.ButtonSelect()).gameObject;
        ci.BuyButton = Btn("Buy", c, ci, x => x.ButtonBuy()).gameObject;
        ci.CarPrize = Txt("Price", ci.BuyButton.transform);
        ci.TestDriveObject = Btn("TestDrive", c, ci, x => x.ButtonTestDrive()).gameObject;
        ci.TestDriveRunningObject = Ui("TrialRunning", c);
        ci.TestDriveTimerText = Txt("TimeLeft", ci.TestDriveRunningObject.transform);
        ci.StarLockItem = Ui("StarLock", c);
        Txt("StarsNeeded", ci.StarLockItem.transform);
        ci.StickerLockItem = Ui("StickerLock", c);
        Txt("StickersNeeded", ci.StickerLockItem.transform);
        cm.CarRootItem = ci;
        // The UnlockAll button sits on the pop-up, with its price text inside it.
        cm.UnlockAllPrize = Txt("AllPrice", Btn("UnlockAll", m.CarPopup.transform, cm, x => x.ButtonPurhcaseAllCars()).transform);
        // _panel is the pop-up's own MenuPanel, the one Pop added.
        cm._panel = m.CarPopup.GetComponent<MenuPanel>();
        Inputs(m.CarPopup, close, close);

        m.NoAdsPopup = Pop("NoAdsPopup", t, false);
        var n = m.NoAdsPopup.transform;
        // Without Pop's Close, NoThanks is what closes this pop-up.
        var no = Btn("NoThanks", n, m.NoAdsPopup, p => p.Close());
        // BuyNoAds is the first item and NoThanks the last, and NoThanks is also the close action.
        Inputs(n, no, Btn("BuyNoAds", n, m, p => p.ButtonNoAds()), no);
        m.NoAdsText = Txt("Tries", n);
        m.NoAdsPrize = Txt("Price", Ui("PriceRow", Ui("PriceBlock", n).transform).transform);
        m.NoAdsTrialText = Txt("TrialLeft", Ui("TrialRow", n).transform);
        // The only pop-up text here given a fixed string at build time.
        m.AnyPurchaseWillRemoveAds = Txt("AnyPurchase", n, "Any purchase removes ads");

        m.TestDrivePopup = Pop("CarTrial", t);
        var trial = m.TestDrivePopup.gameObject.AddComponent<CarTrialUi>();
        trial.MenuCar = CarView("TrialCar", trial.transform, false);
        trial.NoAdTimerText = Txt("TrialLength", trial.transform);
        Btn("WatchAd", trial.transform, trial, x => x.ButtonStartAd());
        // A second watch button on the trial pop-up, calling the ads integration with argument 0.
        Btn("WatchUnityAd", trial.transform, ads, x => x.ShowAdForCharacter(0));

        m.CarIapPopup = Pop("CarIap", t, false);
        var iap = m.CarIapPopup.gameObject.AddComponent<CarIapUi>();
        iap.MenuCar = CarView("IapCar", iap.transform, false);
        iap.PrizeText = Txt("Price", iap.transform);
        // The purchase pop-up has no Pop Close. NoThanks is the close action and BuyCar the only
        // item.
        Inputs(iap, Btn("NoThanks", iap.transform, iap, x => x.CloseButton()), Btn("BuyCar", iap.transform, iap, x => x.ButtonBuy()));

        m.NoInternetPopup = Pop("NoInternet", t, false);
        var ni = m.NoInternetPopup.gameObject.AddComponent<NoInternetUi>();
        ni.NoAdsPrizeText = Txt("Price", ni.transform);
        // No Inputs call follows, so this pop-up keeps Pop's empty inputs. Close is reached as the
        // button object.
        ni.CloseButton = Btn("Close", ni.transform, ni, x => x.ButtonClose()).gameObject;
        Btn("BuyNoAds", ni.transform, ni, x => x.ButtonBuyNoAds());

        m.GhostLoadingPopup = Pop("GhostLoading", t);
        m.GhostErrorPopup = Pop("GhostError", t);
        m.GhostErrorPopup.gameObject.AddComponent<GhostErrorPopUp>().ErrorText = Txt("Error", m.GhostErrorPopup.transform);
        m.GhostSharePopup = Pop("GhostShare", t);
        Btn("SendGhost", m.GhostSharePopup.transform, m, x => x.ButtonSendGhost());
        m.GhostVictoryPopup = Pop("GhostVictory", t);
        m.GhostVictoryPopup.gameObject.AddComponent<GhostBeatedPopUp>().TimeDiffText = Txt("TimeDiff", m.GhostVictoryPopup.transform);
        m.GameEndPopup = Pop("GameEnd", t);
        m.DevModePopup = Pop("DevGhost", t, false);
        // No close action: the two dev ghost choices are the only items.
        Inputs(m.DevModePopup, null, Btn("RaceDevGhost", m.DevModePopup.transform, m, x => x.DevGhostButton(true)),
            Btn("NoThanks", m.DevModePopup.transform, m, x => x.DevGhostButton(false)));
        m.DevModeBeatenPopup = Pop("DevGhostBeaten", t);

        m.PurchasePopup = Pop("Purchase", t);
        var pp = m.PurchasePopup.gameObject.AddComponent<PurchasePopUp>();
        pp.AllPrize = Txt("AllCarsPrice", Btn("BuyAllCars", pp.transform, pp, x => x.ButtonUnlockAll()).transform);
        pp.NoAdsPrize = Txt("NoAdsPrice", Btn("BuyNoAds", pp.transform, pp, x => x.ButtonNoAds()).transform);

        m.PurchaseChapterPopup = Pop("PurchaseChapter", t);
        var pc = m.PurchaseChapterPopup.gameObject.AddComponent<PurchaseChapterPopUp>();
        pc.ChapterPrize = Txt("ChapterPrice", Btn("BuyChapter", pc.transform, pc, x => x.ButtonChapter3()).transform);
        pc.AllPrize = Txt("AllCarsPrice", Btn("BuyAllCars", pc.transform, pc, x => x.ButtonUnlockAll()).transform);
        pc.Chapter3Image = Add<Image>("Preview", pc.transform);
        // Two preview sprites for the chapter 3 image.
        pc.Chapter3Sprites = new[] { new Sprite { name = "Chapter3a" }, new Sprite { name = "Chapter3b" } };

        // Info is a plain inactive object with an Animator, not a Popup.
        var info = Ui("Info", t, false);
        info.AddComponent<Animator>();
        m.InfoPopUp = Txt("InfoText", info.transform);
        return m;
    }

    /// <summary>The in-game HUD (MenuType.Ingame): Main.StartLevel shows it, which starts the level.</summary>
    static void Hud(MenuPopUpContainer pops)
    {
        var ui = Add<UIController>("Hud");
        // The HUD type is Ingame, which sets it apart from the main menu's controller.
        ui.Type = MenuType.Ingame;
        ui.gameObject.AddComponent<MenuLocalization>().StartsWithString = "Locale.";
        var h = ui.transform;
        Btn("Pause", h, ui, u => u.ButtonPause());
        Btn("Rewind", h, ui, u => u.RewindButton(true));
        // The restart hint starts hidden, holding the QuickRestart button.
        ui.RestartHint = Ui("RestartHint", h, false);
        Btn("QuickRestart", ui.RestartHint.transform, ui, u => u.ButtonRestart());

        // The pause panel starts hidden. Its buttons call back into the HUD controller.
        ui.PausePopUp = Add<PauseUi>("PausePanel", h, false);
        var p = ui.PausePopUp;
        p.RaceName = Txt("TrackName", p.transform);
        p.BestTime = Txt("Best", p.transform);
        p.Target1 = Txt("Target1", p.transform);
        p.Target2 = Txt("Target2", p.transform);
        p.Target3 = Txt("Target3", p.transform);
        Btn("Resume", p.transform, ui, u => u.Resume());
        Btn("Restart", p.transform, ui, u => u.ButtonRestart());
        Btn("Exit", p.transform, ui, u => u.ButtonMenu());

        ui.ChallengeUi = Add<ChallengeUi>("Challenge", h);
        // The race-over screen starts hidden under the active Challenge object.
        var o = Add<ChallengeOverUi>("RaceOver", ui.ChallengeUi.transform, false);
        ui.ChallengeUi.RaceOverUi = o;
        var r = o.transform;
        o.RacenameText = Txt("TrackName", r);
        o.BestTime = Txt("Best", r);
        o.Target1 = Txt("Target1", r);
        o.Target2 = Txt("Target2", r);
        o.Target3 = Txt("Target3", r);
        o.Star1 = Ui("Star1", r);
        o.Star2 = Ui("Star2", r);
        o.Star3 = Ui("Star3", r);
        o.Lap1TimeText = Txt("LapTime", Ui("LapRow", r).transform);
        o.HighScore = Ui("NewRecord", r);
        o.FailedObject = Ui("Failed", r);
        o.LeaderboarGameObject = Ui("Leaderboard", r);
        Txt("Rank", o.LeaderboarGameObject.transform);
        Btn("Scores", o.LeaderboarGameObject.transform, o, x => x.ButtonOpenGameCenter());
        o.SendGhostButton = Btn("ShareGhost", r, pops, x => x.OpenGhostShare()).gameObject;
        o.Buttons = Ui("Buttons", r);
        o.Buttons.AddComponent<MenuPanel>();
        // The buttons after a finished run: Next, Retry and Menu, with no close action.
        Inputs(o.Buttons.transform, null, Btn("Next", o.Buttons.transform, ui, u => u.ButtonNextLevel()),
            Btn("Retry", o.Buttons.transform, ui, u => u.ButtonRestart()), Btn("Menu", o.Buttons.transform, ui, u => u.ButtonMenu()));
        o.ButtonsFailed = Ui("ButtonsFailed", r);
        o.ButtonsFailed.AddComponent<MenuPanel>();
        // The buttons after a failed run offer only Retry and Menu.
        Inputs(o.ButtonsFailed.transform, null, Btn("Retry", o.ButtonsFailed.transform, ui, u => u.ButtonRestart()),
            Btn("Menu", o.ButtonsFailed.transform, ui, u => u.ButtonMenu()));

        // Start info starts hidden, holding the info and target texts.
        ui.StartInfo = Add<StartInfo>("StartInfo", h, false);
        ui.StartInfo.InfoText = Txt("Info", ui.StartInfo.transform);
        ui.StartInfo.InfoTarget = Txt("Target", ui.StartInfo.transform);

        // Tutorial is a hidden pop-up without a Close button.
        var tut = Pop("Tutorial", h, false);
        ui.TutorialInfo = tut.gameObject.AddComponent<TutorialInfo>();
        // Child 0 is the steer-right text and child 1 the steer-left text.
        ui.TutorialInfo.TutorialChilds = new List<GameObject> { Txt("SteerRight", tut.transform, "Steer right!").gameObject, Txt("SteerLeft", tut.transform, "Steer left!").gameObject };

        ui.PracticeUi = Add<PracticeUi>("Practice", h, false);
        ui.PracticeUi.RaceName = Txt("TrackName", ui.PracticeUi.transform);
        ui.RaceUi = Add<RaceUi>("RaceHud", h, false);
        var race = ui.RaceUi;
        race.LapCounter = Txt("Lap", race.transform);
        race.Position = Txt("Position", race.transform);
        race.TotalTime = Txt("Time", race.transform);
        race.RaceOverUi = Add<RaceOverUi>("CupOver", race.transform, false);
        var cup = race.RaceOverUi;
        // Each call builds a named row holding player, place and points texts.
        Func<string, PlayerRaceDetails> row = n =>
        {
            var d = Add<PlayerRaceDetails>(n, Ui(n + "Rows", cup.transform).transform);
            d.PlayerName = Txt("Player", d.transform);
            d.Position = Txt("Place", d.transform);
            d.Points = Txt("Points", d.transform);
            return d;
        };
        cup.RaceDetail = row("RaceRow");
        cup.TotalDetail = row("TotalRow");
        cup.TotalDetailAll = row("TotalAllRow");
        cup.Buttons = Ui("Buttons", cup.transform);
        Btn("Next", cup.Buttons.transform, ui, u => u.ButtonNextLevel());
        cup.ButtonsCupOver = Ui("CupButtons", cup.transform);
        Btn("Menu", cup.ButtonsCupOver.transform, ui, u => u.ButtonMenu());

        // The stick is active in the HUD. Drag and release find it with FindObjectOfType.
        ui.Stick = Add<StringController>("Stick", h);
        ui.Stick.ReleaseCurve = Line();
        ui.Stick.bgImage = Add<Image>("StickBase", ui.Stick.transform);
        ((RectTransform)ui.Stick.bgImage.transform).sizeDelta = new Vector2(200, 200);
        ui.Stick.innerImage = Add<Image>("Knob", ui.Stick.bgImage.transform);
    }

    static void PromoScreen()
    {
        // The promo screen root carries an Image and a MenuPanel. Its animated Popup part is the
        // Content child.
        var f = Add<CrossPromoFullScreen>("PromoScreen");
        f.gameObject.AddComponent<Image>();
        f.gameObject.AddComponent<MenuPanel>().Inputs = In(null, InMenu.Yes);
        f.Content = Ui("PromoContent", f.transform);
        f.Content.AddComponent<Animator>();
        f.Content.AddComponent<Popup>();
        f.PromoImage = Add<RawImage>("PromoImage", f.Content.transform);
        var close = Btn("ClosePromo", f.Content.transform, f, x => x.Close());
        // OpenPromo is the first item and ClosePromo both the close action and the last item.
        Inputs(f, close, Btn("OpenPromo", f.Content.transform, f, x => x.OpenPromo()), close);
    }

    // ---------- tracks: a straight lap of trigger gates over one ground box ----------

    static void Track(int index)
    {
        // d holds the track's row from Tracks: name, chapter, length, targets and coins.
        var d = Tracks[index];
        var root = new GameObject(d.Name).transform;
        root.gameObject.AddComponent<SceneRoot>();
        var track = root.gameObject.AddComponent<TrackController>();
        root.gameObject.AddComponent<ContentLoader>();
        // LevelRoot sits on the root, so the editor command can call its methods on the track's
        // root object.
        root.gameObject.AddComponent<LevelRoot>().Width = 10;

        // Chapter 2 tracks (Group 1) get Snow ground. All others get Asphalt.
        var ground = Obj("Ground", root, 0, 0, 0, d.Group == 1 ? "Snow" : "Asphalt", GroundLayer);
        var box = ground.AddComponent<BoxCollider>();
        // The box is 1 high and centred at -0.5, so its top is at y 0. Its length is Length + 20,
        // reaching 10 past each end. For Length 20, the centre is at z 10 and the box spans z -10
        // to 30.
        box.center = new Vector3(0, -0.5f, d.Length / 2);
        box.size = new Vector3(12, 1, d.Length + 20);
        ground.AddComponent<GroundGizmos>();
        // The ground spans x -6 to 6, so a wall 1 wide centred at 6.5 spans 6 to 7 along the right
        // edge, as long as the track.
        var wall = Obj("Wall", root, 6.5f, 0.5f, d.Length / 2, "Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 1, d.Length);

        var circuit = Obj("Circuit", root, 0, 0, 0).AddComponent<WaypointCircuit>();
        circuit.PlayerId = 1;
        // Gates sit at z 1, the middle and the end. For Length 24 that gives 1, 12 and 24.
        float[] gates = { 1, d.Length / 2, d.Length };
        for (int i = 0; i < gates.Length; i++)
        {
            var g = Obj("Gate" + i, circuit.transform, 0, 0.2f, gates[i]);
            // Each gate is 12 wide, the same as the ground, so the car cannot pass beside it.
            Trigger(g, 12, 0.5f);
            var tt = g.AddComponent<TrackTrigger>();
            tt.Id = i;
            // Only the last gate is the goal.
            tt.IsGoal = i == gates.Length - 1;
            g.AddComponent<gizmosName>();
        }
        // The waypoint count always equals the number of gates.
        track.TrackWaypointCount = gates.Length;

        var car = Car(root, circuit);
        var follow = Obj("PathFollow", root, 0, 0, 0).AddComponent<CarPathFollow>();
        follow.Car = car;
        follow.Circuit = circuit;
        car.carPathFollow = follow;
        // The player's car AI gets the circuit but stays disabled as Car left it.
        car.GetComponent<CarAI>().Circuit = circuit;
        // The camera starts 3 up and 5 behind the start.
        var cam = Obj("Camera", root, 0, 3, -5, "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<Cam_Follow>();
        var goal = Obj("Goal", root, 0, 1, 0);
        goal.AddComponent<Animator>();
        goal.AddComponent<GoalAnimator>().Label = goal.AddComponent<TextMesh>();

        for (int i = 0; i < d.Coins; i++)
        {
            // Coins start at z 5, 5 apart. Track02's 3 coins sit at z 5, 10 and 15.
            var coin = Obj("Coin" + (i + 1), root, 0, 0.2f, 5 + i * 5);
            Trigger(coin, 2, 1);
            var mesh = Obj("CoinMesh", coin.transform, 0, 0, 0);
            mesh.AddComponent<MeshRenderer>();
            var c = coin.AddComponent<Coin>();
            c.enableTheseOnHit = new[] { Obj("Sparkle", coin.transform, 0, 0, 0) };
            c.enableTheseOnHide = new GameObject[0];
            c.hideThese = new[] { mesh };
            // The sparkle starts off. The coin mesh is the one object listed to hide.
            c.enableTheseOnHit[0].SetActive(false);
        }
        if (d.Name == "Track03")
        {
            // Track03's extras in order along z: tutorial zone at 3, boost at 6, kill zone at 12
            // and achievement zone at 16.
            Trigger(Obj("TutorialZone", root, 0, 0.2f, 3), 12, 0.5f).gameObject.AddComponent<TutorialTrigger>().TutorialId = 0;
            var boost = Obj("Boost", root, 0, 0.2f, 6, "Boost");
            Trigger(boost, 4, 1);
            var sp = boost.AddComponent<SpeedTrigger>();
            // Four entries in each array, all the same.
            sp.PlayerSpeed = new[] { 0.5f, 0.5f, 0.5f, 0.5f };
            sp.SpeedTime = new[] { 2f, 2f, 2f, 2f };
            // The kill zone is 3 wide and 6 deep at x 3.5, covering x 2 to 5 and z 9 to 15.
            Trigger(Obj("KillZone", root, 3.5f, 0.2f, 12), 3, 6).gameObject.AddComponent<KillTrigger>();
            Trigger(Obj("AchievementZone", root, 0, 0.2f, 16), 4, 1).gameObject.AddComponent<AchievementTrigger>().Id = "Achievement.HeliHopper";
        }
        if (d.Name == "Track09")
        {
            var ai = Car(root, circuit);
            ai.name = "AICar";
            // The AI car starts 1.5 to the right of the player, at the same height.
            ai.transform.position = new Vector3(1.5f, 0.195f, 0);
            ai.playerNumber = 2;
            ai.GetComponent<CarAI>().enabled = true;
            ai.GetComponent<CarAI>().Circuit = circuit;
        }
        if (d.Name == "Track01") Tools(root);
        if (d.Name == "Track04")
        {
            Obj("FaceProbe", root, 0, 2, 0).AddComponent<HighlightNearestFace>();
            // The respawn zone is 3 wide and 8 deep at x -3.5, covering x -5 to -2 and z 6 to 14.
            Trigger(Obj("RespawnZone", root, -3.5f, 0.2f, 10, "RespawnZone"), 3, 8);
        }
    }

    static BoxCollider Trigger(GameObject go, float width, float depth)
    {
        var b = go.AddComponent<BoxCollider>();
        b.isTrigger = true;
        // Triggers are 2 high and centred on the object. At y 0.2 that spans y -0.8 to 1.2.
        b.size = new Vector3(width, 2, depth);
        return b;
    }

    /// <summary>The player's car, with every part CarController reads.</summary>
    static CarController Car(Transform root, WaypointCircuit circuit)
    {
        // The car starts at y 0.195 on the car layer. Its box is 0.2 high, so its bottom sits at
        // 0.095.
        var go = Obj("Car", root, 0, 0.195f, 0, "Car", CarLayer);
        var rb = go.AddComponent<Rigidbody>();
        rb.mass = 6;
        go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.5f);
        var car = go.AddComponent<CarController>();
        // The car AI is off. Only the Track09 opponent turns it on.
        go.AddComponent<CarAI>().enabled = false;
        var t = go.transform;
        go.AddComponent<CarIngameModifier>().RootTransform = Obj("Models", t, 0, 0, 0).transform;
        // One model child per car name under Models, in CarNames order.
        foreach (var n in CarNames) Obj(n, go.GetComponent<CarIngameModifier>().RootTransform, 0, 0, 0);

        car.playerNumber = 1;
        // Both masks hit only the ground layer, which is 512.
        car.myLayerMask = car.myLayerMask2 = 1 << GroundLayer;
        car.curveRotation = Line(0.5f, 1);
        car.curveAcceleration = Line(0.5f, 1);
        car.curve_01 = Line();
        car.eulerAngleVelocity = new Vector3(0, 40, 0);
        car.t_ApplyForce = Obj("ForcePoint", t, 0, 0, 0).transform;
        string[] w = { "FL", "FR", "RL", "RR" };
        car.RayCastWheels = new GameObject[4];
        car.Wheel_X_Rotate = new GameObject[4];
        car.Wheel_Z_Rotate = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // An even i is the left side (x -0.1) and i below 2 is the front (z 0.15). For
            // example, i 2 is RL at x -0.1, z -0.15 and i 3 is RR at x 0.1, z -0.15.
            float x = i % 2 == 0 ? -0.1f : 0.1f, z = i < 2 ? 0.15f : -0.15f;
            car.RayCastWheels[i] = Obj("Ray" + w[i], t, x, -0.085f, z);
            car.Wheel_X_Rotate[i] = Obj("Wheel" + w[i], t, x, -0.09f, z);
            // Each tyre is a child of its wheel, so it follows that wheel's rotation.
            car.Wheel_Z_Rotate[i] = Obj("Tyre" + w[i], car.Wheel_X_Rotate[i].transform, 0, 0, 0);
        }
        car.audio_ = Obj("Engine", t, 0, 0, 0).AddComponent<AudioSource>();
        car.objSkid_Sound = Obj("Skid", t, 0, 0, 0).AddComponent<AudioSource>();
        car.obj_CarImpact_Sound = Obj("Impact", t, 0, 0, 0).AddComponent<AudioSource>();
        car.oilSound = Obj("OilSound", t, 0, 0, 0).AddComponent<AudioSource>();
        car.Flag = Obj("Flag", t, 0, 0.3f, 0);
        car.camTarget = Obj("CamTarget", t, 0, 0, 0);
        car.Capsule_Rear = Obj("RearCapsule", t, 0, 0, -0.15f, "Car", CarLayer);
        car.RearCollider = car.Capsule_Rear.AddComponent<CapsuleCollider>();
        car.Capsule_Front = Obj("FrontCapsule", t, 0, 0, 0.15f, "Car", CarLayer);
        car.FrontCollider = car.Capsule_Front.AddComponent<CapsuleCollider>();
        // One object serves both fields, and it has no collider component.
        car.BodyCollider = car.CarBodyCollider = Obj("BodyCollider", t, 0, 0, 0, "Car", CarLayer);
        var back = Obj("BackCollider", t, 0, 0.1f, 0, "Car", CarLayer);
        back.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.05f, 0.3f);
        // The back collider is a thin box 0.1 above the car's centre.
        car.ColliderCarOnBack = back.GetComponent<BoxCollider>();
        car.RespawnCloud = Host.CreateAsset("RespawnCloud");

        var body = car.Grp_BodyPlusBlobShadow = Obj("Body", t, 0, 0, 0);
        var b = body.transform;
        var mesh = Obj("BodyMesh", b, 0, 0, 0);
        car.CarRenderer = mesh.AddComponent<MeshRenderer>();
        car.CarPaints = new[] { new Material { name = "Red" }, new Material { name = "Blue" } };
        // The body starts with the first paint, Red.
        car.CarRenderer.material = car.CarPaints[0];
        var shadow = Obj("Shadow", b, 0, 0, 0).AddComponent<CarShadow>();
        shadow.shadowObject = Obj("ShadowQuad", shadow.transform, 0, -0.1f, 0);
        shadow.shadowObject.AddComponent<MeshRenderer>().material = new Material { name = "Shadow" };
        var drift = Obj("Drift", b, 0, 0, -0.2f);
        drift.AddComponent<ParticleSystem>();
        drift.AddComponent<CarParticles>().IsDrifingParticle = true;
        var snow = Obj("SnowDust", b, 0, 0, -0.2f);
        snow.AddComponent<ParticleSystem>();
        var sp = snow.AddComponent<CarParticles>();
        // The snow dust is marked as both a drift particle and snow, while the other drift
        // particle is not snow.
        sp.IsDrifingParticle = sp.IsSnow = true;
        var trails = Obj("Trails", b, 0, 0, 0).AddComponent<CarTrails>();
        trails.TrailPrefab = Obj("Trail", trails.transform, 0, -0.1f, -0.15f);
        trails.TrailPrefab.AddComponent<TrailRenderer>();
        // One trail colouring for each trail type, Asphalt and Snow.
        trails.Coloring = new List<CarTrails.TrailTypeColors>
        {
            new CarTrails.TrailTypeColors { Type = CarTrails.TrailType.Asphalt, TrailColor = new Gradient() },
            new CarTrails.TrailTypeColors { Type = CarTrails.TrailType.Snow, TrailColor = new Gradient() },
        };
        var hits = Obj("Hits", t, 0, 0, 0);
        hits.AddComponent<ParticleSystem>();
        car.HitParticle = hits.AddComponent<HitParticles>();
        return car;
    }

    /// <summary>Level-building tools of the editor, parked beside Track01.</summary>
    static void Tools(Transform root)
    {
        // The tools sit 30 to the side of Track01's ground, which ends at x 6.
        var tools = Obj("Tools", root, 30, 0, 0);
        var tiles = Obj("Tiles", tools.transform, 0, 0, 0);
        var cc = tiles.AddComponent<ColliderCombiner>();
        // The mask is 1024, the tile layer, which every tile below is placed on.
        cc.layerMask = 1 << TileLayer;
        cc.RowTileCount = 6;
        cc.ColTileCount = 2;
        // Each character is a tile at x = column and z = row. A dot leaves a gap and A is tagged
        // ARC. That gives 11 tiles of 12 cells, with Tile03 tagged ARC and no Tile12.
        string[] rows = { "###A##", "##.###" };
        for (int j = 0; j < rows.Length; j++)
            for (int i = 0; i < rows[j].Length; i++)
                if (rows[j][i] != '.')
                    Obj($"Tile{j}{i}", tiles.transform, i, 0, j, rows[j][i] == 'A' ? "ARC" : "Untagged", TileLayer).AddComponent<BoxCollider>();
        // The empty tile, the gizmo cube and the screen-filling quad each get their own object
        // beside the tiles.
        Obj("EmptyTile", tools.transform, 0, 0, 4).AddComponent<EmptyTile>();
        Obj("Cube", tools.transform, 0, 1, 6).AddComponent<gizmosCube>();
        Obj("PostQuad", tools.transform, 0, 0, 0).AddComponent<FillScreen>();
    }
}
