/*
 * Grants the achievement whose Description equals Id the first time a "Car"-tagged collider enters
 * this trigger outside rewind, with a success haptic when haptics are enabled.
 */
using TapticPlugin;
using UnityEngine;

public class AchievementTrigger : ResetObject
{
    public string Id;
    bool _used;

    void OnTriggerEnter(Collider other)
    {
        if (_used || UIController.Instance.Rewind || !other.CompareTag("Car") || string.IsNullOrEmpty(Id))
            return;
        
        _used = true;

        AchievementController.Instance.GiveAchievement(Id);

        if (SettingsController.Instance.Haptics == true)
        {
            TapticManager.Notification(NotificationFeedback.Success);
        }
    }
}
