/*
 * Tracks lap progress and lap time on the current track and finishes races. TrackTrigger
 * checkpoints report to ApproveTrigger: index 0 restarts the lap timer, and the last index
 * completes a lap, which either ends the race in Challenge mode or advances the lap count.
 * Completing a lap also re-enables every trigger, since each trigger disables itself when passed.
 * Update adds time only while the track is running and no countdown or rewind is active. EndRace
 * rounds the time, records best-lap and no-hit results into the current level's storage through
 * SceneLoader, and stops the car.
 */
using UnityEngine;
using UnityStandardAssets.Utility;
using Random = UnityEngine.Random;
using TapticPlugin;

public class TrackController : MonoBehaviour
{
    /// <summary>
    /// Transform of the scene's SceneRoot object
    /// </summary>
    [HideInInspector]
    public Transform Root;
    public static TrackController Instance { get; private set; }
    public int CurrentWaypoint;
    public int CurrentLap;
    public int RaceLaps = 3;
    public float LapTime;
    public float BestTime;
    public bool RaceOver { get; set; }
    public int TrackWaypointCount;

    private WaypointCircuit _circuit;
    private bool _trackRunning;
    private CarController _car;

    GoalAnimator _goalAnimator;

    private void Awake()
    {
        Instance = this;
        Root = FindObjectOfType<SceneRoot>().transform;
        _circuit = GetComponentInChildren<WaypointCircuit>();
        _goalAnimator = FindObjectOfType<GoalAnimator>();
        _car = FindObjectOfType<CarController>();
    }

    private void Update()
    {
        if (!_trackRunning || RaceOver || UIController.Instance.CountDownRunning || UIController.Instance.Rewind)
        {
            return;
        }

        // Uses scaled time, unlike SceneLoader's loading delay.
        LapTime += Time.deltaTime;
    }

    public void EndRace()
    {
        // Truncates to hundredths before the best-lap check, so 12.3456 becomes 12.34 and that
        // value is stored.
        LapTime = (int)(LapTime * 100f) / 100f;
        RaceOver = true;
        CheckBestLap();
        ShowGoalText(99);

        _trackRunning = false;
        // The no-hit reward is given at most once per level: the flag is saved with the storage,
        // so NoHits grows only on the first clean finish.
        if (!_car.GotHit && SceneLoader.Instance.Current != null && SceneLoader.Instance.Current.Storage != null && !SceneLoader.Instance.Current.Storage.NoHit)
        {
            SaveGame.Instance.NoHits++;
            SceneLoader.Instance.Current.Storage.NoHit = true;
            SceneLoader.Instance.SaveCurrentStorage();
        }

        _car.raceIsFinished = true;
        _car.Btn_LeftDeactivate();
        _car.Btn_RightDeactivate();
    }

    public void RestartChallenge()
    {
        RaceOver = false;
        _trackRunning = false;

        _car.raceIsFinished = false;
        LapTime = 0f;
    }

    void ShowGoalText(int type)
    {
        if ( _goalAnimator == null )
        {
            return;
        }

        // Type 0 marks the start, 99 the finish, and any other value shows as a lap number.
        if (type == 0 )
        {
        _goalAnimator.transform.position = _car.transform.position;
            _goalAnimator.ShowAnimation("Locale.Start");
        }
        else if (type == 99 )
        {
            _goalAnimator.transform.position = _car.transform.position;
            if (GhostNetwork.Instance != null && GhostNetwork.Instance.GhostTime > 0f)
            {
                // Shows this lap's difference from the ghost time, which is negative when the lap
                // was faster.
                _goalAnimator.ShowAnimationWithTime(LapTime - GhostNetwork.Instance.GhostTime);
            }
            else
            {
                _goalAnimator.ShowAnimation("Locale.Finish");
            }

            if (SettingsController.Instance.Haptics)
            {
                TapticManager.Impact(ImpactFeedback.Light);
            }
        }
        else
        {
            _goalAnimator.ShowAnimation(string.Format("LAP {0}", type));
        }
    }

    /// <summary>
    /// Track calls this method for each trigger
    /// </summary>
    /// <param name="index">0 for finish line other runs to 'TrackWaypointCount' sequentially</param>
    /// <param name="isGoal">Finish line</param>
    /// <returns></returns>
    public bool ApproveTrigger(int index, bool isGoal)
    {
        CurrentWaypoint = index;
        // Every pass over index 0 restarts timing and counts as a reset.
        if (index == 0)
        {
            ShowGoalText(0);
            SaveGame.Instance.Resets++;
            SaveGame.Instance.AdResets++;
            LapTime = 0f;
            _trackRunning = true;
        }

        // Levels with collectables return here, before the lap check, so ApproveTrigger completes
        // no laps on them.
        if ( SceneLoader.Instance != null && SceneLoader.Instance.Current != null && SceneLoader.Instance.Current.CollectableCount > 0 )
        {
            // levels with collectables will have a goal before picking the all collectables
            return false;
        }


        // last trigger, thus passed the goal)
        if (index == TrackWaypointCount - 1)
        {
            CurrentWaypoint = 0;
            // we re-enable all the triggers for the next lap
            EnableTriggers();

            if (GameModeController.Instance.CurrentMode == GameMode.Challenge)
            {
                EndRace();
                return false;
            }
            CurrentLap++;

            // With RaceLaps 3, going from lap 0 to lap 1 shows "LAP 2". Once CurrentLap reaches 3,
            // no text is shown, and outside Challenge mode this method does not call EndRace.
            if (CurrentLap < RaceLaps)
            {
                ShowGoalText(CurrentLap + 1);
            }

            return false;
            
        }
        return true;
    }

    /// <summary>
    /// Checks to see if best lap is made
    /// </summary>
    void CheckBestLap()
    {
        // A BestTime near zero counts as unset, so the first finish always becomes the best.
        if (System.Math.Abs(BestTime) < 0.1f || LapTime < BestTime)
        {
            BestTime = LapTime;
            if (SceneLoader.Instance.Current != null && SceneLoader.Instance.Current.Storage != null)
            {
                SceneLoader.Instance.Current.Storage.BestTime = BestTime;
                if (FindObjectOfType<Ghost>() != null)
                {
                    FindObjectOfType<Ghost>().NewRecord();
                }
                    
            }
        }
    }


    /// <summary>
    /// Enables all triggers that is attached to the track circuit
    /// </summary>
    public void EnableTriggers()
    {
        var triggers = _circuit.GetComponentsInChildren<TrackTrigger>();
        foreach (TrackTrigger trigger in triggers)
        {
            // Every TrackTrigger under the circuit needs a BoxCollider.
            trigger.GetComponent<BoxCollider>().enabled = true;
        }
    }
}
