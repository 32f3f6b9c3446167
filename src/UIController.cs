using System.Collections;
using Ricimi;
using UnityEngine;

/// <summary>
/// The in-game HUD in the menu scene. Main.StartLevel shows it, which starts the level; leaving the
/// level hides it. Instance is null outside a level.
/// </summary>
public class UIController : ControllerBase
{
    private const float CountDownTime = 3f;

    public static UIController Instance { get; private set; }

    public PauseUi PausePopUp;
    public ChallengeUi ChallengeUi;
    public StartInfo StartInfo;
    public TutorialInfo TutorialInfo;
    public PracticeUi PracticeUi;
    public RaceUi RaceUi;
    public StringController Stick;
    public GameObject RestartHint;

    public bool CountDownRunning { get; private set; }
    public bool LevelStarted { get; private set; }
    public bool Rewind { get; set; }

    private CarController _car;
    private bool _raceOver;
    private bool _restarting;
    private Vector3 _stick;

    private void OnEnable()
    {
        Instance = this;
        LevelStarted = true;
        Rewind = _restarting = false;
        _car = System.Array.Find(TrackController.Instance.Root.GetComponentsInChildren<CarController>(), c => c.playerNumber == 1);
        GameMode mode = GameModeController.Instance.CurrentMode;
        PracticeUi.SetEnabled(mode == GameMode.Practice);
        RaceUi.SetEnabled(mode == GameMode.Race || mode == GameMode.Racing);
        PausePopUp.gameObject.SetActive(false);
        BeginRace();
    }

    private void OnDisable()
    {
        Instance = null;
        LevelStarted = false;
        // A ghost raced on this level is not raced on the next one.
        GhostNetwork.Instance.ClearGhost();
        GameModeController.Instance.DevModeEnabled = false;
        // A prompt still open goes with its level.
        for (int i = 0; i < TutorialInfo.TutorialChilds.Count; i++)
        {
            TutorialInfo.HideTutorial(i);
        }
        // The level being left stops at once; its root is destroyed at the end of the frame.
        if (TrackController.Instance != null) TrackController.Instance.Root.gameObject.SetActive(false);
    }

    private void Update()
    {
        bool raceOver = TrackController.Instance.RaceOver;
        if (raceOver && !_raceOver)
        {
            if (RaceUi.gameObject.activeSelf)
            {
                RaceUi.RaceOverUi.ShowNow();
            }
            else
            {
                ChallengeUi.RaceOverUi.ShowNow();
            }
            // After enough starts since the last test drive, a random locked car is offered for one.
            int carId = SaveGame.Instance.AdResets >= RemoteSettingLoader.AdCounter ? CarModifier.Instance.GetRandomLockedCarId() : -1;
            if (carId > -1)
            {
                MenuPopUpContainer.Instance.OpenTestDrivePopUp(carId);
            }
        }
        _raceOver = raceOver;

        // A trial car whose time ran out during the level is offered for purchase.
        if (CarModifier.Instance.ShowPopUpForCarId > -1)
        {
            MenuPopUpContainer.Instance.OpenCarIapPopUp(CarModifier.Instance.ShowPopUpForCarId);
            Time.timeScale = 0f;
        }

        // The on-screen stick steers with x and brakes when pulled down; it takes over only while it moves.
        // Held to a side, it closes that side's steering prompt, as the keys do.
        Vector3 stick = Stick.InputVector();
        if (stick.x >= 0.4f) TutorialInfo.HideTutorial(0);
        else if (stick.x <= -0.4f) TutorialInfo.HideTutorial(1);
        if (stick != _stick)
        {
            _stick = stick;
            _car.Btn_LeftDeactivate();
            _car.Btn_RightDeactivate();
            _car.Btn_BreakDeactivate();
            if (stick.x >= 0.4f) _car.Btn_RightActivate();
            else if (stick.x <= -0.4f) _car.Btn_LeftActivate();
            if (stick.z <= -0.4f) _car.Btn_BreakActivate();
        }
    }

    private void BeginRace()
    {
        ChallengeUi.ResetCollected();
        ChallengeUi.RaceOverUi.gameObject.SetActive(false);
        RestartHint.SetActive(false);
        StopAllCoroutines();
        CountDownRunning = false;
        StartCoroutine(CountDown());
    }

    /// <summary>
    /// Waits for the car to be back at the start, then shows the start info for the countdown.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (Rewind)
        {
            yield return null;
        }

        CountDownRunning = true;
        StartInfo.gameObject.SetActive(true);
        StartInfo.SetInfo();
        for (float t = 0f; t < CountDownTime; t += Time.deltaTime)
        {
            yield return null;
        }
        StartInfo.gameObject.SetActive(false);
        CountDownRunning = false;
    }

    /// <summary>
    /// Restarts the race, after an interstitial when one is due: the race waits while it shows and its
    /// closed handler restarts and resumes.
    /// </summary>
    public void ButtonRestart()
    {
        if (_restarting)
        {
            return;
        }

        _restarting = true;
        Time.timeScale = 0f;
        if (!UnityAdsIntegration.Instance.ShowInterstitial())
        {
            RestartAndCountdown();
            Resume();
        }
    }

    public void RestartAndCountdown()
    {
        _restarting = false;
        Rewind = true;
        TrackController.Instance.RestartChallenge();
        foreach (ResetObject resetObject in TrackController.Instance.Root.GetComponentsInChildren<ResetObject>(true))
        {
            resetObject.Reset();
        }
        ChallengeUi.RaceOverUi.DisableEndRoutine();
        BeginRace();
    }

    public void ClearRestarttingOnNoInterenetPopUp()
    {
        _restarting = false;
    }

    public void ButtonPause()
    {
        PausePopUp.gameObject.SetActive(true);
        Time.timeScale = 0f;
    }

    public void Resume()
    {
        PausePopUp.gameObject.SetActive(false);
        // An open prompt keeps its slow time.
        Time.timeScale = TutorialInfo.gameObject.activeSelf && TutorialInfo.TutorialChilds.Exists(c => c.activeSelf) ? 0.1f : 1f;
    }

    /// <summary>
    /// Sends the car back (to the start in Challenge, else to the nearest path point); pressed is true
    /// for the rewind button, false after a respawn. Once the race is over it does nothing.
    /// </summary>
    public void RewindButton(bool pressed)
    {
        if (TrackController.Instance.RaceOver)
        {
            return;
        }
        if (pressed)
        {
            AudioController.Instance.Play(AudioTag.AudioTagEffect.Rewind);
        }
        Rewind = true;
    }

    public void RestartReminder()
    {
        RestartHint.SetActive(true);
    }

    /// <summary>
    /// Opens the prompt and slows time; TutorialInfo.HideTutorial puts it back.
    /// </summary>
    public void ShowTutorial(int id)
    {
        TutorialInfo.ShowTutorial(id);
        TutorialInfo.GetComponent<Popup>().Open();
        Time.timeScale = 0.1f;
    }

    /// <summary>
    /// Shares this track's ghost (the record lap Ghost keeps for it) through GhostNetwork.
    /// </summary>
    public void ButtonSendGhost()
    {
        GhostNetwork.Instance.SendGhost(SceneLoader.Instance.Current.SceneName,
            GameDataController.Exists(Ghost.Key) ? GameDataController.Load<string>(Ghost.Key) : null);
    }

    /// <summary>
    /// The next track of the group; after the group's last track, the menu. Behind a closed star gate
    /// (on this track) it is refused as the track list refuses it: back to the list, with its info.
    /// </summary>
    public void ButtonNextLevel()
    {
        SceneDetails current = SceneLoader.Instance.Current;
        SceneDetails next = SceneLoader.Instance.GetNextLevel(current.SceneName, current.Group);
        if (next == null)
        {
            ButtonMenu();
            return;
        }
        int index = SceneLoader.Instance.GetGroupScenes(current.Group).IndexOf(current), gate = (index + 1) / 3 - 1;
        if ((index + 1) % 3 == 0 && SceneLoader.Instance.Gates.Count > gate
            && SceneLoader.Instance.Gates[gate].StarCount > SceneLoader.Instance.CalculateStarCount())
        {
            ButtonMenu();
            MenuPopUpContainer.Instance.ShowInfoPopUp("Locale.InfoMoreStars");
            return;
        }

        Time.timeScale = 1f;
        SceneLoader.Instance.LoadLevel(next.SceneName);
        // Hidden so that Main.StartLevel shows it again, which starts the next level.
        Main.Instance.HideMenu(MenuType.Ingame);
    }

    public void ButtonMenu()
    {
        Time.timeScale = 1f;
        SceneLoader.Instance.RemoveCurrentLevel();
        Main.Instance.ShowMenu(MenuType.Main);
    }
}
