/*
 * Stores a speed and a duration for each player, looked up by player numbers starting at 1.
 */
using UnityEngine;

public class SpeedTrigger : MonoBehaviour
{
    public float[] PlayerSpeed = new float[4];
    public float[] SpeedTime = new float[4];

    public float GetSpeed(int player)
    {
        // Player 1 reads index 0; a number outside 1 to the array length throws.
        return PlayerSpeed[player - 1];
    }

    public float GetTime(int player)
    {
        // Durations below 0.01 count as unset and return 1, so 0 yields 1.
        return SpeedTime[player - 1] < 0.01f ? 1f : SpeedTime[player - 1];
    }
}
