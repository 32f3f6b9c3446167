/// <summary>
/// Remote settings with their defaults.
/// </summary>
public static class RemoteSettingLoader
{
    /// <summary>
    /// Plays between interstitials, and the extra plays before the first one.
    /// </summary>
    public static int AdCounter = 3;
    public static int AdCounterIncreaseAtStart = 2;
    public static bool GhostShareEnabled = true;
    /// <summary>
    /// Seconds a trial car lasts.
    /// </summary>
    public static float NoAdTimer = 600f;
}
