// Stand-in for the SmartLocalization plug-in (SmartLocalization.LanguageManager): the languages that ship in the game's Resources/Languages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class SmartCultureInfo
    {
        public string languageCode;
    }

    public class LanguageManager : MonoBehaviour
    {
        private static LanguageManager _instance;
        private List<SmartCultureInfo> _languages;
        private Dictionary<string, object> _texts = new Dictionary<string, object>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        // Created on first access with the first listed language loaded, kept across scene loads.
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<LanguageManager>();
                    _instance.ChangeLanguage(_instance.GetSupportedLanguages()[0]);
                }
                return _instance;
            }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            if (_languages == null)
            {
                _languages = new List<SmartCultureInfo>();
                foreach (Dictionary<string, object> l in (List<object>)Load("Languages"))
                {
                    _languages.Add(new SmartCultureInfo { languageCode = (string)l["languageCode"] });
                }
            }
            return _languages;
        }

        // The device's UI culture: its exact name first, then its two-letter language; null if neither is supported.
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            var culture = CultureInfo.CurrentUICulture;
            var languages = GetSupportedLanguages();
            return languages.Find(l => string.Equals(l.languageCode, culture.Name, StringComparison.OrdinalIgnoreCase))
                ?? languages.Find(l => string.Equals(l.languageCode, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            _texts = (Dictionary<string, object>)Load(cultureInfo.languageCode);
            CurrentlyLoadedCulture = cultureInfo;
            OnChangeLanguage?.Invoke(this);
        }

        // The loaded language's text for key; null when missing.
        public string GetTextValue(string key)
        {
            return _texts.TryGetValue(key, out object text) ? text as string : null;
        }

        private static object Load(string name)
        {
            return MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(Resources.Load<TextAsset>("Languages/" + name).bytes));
        }
    }
}
