using System;

public static class Utils
{
    /// <summary>
    /// Minutes, seconds and hundredths, e.g. 72.34 gives "1:12.34".
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int hundredths = (int)Math.Round(seconds * 100f);
        return string.Format("{0}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
    }

    /// <summary>
    /// Whole minutes left, rounded up, e.g. 90 gives "2 min".
    /// </summary>
    public static string FormatMinutesLeft(float seconds)
    {
        return string.Format("{0} min", (int)Math.Ceiling(seconds / 60f));
    }
}
