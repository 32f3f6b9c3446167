/*
 * Localizes the Text and TextMesh children whose object names start with StartsWithString, using
 * each object's name as the key. A popup localizes once at Start. Any other instance first picks
 * and applies the locale, then refreshes whenever LanguageManager reports a language change.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MenuLocalization : MonoBehaviour
{
	public string StartsWithString;
	public bool IsPopUp = true;

	private void Start()
	{
		if (IsPopUp)
		{
			UpdateTexts();
			return;
		}

		List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
		// A negative Locale means none is chosen yet: use the device culture if it is supported,
		// otherwise look up "zh-CHS", and use index 2 when the lookup fails.
		if (SettingsController.Instance.Locale < 0)
		{
			var systemLanguage = LanguageManager.Instance.GetDeviceCultureIfSupported();
			int index =
				systemLanguage != null
					? supportedLanguages.FindIndex(x => x.languageCode.Equals(systemLanguage.languageCode))
					: supportedLanguages.FindIndex(x => x.languageCode.Equals("zh-CHS"));
			if (index < 0 || index > supportedLanguages.Count - 1)
			{
				index = 2;
			}

			SettingsController.Instance.Locale = index;
		}

		// Skips the change when the stored Locale is past the end of the supported list.
		if (supportedLanguages.Count > SettingsController.Instance.Locale)
		{
			LanguageManager.Instance.ChangeLanguage(supportedLanguages[SettingsController.Instance.Locale]);
		}

		UpdateTexts();

		LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
	}

	private void OnLanguageChanged(LanguageManager languagemanager)
	{
		UpdateTexts();
	}

	private void UpdateTexts()
	{
		// Passing true includes inactive children, so hidden panels are localized too.
		Text[] texts = GetComponentsInChildren<Text>(true);

		foreach (Text uiText in texts)
		{
			if (uiText.gameObject.name.StartsWith(StartsWithString))
			{
				LocalizationLoader.Instance.SetText(uiText, uiText.gameObject.name);
			}
		}

		var meshes = GetComponentsInChildren<TextMesh>(true);

		foreach (TextMesh uiText in meshes)
		{
			if (uiText.gameObject.name.StartsWith(StartsWithString))
			{
				LocalizationLoader.Instance.SetText(uiText, uiText.gameObject.name);
			}
			else
			{
				// TextMesh objects outside the prefix still get the current language's font.
				LocalizationLoader.Instance.SetTextFont(uiText);
			}
		}
	}
}
