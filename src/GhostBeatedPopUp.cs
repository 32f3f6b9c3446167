using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ghost-victory pop-up; MenuPopUpContainer.ShowGhostVictory fills the time difference.
/// </summary>
public class GhostBeatedPopUp : MonoBehaviour
{
    public Text TimeDiffText;
}
