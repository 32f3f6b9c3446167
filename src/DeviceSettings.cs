/// <summary>
/// Per-device settings; the defaults are a phone's.
/// </summary>
public static class DeviceSettings
{
    public static bool RunningOnTV;
    public static bool IsIphoneX;
    public static float SpeedModifier = 1f;
    public static float SpeedModifierRotation = 1f;
}
