/*
 * Keeps play statistics in a singleton and stores them as a JSON dictionary through
 * GameDataController, under "Sdata_" plus a slot id remembered at key SSS. Awake loads the
 * remembered slot, or slot 0. FromJson merges incoming data by keeping the larger of the current
 * and incoming value, so loading never lowers a counter. SaveStats first adds the time since the
 * last save to TimePlayed, then writes the current slot. Unless toCloud is false, it also calls
 * GPSSaveGame. Pausing and quitting both save to the cloud.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class SaveGame : MonoBehaviour
{
    public static SaveGame Instance { get; private set; }

    public int IAPDone { get; set; }
    public int Chap3 { get; set; }
    public float TimePlayed { get; set; }

    private const string SaveSlot = "SSS";
    public int TotalStars { get; set; }

    public int NoHits { get; set; }
    public int Resets { get; set; }
    public int AdResets { get; set; }
    public int TestDrive { get; set; }
    public int AdStars { get; set; }
    private float _sessionTimer;

    void Awake()
    {
        Instance = this;
        var id = GameDataController.Exists(SaveSlot) ? GameDataController.Load<int>(SaveSlot) : 0;
        LoadSave(id);
    }

    public void LoadSave(int id)
    {
        // The id is remembered at SSS only if data for it exists; for an unknown id nothing
        // changes.
        string tag = string.Format("Sdata_{0}", id);

        if (GameDataController.Exists(tag))
        {
            GameDataController.Save(id, SaveSlot);
            FromJson(Json.Deserialize(GameDataController.Load<string>(tag)) as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Builds the same eight keys FromJson reads, ready for MiniJSON serialization in SaveStats.
    /// </summary>
    public Dictionary<string, object> ToJson()
    {
        var saveData = new Dictionary<string, object>();

        saveData.Add("TimePlayed", TimePlayed);
        saveData.Add("IAPDone", IAPDone);
        saveData.Add("NoHits", NoHits);
        saveData.Add("Resets", Resets);
        saveData.Add("AdResets", AdResets);
        saveData.Add("TestDrive", TestDrive);
        saveData.Add("AdStars", AdStars);
        saveData.Add("Chap3", Chap3);

        return saveData;
    }

    public void FromJson(Dictionary<string, object> json, bool save = false)
    {
        // A missing key counts as 0, and Max keeps the larger value, so merging stored Resets 2
        // into a current 5 leaves 5.
        TimePlayed = Mathf.Max(TimePlayed,
            json.ContainsKey("TimePlayed") ? System.Convert.ToSingle(json["TimePlayed"]) : 0);
        IAPDone = Mathf.Max(IAPDone,
            json.ContainsKey("IAPDone") ? System.Convert.ToInt32(json["IAPDone"]) : 0);
        NoHits = Mathf.Max(NoHits,
            json.ContainsKey("NoHits") ? System.Convert.ToInt32(json["NoHits"]) : 0);
        Resets = Mathf.Max(Resets,
            json.ContainsKey("Resets") ? System.Convert.ToInt32(json["Resets"]) : 0);
        AdResets = Mathf.Max(AdResets,
            json.ContainsKey("AdResets") ? System.Convert.ToInt32(json["AdResets"]) : 0);
        TestDrive = Mathf.Max(TestDrive,
            json.ContainsKey("TestDrive") ? System.Convert.ToInt32(json["TestDrive"]) : 0);
        AdStars = Mathf.Max(AdStars,
            json.ContainsKey("AdStars") ? System.Convert.ToInt32(json["AdStars"]) : 0);
        Chap3 = Mathf.Max(Chap3,
            json.ContainsKey("Chap3") ? System.Convert.ToInt32(json["Chap3"]) : 0);

        // With save set, the merged values are written locally only; the cloud save is skipped.
        if (save)
            SaveStats(false);
    }

    public void SaveStats(bool toCloud = true)
    {
        // _sessionTimer starts at 0, so the first call adds all time since startup. Moving it
        // forward keeps later calls from counting the same span twice.
        TimePlayed += Time.time - _sessionTimer;
        _sessionTimer = Time.time;

        string saveKey = string.Format("Sdata_{0}", GameDataController.Exists(SaveSlot) ? GameDataController.Load<int>(SaveSlot) : 0);
        GameDataController.Save(MiniJSON.Json.Serialize(ToJson()), saveKey);

        if (toCloud)
            GPSSaveGame.Instance.SaveNow();
    }

    private void OnApplicationPause(bool pausing)
    {
        if (pausing)
            SaveStats(true);
    }

    private void OnApplicationQuit()
    {
        SaveStats(true);
    }

    public long GetPlayedTime()
    {
        TimePlayed += Time.time - _sessionTimer;
        _sessionTimer = Time.time;
        // The cast applies before the multiply: TimePlayed 12.7 becomes 12 * 1000 = 12000
        // milliseconds.
        return (long) TimePlayed * 1000;
    }
}
