using UnityEngine;

/// <summary>
/// The Challenge HUD. Counts the level's collectables: the last one ends the race, since a collect
/// level never finishes a lap.
/// </summary>
public class ChallengeUi : MonoBehaviour
{
    public ChallengeOverUi RaceOverUi;

    private int _collected;

    public void CollectModeAdd()
    {
        _collected++;
        if (_collected >= SceneLoader.Instance.Current.CollectableCount)
        {
            TrackController.Instance.EndRace();
        }
    }

    public void ResetCollected()
    {
        _collected = 0;
    }
}
