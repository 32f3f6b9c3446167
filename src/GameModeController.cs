using UnityEngine;

/// <summary>
/// The mode and cup being played. The mode is the one SceneLoader set for the level.
/// </summary>
public class GameModeController : MonoBehaviour
{
    public static GameModeController Instance { get; private set; }

    public Cup CurrentCup;
    public bool DevModeEnabled;

    public GameMode CurrentMode
    {
        get { return SceneLoader.Instance.Mode; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void ClearCup()
    {
        CurrentCup = null;
    }

    public bool IsLastRace()
    {
        return CurrentCup.CurrentRace >= CurrentCup.Races.Count - 1;
    }
}
