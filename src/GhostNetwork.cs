using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ghost to race against (a developers' ghost or a shared one), in the text format Ghost writes.
/// </summary>
public class GhostNetwork : MonoBehaviour
{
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
}
