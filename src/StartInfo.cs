/*
 * Fills the pre-start info panel from the current scene's settings. Only Challenge mode writes
 * anything; other modes leave both texts untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartInfo : MonoBehaviour {
	public Text InfoText;
	public Text InfoTarget;

	public void SetInfo() {
		GameMode mode = SceneLoader.Instance.Current.Mode;
		switch (mode) {
			case GameMode.Race:
				break;

			case GameMode.TimeTrial:
				break;

			case GameMode.Practice:
				break;

			case GameMode.Challenge:
				LocalizationLoader.Instance.SetText(InfoText, "Locale.BeatTheTime");
				if (SceneLoader.Instance.Current.CollectableCount > 0) {
					string format = LocalizationLoader.Instance.GetText("Locale.BeatTheTimeCollect", true);
					// The localized format receives the collectable count as {0} and the plain
					// beat-the-time text as {1}.
					InfoText.text = string.Format(format, SceneLoader.Instance.Current.CollectableCount, InfoText.text);
				}
				float target = SceneLoader.Instance.Current.Target1;
				// A target of 0 or less shows "-".
				InfoTarget.text = string.Format("{0}", target > 0f ? Utils.FormatTime(target) : "-");
				break;
		}
	}
}
