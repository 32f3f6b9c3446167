using System;

/// <summary>
/// A star gate of the track list: stars needed to pass it.
/// </summary>
[Serializable]
public class SceneGates
{
    public int StarCount;
}
