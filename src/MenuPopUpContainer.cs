/*
 * Keeps one persistent, scene-surviving set of popup dialogs and a short info toast, and lets
 * other code open them through the static Instance. Each Open method opens its Ricimi.Popup,
 * activates the popup's MenuPanel and turns on PopUpCamera. Update is the only place that turns
 * the camera back off, once all sixteen dialogs are inactive and no toast is running. The no-ads
 * popup also shows the trial countdown and can close itself after a delay. A language change
 * rewrites the localized texts under this object.
 */
using System.Diagnostics;
using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MenuPopUpContainer : MonoBehaviour
{
    public Ricimi.Popup      LanguagePopUp;
    public Ricimi.Popup      Credits;
    public Ricimi.Popup      CarPopup;
    public Ricimi.Popup      NoAdsPopup;
    public Ricimi.Popup      TestDrivePopup;
    public Ricimi.Popup      CarIapPopup;
    public Ricimi.Popup      NoInternetPopup;
    public Ricimi.Popup      GhostLoadingPopup;
    public Ricimi.Popup      GhostErrorPopup;
    public Ricimi.Popup      GhostSharePopup;
    public Ricimi.Popup      GhostVictoryPopup;
    public Ricimi.Popup      GameEndPopup;
    public Ricimi.Popup      DevModePopup;
    public Ricimi.Popup      DevModeBeatenPopup;
    public Ricimi.Popup      PurchasePopup;
    public Ricimi.Popup      PurchaseChapterPopup;

    public Text      NoAdsText;
    public Text      NoAdsPrize;
    public Text      NoAdsTrialText;

    public Text      InfoPopUp;
    public Camera    PopUpCamera;

    public Text      AnyPurchaseWillRemoveAds;

    public static MenuPopUpContainer Instance { get; private set; }

    /// <summary>
    /// True only while the ShowInfo coroutine runs. It blocks new toasts and keeps Update from
    /// turning the camera off.
    /// </summary>
    private bool               _showing;
    /// <summary>
    /// Counts down in unscaled time while the no-ads popup is open. Once it is below zero, the
    /// trial text is refreshed on every frame, because Update never sets it back up.
    /// </summary>
    private float              _timerUpdateTimer;
    private bool               _ghostShareOpened;
    private MainController     _mainController;
    /// <summary>
    /// Pending auto-close delay for the no-ads popup, in scaled seconds. A value of zero or less
    /// means no close is pending.
    /// </summary>
    private float              _hideNoAdsTimer;

    /// <summary>
    /// Stored by OpenDevGhostPopUp so that DevGhostButton can start the chosen track later.
    /// </summary>
    private int                _trackId;
    private string             _sceneName;

    // Use this for initialization
    private void Awake ()
    {
        // The MainController found here is used later for the TV visibility check and for
        // StartTrack. The lookup runs once, so it must already exist when this Awake runs.
        _mainController = FindObjectOfType<MainController>();

        LanguagePopUp.gameObject.SetActive(false);
        Credits.gameObject.SetActive(false);

        // Every language change calls UpdateTexts, which relocalizes all child texts, including
        // those on inactive popups.
        LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;

        Instance = this;
        // The container survives scene loads, so Instance stays valid across menu and game scenes.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        var holderPos = GetComponent<RectTransform>().localPosition;
        // Moves the holder to z = -200 in local space. The anchored position of CarPopup is
        // changed separately below.
        holderPos.z   = -200f;
        GetComponent<RectTransform>().localPosition = holderPos;

        // This is hacky
        if (DeviceSettings.IsIphoneX)
        {
            // On iPhone X the canvas scaler leans toward width (0.35), and the car popup is raised
            // by 25 units. The raise happens before the x value is reset below, so it is kept.
            GetComponent<CanvasScaler>().matchWidthOrHeight = .35f;
            var carCenter            = CarPopup.GetComponent<RectTransform>().anchoredPosition;
            carCenter.y             += 25f;
            CarPopup.GetComponent<RectTransform>().anchoredPosition = carCenter;
        }

        CarPopup.gameObject.SetActive(false);

        // The car popup is hidden first, and then its anchored x is forced to 0. Its y, including
        // any iPhone X offset, is left as it is.
        holderPos      = CarPopup.GetComponent<RectTransform>().anchoredPosition;
        holderPos.x    = 0f;
        CarPopup.GetComponent<RectTransform>().anchoredPosition = holderPos;
    }

    void OnLanguageChanged(LanguageManager languagemanager)
    {
        UpdateTexts();
    }

    void UpdateTexts()
    {
        // The true argument also collects texts on inactive popups, so closed dialogs are already
        // in the new language when they open.
        Text[] texts = gameObject.GetComponentsInChildren<Text>(true);
        for(int i = 0; i < texts.Length; ++i)
        {
            // A child name that starts with "Locale." is itself the localization key passed to
            // SetText.
            if (texts[i].gameObject.name.StartsWith("Locale."))
            {
                LocalizationLoader.Instance.SetText(texts[i], texts[i].gameObject.name);
            }
        }

        TextMesh[] meshes = gameObject.GetComponentsInChildren<TextMesh>(true);
        for (int i = 0; i < meshes.Length; ++i)
        {
            if (meshes[i].gameObject.name.StartsWith("Locale."))
            {
                LocalizationLoader.Instance.SetText(meshes[i], meshes[i].gameObject.name);
            }
            else
            {
                // A TextMesh without a key gets only the current language's font, and its text
                // stays unchanged.
                LocalizationLoader.Instance.SetTextFont(meshes[i]);
            }
        }
    }

    void Update()
    {
        // The camera is switched off here but never switched on. Any new popup must be added to
        // this list, and its opener must set PopUpCamera.enabled, or the camera could be turned
        // off under the popup or never come on.
        if (!LanguagePopUp.gameObject.activeSelf && 
            !Credits.gameObject.activeSelf &&
            !CarPopup.gameObject.activeSelf && 
            !NoAdsPopup.gameObject.activeSelf && 
            !TestDrivePopup.gameObject.activeSelf && 
            !CarIapPopup.gameObject.activeSelf && 
            !NoInternetPopup.gameObject.activeSelf && 
            !GhostLoadingPopup.gameObject.activeSelf && 
            !GhostErrorPopup.gameObject.activeSelf && 
            !GhostSharePopup.gameObject.activeSelf && 
            !GhostVictoryPopup.gameObject.activeSelf && 
            !GameEndPopup.gameObject.activeSelf &&
            !DevModePopup.gameObject.activeSelf && 
            !DevModeBeatenPopup.gameObject.activeSelf && 
            !PurchasePopup.gameObject.activeSelf && 
            !PurchaseChapterPopup.gameObject.activeSelf && 
            !_showing)
        {
            PopUpCamera.enabled = false;
        }

        if (NoAdsPopup.gameObject.activeSelf)
        {
            _timerUpdateTimer -= Time.unscaledDeltaTime;
            if (_timerUpdateTimer < 0f)
            {
                // The trial label's parent is shown only while the trial timer is positive. The
                // SetActive calls run only when the state actually changes.
                var trialTimer = CarModifier.Instance.GetTrialTimer();
                if (trialTimer > 0f)
                {
                    NoAdsTrialText.text = Utils.FormatMinutesLeft(trialTimer);
                    if (!NoAdsTrialText.transform.parent.gameObject.activeSelf)
                    {
                        NoAdsTrialText.transform.parent.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (NoAdsTrialText.transform.parent.gameObject.activeSelf)
                    {
                        NoAdsTrialText.transform.parent.gameObject.SetActive(false);
                    }
                }
            }

            if (DeviceSettings.RunningOnTV)
            {
                // On TV, the price block (two levels above NoAdsPrize) is visible only while the
                // main menu controller is active.
                NoAdsPrize.transform.parent.parent.gameObject.SetActive(_mainController.gameObject.activeSelf);
            }
        }

        if (_hideNoAdsTimer > 0f)
        {
            // This uses scaled delta, unlike the trial refresh. A paused game (timeScale 0)
            // therefore never reaches the auto-close.
            _hideNoAdsTimer -= Time.deltaTime;
            if (_hideNoAdsTimer <= 0f)
            {
                NoAdsPopup.Close();
            }
        }
    }

    /// <summary>
    /// Deactivating the object stops a running ShowInfo coroutine. Without this reset, _showing
    /// would stay true and block every later toast.
    /// </summary>
    private void OnDisable()
    {
        _showing = false;
        InfoPopUp.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// This only arms a close 1.75 s later and forces an immediate trial refresh. It does not open
    /// the popup itself. It does nothing once any purchase is recorded.
    /// </summary>
    public void ShowNoAdsFast()
    {
        if (SaveGame.Instance.IAPDone > 0)
        {
            return;
        }

        _hideNoAdsTimer = 1.75f;
        _timerUpdateTimer = -1f;
    }

    public void ShowNoAds()
    {
        // Skipped if any purchase has been made, or if Resets is still 0.
        if (SaveGame.Instance.IAPDone > 0 || SaveGame.Instance.Resets == 0)
        {
            return;
        }

        UpdateTryCounter();

        // Cancels any auto-close armed by ShowNoAdsFast, so the popup stays up until closed.
        _hideNoAdsTimer = -1f;

        if (UnityIAPManager.Instance != null)
        {
            NoAdsPrize.text = UnityIAPManager.Instance.GetNoAdsPrize();
        }

        if (DeviceSettings.RunningOnTV)
        {
            NoAdsPrize.transform.parent.parent.gameObject.SetActive(_mainController.gameObject.activeSelf);
        }

        NoAdsPopup.Open();

        // If the popup's animator is still in its Close state, Open is replayed from normalized
        // time 0 so the popup does not stay hidden.
        var popupAnim = NoAdsPopup.GetComponent<Animator>();
        if (popupAnim.GetCurrentAnimatorStateInfo(0).IsName("Close"))
        {
            popupAnim.Play("Open", -1, 0);
        }


        PopUpCamera.enabled = true;
    }

    public void UpdateTryCounter()
    {
      // The saved "ISShownCount" is used when present. Otherwise the two remote values are added;
      // for example, 3 and 2 show 5.
      var counter = GameDataController.Exists("ISShownCount") ? 
          GameDataController.Load<int>("ISShownCount") : 
          (RemoteSettingLoader.AdCounter+RemoteSettingLoader.AdCounterIncreaseAtStart);

      NoAdsText.text = string.Format(LocalizationLoader.Instance.GetText("Locale.AdInXTries", true), 
                                     counter);
    }

    public void CloseCarPopUp()
    {
        // The early return keeps PopPanel from being called when the car popup is not showing.
        if (!CarPopup.gameObject.activeSelf)
        {
            return;
        }

        AudioController.Instance.Play(AudioTag.AudioTagEffect.PopUp);
        CarPopup.Close();

        CustomInputController.Instance.PopPanel();
    }

    public void GameEndPopUpOpen()
    {
        // The "GEND" flag is saved only once, on the first call off TV. On TV it is never saved,
        // so every call reaches the same point.
        if (GameDataController.Exists("GEND"))
        {
            return;
        }

        // On TV allow IA every time
        if (DeviceSettings.RunningOnTV)
        {
            return;
        }

        GameDataController.Save<bool>(true, "GEND");
    }

    public void ShowNoInternet()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Failed);
        NoInternetPopup.Open();
        NoInternetPopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Warning);
        }
    }

    public void OpenCarPopUp()
    {
        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Heavy);
        }

        CarPopup.Open();
        CarPopup.GetComponent<MenuPanel>().Activate();

        PopUpCamera.enabled = true;

        _hideNoAdsTimer = -1f;
        NoAdsPopup.Close();
    }

    public void ShowInfoPopUp(string info)
    {
        // A second toast is dropped, not queued, while one is showing. The text passed in is used
        // as a localization key.
        if (_showing)
        {
            return;
        }

        LocalizationLoader.Instance.SetText(InfoPopUp, info);

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Warning);
        }

        StartCoroutine(ShowInfo());
    }

    public void ShowGhostVictory(float timeDiff)
    {
        // The time difference is shown with two decimals; for example, 1.236 is shown as "1.24".
        GhostVictoryPopup.GetComponent<GhostBeatedPopUp>().TimeDiffText.text = string.Format("{0:0.00}", timeDiff);
        GhostVictoryPopup.Open();
        GhostVictoryPopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;
    }

    IEnumerator ShowInfo()
    {
        _showing = true;
        PopUpCamera.enabled = true;
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star1);

        InfoPopUp.transform.parent.gameObject.SetActive(true);
        // The 2 s hold and 0.3 s fade count each frame's unscaled delta, so the toast also ends
        // while the game is paused.
        float timer = 0f;
        while (timer <= 2f)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        var popupAnim = InfoPopUp.transform.parent.GetComponent<Animator>();
        // Close is played only if the animator is in Open; otherwise the object is simply
        // deactivated after the 0.3 s wait.
        if (popupAnim.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            popupAnim.Play("Close");
        }

        timer = 0f;
        while (timer <= .3f)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        _showing = false;
        InfoPopUp.transform.parent.gameObject.SetActive(false);
        // When the toast ends, Update turns the camera off once no dialog is open.
    }

    public void OpenCredits()
    {
        Credits.Open();
        Credits.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Success);
        }
    }

    public void OpenGhostError(GhostErrorPopUp.GhostError error)
    {
        // The error content is set before the popup opens, so it opens already showing the given
        // error.
        GhostErrorPopup.GetComponent<GhostErrorPopUp>().ShowError(error);
        GhostErrorPopup.Open();
        GhostErrorPopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
        }
    }

    public void OpenGhostShare()
    {
        GhostSharePopup.Open();
        GhostSharePopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;
    }

    public void OpenGhostLoading()
    {
        GhostLoadingPopup.Open();
        GhostLoadingPopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;
    }

    public void ButtonSendGhost()
    {
        CustomAnalytics.Instance.CustomEvent(CustomAnalytics.ChallengeDone);
        // UIController may be null, for example outside the game scene. In that case only the
        // analytics event and the close run.
        if (UIController.Instance != null)
        {
            UIController.Instance.ButtonSendGhost();
        }

        GhostSharePopup.Close();
    }

    public void OpenLanguagePopUp()
    {
        LanguagePopUp.Open();
        LanguagePopUp.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void ButtonNoAds()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star3);
        UnityIAPManager.Instance.BuyNoAds();

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void OpenCarIapPopUp(int carId)
    {
        // Unlike the other openers, this calls neither Popup.Open nor MenuPanel.Activate here. It
        // hands carId to CarIapUi and then enables the camera.
        CarIapPopup.GetComponent<CarIapUi>().OpenPopUp(carId);
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void OpenTestDrivePopUp(int carId)
    {
        TestDrivePopup.GetComponent<CarTrialUi>().OpenPopUp(carId);
        TestDrivePopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void OpenPurchasePopUp()
    {
        PurchasePopup.Open();
        PurchasePopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void OpenPurchaseChapterPopUp()
    {
        PurchaseChapterPopup.Open();
        PurchaseChapterPopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;
    }

    public void OpenDevGhostPopUp(int trackId, string sceneName)
    {
        // Test drive or car iap should have precedence
        if (CarIapPopup.gameObject.activeSelf || TestDrivePopup.gameObject.activeSelf)
        {
            return;
        }

        _trackId   = trackId;
        _sceneName = sceneName;

        DevModePopup.Open();
        DevModePopup.GetComponent<MenuPanel>().Activate();
        PopUpCamera.enabled = true;

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
    }

    public void DevGhostButton(bool enable)
    {
        // Disabling only clears the mode flag. Ghost data is loaded only when the mode is enabled.
        GameModeController.Instance.DevModeEnabled = enable;
        if (enable)
        {
            // The ghost is read from Resources at "DevGhost/" plus the stored scene name; for
            // example, scene "Track1" gives "DevGhost/Track1". Its bytes are decoded as UTF-8
            // text.
            var devGhost = Resources.Load<TextAsset>(string.Format("DevGhost/{0}", _sceneName));
            GhostNetwork.Instance.ReadGhostData(System.Text.Encoding.UTF8.GetString(devGhost.bytes));
        }
        DevModePopup.Close();

        CustomInputController.Instance.PopPanel();

        // If we are coming from the game restart and play
        if (UIController.Instance != null)
        {
            // In game, choosing disable leaves the current run as it is. Only enable restarts the
            // run and reapplies the ghost.
            if (enable)
            {
                UIController.Instance.ButtonRestart();
                // Restart might not do anything depending on the timings
				Ghost ghost = FindObjectOfType<Ghost>();
				if (ghost != null)
					ghost.SetGhostData();
            }
        }
        // Else load the track directly
        else
        {
            // From the menu, the track stored by OpenDevGhostPopUp is started whether dev mode was
            // enabled or not.
            _mainController.StartTrack(_trackId);
        }
    }

    public void DevGhostBeatenPopUpOpen()
    {
        // The ghost is cleared and dev mode is turned off before the beaten flag is set and saved
        // on the current scene storage, so the result is stored before the popup appears.
        GhostNetwork.Instance.ClearGhost();
        GameModeController.Instance.DevModeEnabled = false;

        PopUpCamera.enabled = true;

        SceneLoader.Instance.Current.Storage.DevBeaten = true;
        SceneLoader.Instance.SaveCurrentStorage();

        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star1);
        DevModeBeatenPopup.Open();
        DevModeBeatenPopup.GetComponent<MenuPanel>().Activate();

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Heavy);
        }
    }
}
