using UnityEngine;

/// <summary>
/// Switches the full-screen post-effect quad (FillScreen) on or off.
/// </summary>
public class IOSPostEffects : MonoBehaviour
{
    public bool UseIOSPostEffects;
}
