using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// One launch of the game through the start in example/, in a data folder of its own; commands are typed as a player
/// types them. Relaunch starts the game again on the same data folder.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public readonly string Server;

    /// <summary>A launch on a device of its own; devices given the same server folder share the outside services.</summary>
    public Play(int scene = 0, string server = null)
    {
        Server = server ?? Data + "-server";
        Runner.Boot(Data, scene, Server);
    }

    public string Do(params string[] commands)
    {
        var sb = new StringBuilder();
        foreach (var c in commands) sb.Append(Runner.Command(c));
        return sb.ToString();
    }

    public void Relaunch(int scene = 0)
    {
        Host.ApplicationQuit();
        Runner.Boot(Data, scene, Server);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        if (Directory.Exists(Data + "-server")) Directory.Delete(Data + "-server", true);
    }
}
