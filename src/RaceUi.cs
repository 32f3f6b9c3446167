/*
 * Holds references to the race text fields and race-over screen, and shows or hides the whole UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceUi : MonoBehaviour
{
    public Text LapCounter;
    public Text Position;
    public Text TotalTime;
    public RaceOverUi RaceOverUi;

    private bool _showingEnd = false;


    public void SetEnabled(bool enable)
    {
        // Deactivating also hides every child UI element under this object.
        gameObject.SetActive(enable);
    }
}
