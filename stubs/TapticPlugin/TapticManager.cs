// Stand-in for the TapticPlugin haptics plug-in (TapticPlugin.TapticManager): reports a haptic device; the calls are recorded.
using System.Collections.Generic;

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }

    public enum NotificationFeedback { Success, Warning, Error }

    public static class TapticManager
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Impact(ImpactFeedback feedback)
        {
            Calls.Add("Impact " + feedback);
        }

        public static void Notification(NotificationFeedback feedback)
        {
            Calls.Add("Notification " + feedback);
        }

        public static bool IsSupport()
        {
            return true;
        }
    }
}
