// Stand-in for the ghost-sharing server that GhostNetwork sends ghosts to and fetches them from: each shared ghost is a file named by its id in the folder "ghosts" under the outside services' folder (Host.ServerPath); it answers nothing while the device is offline.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class GhostServer
{
    private static string Folder => Path.Combine(Host.ServerPath, "ghosts");

    private static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;

    /// <summary>
    /// Keeps a track's ghost and answers its id (made from what is kept), or null when refused: offline or nothing to keep.
    /// </summary>
    public static string Upload(string track, string ghost)
    {
        if (Offline || string.IsNullOrEmpty(ghost))
        {
            return null;
        }
        string text = track + "\n" + ghost;
        string id = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)), 0, 5);
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, id), text);
        return id;
    }

    /// <summary>
    /// The ghost kept under id and its track, or null when offline or the id is unknown.
    /// </summary>
    public static string Download(string id, out string track)
    {
        string path = Path.Combine(Folder, id);
        track = null;
        if (Offline || !File.Exists(path))
        {
            return null;
        }
        string[] text = File.ReadAllText(path).Split('\n', 2);
        track = text[0];
        return text[1];
    }
}
