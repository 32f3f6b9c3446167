/*
 * Holds three UI text references for a player's name, position and points.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRaceDetails : MonoBehaviour
{
    public Text PlayerName;
    public Text Position;
    public Text Points;
}
