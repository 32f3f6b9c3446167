using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts by key from the language loaded in SmartLocalization's LanguageManager.
/// </summary>
public class LocalizationLoader : MonoBehaviour
{
    /// <summary>One per supported language, in the order of Languages.json; none keeps a mesh's font.</summary>
    public Font[] Fonts = new Font[0];

    public static LocalizationLoader Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The loaded language's text; a missing key gives the key itself when keyIfMissing, else null.
    /// </summary>
    public string GetText(string key, bool keyIfMissing)
    {
        return LanguageManager.Instance.GetTextValue(key) ?? (keyIfMissing ? key : null);
    }

    /// <summary>A missing key leaves the text as it was.</summary>
    public void SetText(Text text, string key)
    {
        text.text = GetText(key, false) ?? text.text;
    }

    public void SetText(TextMesh text, string key)
    {
        text.text = GetText(key, false) ?? text.text;
        SetTextFont(text);
    }

    public void SetTextFont(TextMesh text)
    {
        int index = LanguageManager.Instance.GetSupportedLanguages().IndexOf(LanguageManager.Instance.CurrentlyLoadedCulture);
        if (index >= 0 && index < Fonts.Length) text.font = Fonts[index];
    }
}
