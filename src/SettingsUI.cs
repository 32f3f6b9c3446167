/*
 * Drives the settings screen. It hides some entries on start, mirrors SettingsController values
 * into the labels and ticks each time the screen is enabled, and writes changes straight back to
 * SettingsController as buttons are pressed. Volumes are shown as a row of "I" characters, one per
 * step, and cycle from 0 to 5. Most handlers play a button sound and, when haptics are on, a
 * taptic impact. Settings are saved when the screen is disabled and after a language change.
 */
using System.Collections.Generic;
using SA.Common.Models;
using TapticPlugin;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SA.Common.Pattern;
using SA.Android.SavedGames;

public class SettingsUI : MonoBehaviour {
	public Text CloudHeaderText;
	public Text MusicValue;
	public Text EffectsValue;
	public GameObject CloudTick;
	public GameObject HapticsTick;
	public GameObject GhostTick;


	public GameObject GoogleSavedGamesButton;
	public GameObject RestorePurchases;
	public GameObject Socials;

	SmartLocalization.LanguageManager _languageManager;

	void Start() {
		_languageManager = SmartLocalization.LanguageManager.Instance;
		// GetComponentsInChildren returns this transform and its active descendants only, so
		// children that are already inactive are neither logged nor hidden here. A child named
		// Title, Text or text must carry a Text component for its log line.
		var children = GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++) {
			Debug.Log("设置界面=="+children[i].name+"=i="+i);
			if (children[i].name.Equals("Title")) {
				Debug.Log(children[i].GetComponent<Text>().text);
			}
			if (children[i].name.Equals("Text")) {
				Debug.Log(children[i].GetComponent<Text>().text);
			}
			if (children[i].name.Equals("text")) {
				Debug.Log(children[i].GetComponent<Text>().text);
			}
			if (children[i].name.Equals("Face")) {
				children[i].gameObject.SetActive(false);
			}
			if (children[i].name.Equals("Twitter")) {
				children[i].gameObject.SetActive(false);
			}
			if (children[i].name.Equals("Connect")) {
				children[i].gameObject.SetActive(false);
			}
			if (children[i].name.Equals("Credits")) {
				children[i].gameObject.SetActive(false);
			}
			if (children[i].name.Equals("Locale.Follow")) {
				children[i].gameObject.SetActive(false);
			}
		}
		// On the first activation Unity calls OnEnable before Start, so on that first show these
		// hides override what OnEnable set.
		GoogleSavedGamesButton.transform.parent.gameObject.SetActive(false);
		CloudTick.SetActive(false);
		CloudHeaderText.gameObject.SetActive(false);

	}

	void OnApplicationPause(bool pauseStatus) {
	}

	void OnEnable() {
		// Returns early if the controller singleton does not exist yet, leaving the labels as they
		// were.
		if (SettingsController.Instance == null ) {
			return;
		}

		if (GoogleSavedGamesButton != null) {
			// On TV the saved-games button's whole parent row is hidden instead.
			if (!DeviceSettings.RunningOnTV) {GoogleSavedGamesButton.SetActive(true);}
			else { GoogleSavedGamesButton.transform.parent.gameObject.SetActive(false);}
		}

		var tempMusicValue = string.Empty;
		// A volume of 3 shows as "III"; 0 shows an empty label.
		for (int i = 0; i < SettingsController.Instance.MusicVolume; i++) {
			tempMusicValue += "I";
		}
		MusicValue.text = tempMusicValue;

		var tempEffectsValue = string.Empty;
		for (int i = 0; i < SettingsController.Instance.EffectsVolume; i++) {
			tempEffectsValue += "I";
		}
		EffectsValue.text = tempEffectsValue;

		if (HapticsTick != null) {
			// The haptics row is visible only on devices TapticManager reports as supported.
			if (TapticManager.IsSupport()) {
				HapticsTick.transform.parent.gameObject.SetActive(true);
				HapticsTick.SetActive(SettingsController.Instance.Haptics);
			} else {
				HapticsTick.transform.parent.gameObject.SetActive(false);
			}
		}

		if (CloudTick != null) {
			CloudHeaderText.text = LocalizationLoader.Instance.GetText("Locale.SavedGames", true);

			CloudTick.SetActive(false);
			// Socials are shown everywhere except on TV.
			Socials.SetActive(!DeviceSettings.RunningOnTV);
			RestorePurchases.SetActive(false);
		}

		if (GhostTick != null) {
			GhostTick.SetActive(SettingsController.Instance.Ghost);
		}


		RestorePurchases.SetActive(false);
	}

	/// <summary>
	/// Leaving the screen persists whatever the buttons changed.
	/// </summary>
	void OnDisable() {
		if ( SettingsController.Instance != null) {
			SettingsController.Instance.SaveSettings();
		}
	}

	public void ButtonCredits() {
		MenuPopUpContainer.Instance.OpenCredits();
	}

	/// <summary>
	/// Each press raises the music volume one step, wrapping from 5 back to 0 (5 becomes 6, then
	/// 0), then refreshes the label and applies the value to AudioController.
	/// </summary>
	public void SetMusicValue() {
		SettingsController.Instance.MusicVolume += 1;
		if (SettingsController.Instance.MusicVolume > 5) {
			SettingsController.Instance.MusicVolume = 0;
		}
		var tempMusicValue = string.Empty;
		for (int i = 0; i < SettingsController.Instance.MusicVolume; i++) {
			tempMusicValue += "I";
		}
		MusicValue.text = tempMusicValue;
		AudioController.Instance.SetMusicVolume(SettingsController.Instance.MusicVolume);

		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);
		if (SettingsController.Instance.Haptics) { TapticManager.Impact(ImpactFeedback.Medium);}
	}

	public void SetEffectsValue() {
		SettingsController.Instance.EffectsVolume += 1;
		if (SettingsController.Instance.EffectsVolume > 5) {
			SettingsController.Instance.EffectsVolume = 0;
		}
		var tempEffectsValue = string.Empty;
		for (int i = 0; i < SettingsController.Instance.EffectsVolume; i++) {
			tempEffectsValue += "I";
		}
		EffectsValue.text = tempEffectsValue;
		AudioController.Instance.SetSFXVolume(SettingsController.Instance.EffectsVolume);
		// The effects click is skipped at volume 0, after the new volume has already been applied.
		if (SettingsController.Instance.EffectsVolume > 0) {
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Button);
		}

		if (SettingsController.Instance.Haptics) { TapticManager.Impact(ImpactFeedback.Medium);}
	}

	public void LanguageButton() {
		MenuPopUpContainer.Instance.OpenLanguagePopUp();
	}

	public void SetNewLanguage(int locale) {
		List<SmartLocalization.SmartCultureInfo> sc = _languageManager.GetSupportedLanguages();
		// An index beyond the supported-language list is ignored; a valid index is stored in
		// SettingsController.Locale and saved at once.
		if (locale > sc.Count - 1) {return;}
		SettingsController.Instance.Locale = locale;
		_languageManager.ChangeLanguage(sc[locale]);
		SettingsController.Instance.SaveSettings();
		if (SettingsController.Instance.Haptics) { TapticManager.Impact(ImpactFeedback.Medium);}
	}

	public void SetICloud() {
		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);
		OpenSavedGames();
	}

	public void SetGhost() {
		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);
		// Flips Ghost and its tick together so the tick matches the stored value.
		bool on = SettingsController.Instance.Ghost;
		GhostTick.SetActive(!on);
		SettingsController.Instance.Ghost = !on;
		if (SettingsController.Instance.Haptics) { TapticManager.Impact(ImpactFeedback.Medium);}
	}

	public void SetHaptics() {
		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);
		bool isOn = SettingsController.Instance.Haptics;
		HapticsTick.SetActive(!isOn);
		SettingsController.Instance.Haptics = !isOn;
		// The impact fires only when haptics were just switched on, because it is checked against
		// the old value.
		if (!isOn) { TapticManager.Impact(ImpactFeedback.Medium);}
	}

	public void OpenSavedGames() {
		// Opens the saved-games UI through the Google Play saved-games manager singleton.
		Singleton<GooglePlaySavedGamesManager>.Instance.ShowSavedGamesUI ("Saved Games", 1, true, true);
	}

	public void RestorePurhcases() {
	}

	public void TwitterButton() {
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Coin);
		if (SettingsController.Instance.Haptics) { TapticManager.Notification(NotificationFeedback.Success);}
		OpenURL(false);
	}

	public void FacebookButton() {
		if (SettingsController.Instance.Haptics) { TapticManager.Notification(NotificationFeedback.Success);}
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Coin);
		OpenURL(true);
	}

	public void SoundCloud() {
		Application.OpenURL("https://soundcloud.com/example-composer/");
	}

	/// <summary>
	/// When SettingsController reports the matching app as present, the page opens through the
	/// app's URL scheme; otherwise it opens as a web page in the browser. The flag chooses between
	/// the two pages.
	/// </summary>
	void OpenURL(bool facebook) {
		if (facebook) {
			if (SettingsController.Instance.FbExists) {
				Debug.Log("opening fb app");
				Application.OpenURL("fb://page/000000000000000");
			} else {
				Debug.Log("opening fb in browser");
				Application.OpenURL("http://www.facebook.com/oddrokoddrok");
			}
		} else {
			if (SettingsController.Instance.TwitterExists) {
				Debug.Log("opening twitter app");
				Application.OpenURL("twitter://user?screen_name=Galdeto");
			} else {
				Debug.Log("opening twitter in browser");
				Application.OpenURL("https://twitter.com/Galdeto");
			}
		}
	}
}
