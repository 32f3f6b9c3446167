using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ghost to race against (a developers' ghost or a shared one), in the text format Ghost writes.
/// Shares ghosts through the ghost server: a sent ghost gets an id, shared as a link; an opened link
/// fetches the ghost and starts its track with it.
/// </summary>
public class GhostNetwork : MonoBehaviour
{
    private const string LinkBase = "https://example.com/ghost/";

    public static GhostNetwork Instance { get; private set; }

    /// <summary>
    /// The ghost's lap time; 0 when there is none.
    /// </summary>
    public float GhostTime { get; private set; }
    public List<GhostData> Frames { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void ReadGhostData(string data)
    {
        try
        {
            float time;
            Frames = Ghost.Read(data, out time);
            GhostTime = time;
        }
        catch (Exception)
        {
            ClearGhost();
            MenuPopUpContainer.Instance.OpenGhostError(GhostErrorPopUp.GhostError.Invalid);
        }
    }

    public void ClearGhost()
    {
        Frames = null;
        GhostTime = 0f;
    }

    /// <summary>
    /// Sends a track's ghost to the ghost server and shares the link to it through the platform.
    /// </summary>
    public void SendGhost(string track, string ghost)
    {
        string id = GhostServer.Upload(track, ghost);
        if (id == null)
        {
            OpenError(GhostErrorPopUp.GhostError.SendFailed);
            return;
        }
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("shareText", LinkBase + id);
    }

    /// <summary>
    /// Called by the Android side with a ghost link the player opened.
    /// </summary>
    public void GhostLinkOpened(string link)
    {
        MenuPopUpContainer.Instance.OpenGhostLoading();
        StartCoroutine(Receive(link.Substring(link.LastIndexOf('/') + 1)));
    }

    private IEnumerator Receive(string id)
    {
        // The server answers on a later frame, as over the network.
        yield return null;
        MenuPopUpContainer.Instance.GhostLoadingPopup.Close();
        string track;
        string data = GhostServer.Download(id, out track);
        // A ghost of a track the game doesn't have doesn't read either.
        if (data == null || SceneLoader.Instance.GetScene(track) == null)
        {
            OpenError(GhostErrorPopUp.GhostError.Invalid);
            yield break;
        }

        // A level being played is left first (leaving it clears the ghost raced there).
        if (UIController.Instance != null)
        {
            UIController.Instance.ButtonMenu();
        }
        ReadGhostData(data);
        MainController main = FindObjectOfType<MainController>();
        int group = main.SelectedGroup;
        int index = SceneLoader.Instance.ParseGhost(track);
        if (Frames == null)
        {
            yield break;
        }
        // Chapter 3 stays behind its purchase: the chapter's button answers instead of the track, and the
        // chapter ParseGhost picked is put back.
        if (main.SelectedGroup == 2 && SaveGame.Instance.Chap3 == 0)
        {
            ClearGhost();
            main.SelectedGroup = group;
            main.ButtonCupSelection(2);
            yield break;
        }
        main.StartTrack(index);
    }

    /// <summary>
    /// A server that answered nothing: no internet while offline, else the given error.
    /// </summary>
    private static void OpenError(GhostErrorPopUp.GhostError error)
    {
        MenuPopUpContainer.Instance.OpenGhostError(Application.internetReachability == NetworkReachability.NotReachable
            ? GhostErrorPopUp.GhostError.NoInternet
            : error);
    }
}
