// Stand-in for Stan's Assets' Android saved games (GooglePlaySavedGamesManager, SA.Android.SavedGames): snapshots kept in memory; the saved-games UI picks the stored snapshot as a player would.
using System;
using System.Collections.Generic;
using SA.Android.SavedGames;
using SA.Common.Pattern;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public readonly Dictionary<string, string> Snapshots = new Dictionary<string, string>();
    public readonly Dictionary<string, long> PlayedTimes = new Dictionary<string, long>();

    public event Action<SnapshotResult> ActionSnapshotLoaded;

    public void ShowSavedGamesUI(string title, int maxSnapshots, bool allowAdd, bool allowDelete)
    {
        foreach (string name in Snapshots.Keys)
        {
            LoadSnapshot(name);
            return;
        }
    }

    public void SaveSnapshot(string name, string data, long playedTime)
    {
        Snapshots[name] = data;
        PlayedTimes[name] = playedTime;
    }

    public void LoadSnapshot(string name)
    {
        string data;
        bool found = Snapshots.TryGetValue(name, out data);
        ActionSnapshotLoaded?.Invoke(new SnapshotResult(found, data));
    }
}

namespace SA.Android.SavedGames
{
    public class SnapshotResult : SA.Common.Models.Result
    {
        public SnapshotResult(bool succeeded, string data) : base(succeeded)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }
}
