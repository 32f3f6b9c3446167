/*
 * Packs the stats, per-scene storage and car data into one JSON snapshot and hands it to Google
 * Play saved games, and on a successful load gives each part back to its owner. Awake must run
 * first, because it registers SnapshotLoaded, and that handler is the only place the loaded data
 * arrives; Load itself returns nothing. SaveNow and Load do nothing while cloud saving is switched
 * off in the settings.
 */
using System.Collections.Generic;
using MiniJSON;
using SA.Android.SavedGames;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Cloud save: one snapshot of stats, track scores and cars. A loaded snapshot (at sign-in or picked
/// in the saved-games UI) merges into the local data; each part keeps the better value.
/// </summary>
public class GPSSaveGame : MonoBehaviour
{
    private const string SnapshotName = "Save";

    public static GPSSaveGame Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // Every snapshot-loaded event from the manager runs SnapshotLoaded, not only the ones
        // started by Load, and that includes a snapshot picked in the saved-games UI.
        Singleton<GooglePlaySavedGamesManager>.Instance.ActionSnapshotLoaded += SnapshotLoaded;
    }

    public void SaveNow()
    {
        if (!SettingsController.Instance.CloudSave)
        {
            return;
        }
        var data = new Dictionary<string, object>
        {
            { "Stats", SaveGame.Instance.ToJson() },
            { "Scenes", SceneLoader.Instance.ToJson() },
            { "Cars", CarModifier.Instance.ToJson() },
        };
        // The third argument passes SaveGame's played time along with the JSON text.
        Singleton<GooglePlaySavedGamesManager>.Instance.SaveSnapshot(SnapshotName, Json.Serialize(data), SaveGame.Instance.GetPlayedTime());
    }

    public void Load()
    {
        if (SettingsController.Instance.CloudSave)
        {
            Singleton<GooglePlaySavedGamesManager>.Instance.LoadSnapshot(SnapshotName);
        }
    }

    private void SnapshotLoaded(SnapshotResult result)
    {
        if (!result.IsSucceeded)
        {
            return;
        }
        // If Data is not a JSON object, data is null and the next line throws; if a key is absent,
        // the indexer throws KeyNotFoundException.
        var data = Json.Deserialize(result.Data) as Dictionary<string, object>;
        SaveGame.Instance.FromJson(data["Stats"] as Dictionary<string, object>, true);
        SceneLoader.Instance.FromJson(data["Scenes"] as Dictionary<string, object>);
        // After the merge, each scene's storage is written back through SaveSceneStorage so that
        // the merged scene values are also stored locally.
        foreach (SceneDetails scene in SceneLoader.Instance.Scenes)
        {
            SceneLoader.Instance.SaveSceneStorage(scene.SceneName, scene.Storage);
        }
        CarModifier.Instance.FromJson(data["Cars"] as Dictionary<string, object>);
    }
}
