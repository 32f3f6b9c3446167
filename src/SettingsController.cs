/*
 * Loads user settings from GameDataController in Awake, using defaults for missing keys, and
 * exposes them through a singleton. Start then pushes both volumes to AudioController.
 * SaveSettings writes every loaded setting back under the same keys, so the settings persist only
 * once it is called.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour
{
    public static SettingsController Instance { get; private set; }

    public int MusicVolume { get; set; }
    public int EffectsVolume { get; set; }

    public bool CloudSave { get; set; }
    public bool Haptics { get; set; }
    public int Locale { get; set; }
    public bool Ghost { get; set; }

    public bool FbExists { get; private set; }
    public bool TwitterExists { get; private set; }

    private const string Fbpackage = "com.facebook.katana";
    private const string TwitterPackage = "com.twitter.android";

    private void Awake()
    {
        // Defaults for absent keys: both volumes 3, Locale -1, CloudSave and Ghost on, Haptics
        // off.
        MusicVolume = GameDataController.Exists("MusicVolume") ? GameDataController.Load<int>("MusicVolume") : 3;
        EffectsVolume = GameDataController.Exists("EffectsVolume") ? GameDataController.Load<int>("EffectsVolume") : 3;
        // CloudSave is stored under the key "ICloudOn".
        CloudSave = !GameDataController.Exists("ICloudOn") || GameDataController.Load<bool>("ICloudOn");
        Haptics = GameDataController.Exists("Haptics") && GameDataController.Load<bool>("Haptics");
        Locale = GameDataController.Exists("Locale") ? GameDataController.Load<int>("Locale") : -1;
        Ghost = !GameDataController.Exists("Ghost") || GameDataController.Load<bool>("Ghost");

        // Instance is assigned only after loading, so the values are in place once other code can
        // reach it.
        Instance = this;
    }

    void Start()
    {
        AudioController.Instance.SetMusicVolume(MusicVolume);
        AudioController.Instance.SetSFXVolume(EffectsVolume);
    }

    public void SaveSettings()
    {
        GameDataController.Save(MusicVolume, "MusicVolume");
        GameDataController.Save(EffectsVolume, "EffectsVolume");
        GameDataController.Save(CloudSave, "ICloudOn");
        GameDataController.Save(Haptics, "Haptics");
        GameDataController.Save(Locale, "Locale");
        GameDataController.Save(Ghost, "Ghost");
    }
}
