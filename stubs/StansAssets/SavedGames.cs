// Stand-in for Stan's Assets' Android saved games (GooglePlaySavedGamesManager, SA.Android.SavedGames): snapshots kept as files NAME.snapshot (played time, then data) in the server folder (Host.ServerPath), refused while offline or signed out; the saved-games UI picks the stored snapshot as a player would.
using System;
using System.IO;
using SA.Android.SavedGames;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public event Action<SnapshotResult> ActionSnapshotLoaded;

    private static bool Reachable => Singleton<GooglePlayManager>.Instance.IsConnected && Application.internetReachability != NetworkReachability.NotReachable;

    private static string SnapshotFile(string name) => Path.Combine(Host.ServerPath, name + ".snapshot");

    public void ShowSavedGamesUI(string title, int maxSnapshots, bool allowAdd, bool allowDelete)
    {
        foreach (string file in Directory.GetFiles(Host.ServerPath, "*.snapshot"))
        {
            LoadSnapshot(Path.GetFileNameWithoutExtension(file));
            return;
        }
    }

    public void SaveSnapshot(string name, string data, long playedTime)
    {
        if (Reachable)
        {
            File.WriteAllText(SnapshotFile(name), playedTime + "\n" + data);
        }
    }

    public void LoadSnapshot(string name)
    {
        bool found = Reachable && File.Exists(SnapshotFile(name));
        ActionSnapshotLoaded?.Invoke(new SnapshotResult(found, found ? File.ReadAllText(SnapshotFile(name)).Split('\n', 2)[1] : null));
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
