using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Says why a ghost could not be shared or read; the text is the key "Locale.Ghost" + the error.
/// </summary>
public class GhostErrorPopUp : MonoBehaviour
{
    public enum GhostError
    {
        NoInternet,
        SendFailed,
        Invalid
    }

    public Text ErrorText;

    public void ShowError(GhostError error)
    {
        LocalizationLoader.Instance.SetText(ErrorText, "Locale.Ghost" + error);
    }
}
